/*
 * Static shortcuts that pass ids to Localization.Get, with an option to translate every $-number
 * inside a longer text.
 */
using System;
using System.Text.RegularExpressions;

public class LC
{
	public static string T(int id) {
		return Localization.Get(id);
	}
    public static string T(string id, bool allMatches = false)
    {
        if (allMatches)
        {
            if (string.IsNullOrEmpty(id))
                return string.Empty;

            // For example, "Hi $5" becomes "Hi " followed by the text of id 5.
            var regex = new Regex(@"\$\d+");
            return regex.Replace(id, match => Localization.Get(match.ToString()));
        }
        return Localization.Get(id);
    }
}
