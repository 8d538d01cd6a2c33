/*
 * Reads regex capture groups by index. A group that did not match gives an empty string, and
 * GetFloatValue falls back to defaultValue when the text does not parse in the current culture.
 */
using System.Text.RegularExpressions;

public static class MatchExtensions
{
	public static string GetStringValue(this Match match, int group)
	{
		var matchGroup = match.Groups[group];
		return matchGroup.Success
			? matchGroup.Value
			: string.Empty;
	}

	public static float	GetFloatValue(this Match match, int group, float defaultValue = 0.0f)
	{
		float result;
		return float.TryParse(match.GetStringValue(group),out result)
			? result
			: defaultValue;
	}
}
