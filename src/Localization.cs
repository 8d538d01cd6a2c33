/*
 * Loads one language's id-to-text table from strings.xml in that language's streaming-assets
 * folder and serves lookups through the singleton instance. Awake loads the table.
 * ChangeLocalization stores the language in the settings, reloads, and only then raises
 * OnLocalizationChange so listeners read the new texts. GetText reloads when the table is empty,
 * and Get(string) sends "$n" ids to Get(int).
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

[ExecuteInEditMode]
public class Localization : BehaviourSingleton<Localization>
{
    public LanguageSettings m_Settings;
    private Dictionary<string, string> m_Content = new Dictionary<string, string>();

	/// <summary>
	/// The empty starting handler lets the event be raised without a null check.
	/// </summary>
	public static event Action OnLocalizationChange = () => {};

    void Awake() {
        LoadText();
    }

    public void ChangeLocalization(SystemLanguage lang) {
        m_Settings.m_CurrentLanguage = lang;
        LoadText();
		OnLocalizationChange();
    }

    public SystemLanguage currentLanguage { get { return m_Settings.lang.Lang; } }
    
    public string GetText(int id) {
        var text = string.Empty;
        // An empty table is loaded before the lookup.
        if (m_Content.Count == 0)
            LoadText();
        m_Content.TryGetValue(id.ToString(), out text);
        
        // A missing or empty entry gives a placeholder; for example, id 42 yields "{string 42 not
        // found}".
        return string.IsNullOrEmpty(text) ? "{string " + id + " not found}" : text;
    }

	public static string Get(int id) {
		if (BehaviourSingleton<Localization>.instance == null) {
			Debug.LogError("Localization not instantiated");
			// Without an instance, the numeric id comes back as plain text.
			return id.ToString();
		}
		return BehaviourSingleton<Localization>.instance.GetText(id);
	}

    public static string Get(string id) {
        // Only ids of two or more characters that start with $ are resolved: "$12" goes to
        // Get(12), "$x" logs an error and returns "$x", and null or plain text is returned
        // unchanged.
        if (id != null && id.Length > 1 && id[0] == '$')
        {
            if (id[1] == '$') //костыль чтобы выбивать строку например "$123"
                return id.Substring(1);
            int sid = 0;
            if (int.TryParse(id.Substring(1), out sid)) {
                return Get(sid);
            }
            Debug.LogError("Bad string id " + id.Substring(1));
        }
        return id;
    }

    private void LoadText() {
		var doc = new XmlDocument();
        doc.XmlResolver = null;
        // The folder comes from the settings' resolved language, which falls back to the default
        // when the current one is unsupported.
        string dirToLang = Path.Combine(Application.streamingAssetsPath, m_Settings.lang.Path);
        string langPath = Path.Combine(dirToLang, "strings.xml");
        doc.Load(langPath);
        if (doc == null) {
            Debug.LogError("Couldnt load " + langPath);
            return;
        }
        m_Content.Clear();
        // Only the first element, the root after the declaration and comment, is read.
        foreach (XmlNode xNode in doc.ChildNodes) {
            if (xNode.NodeType == XmlNodeType.Element) {
                AddContent(xNode);
                break;
            }
        }
    }

    private void AddContent(XmlNode xNode) {
        foreach (XmlNode node in xNode.ChildNodes) {
            if (node.LocalName.Equals("string")) {
                string id = node.Attributes.GetNamedItem("id").Value;
                string text = node.InnerText;
                // An empty text is stored as a placeholder, and ids must be unique because Add
                // throws on a repeated key.
                m_Content.Add(id, string.IsNullOrEmpty(text) ? "String "+id+" not found" : text);
            }
        }
    }

    private void LoadSre2Text() {
        var doc = new XmlDocument();
        doc.XmlResolver = null;
        string pathToFile = Path.Combine(Path.Combine(Application.streamingAssetsPath, m_Settings.Sre2Path),"beholder.sre2");
        doc.Load(pathToFile);
        if(doc == null)
        {
            Debug.LogError("Couldnt load "+pathToFile);
            return;
        }
        m_Content.Clear();
        XmlNodeList items = doc.GetElementsByTagName("string");
        for ( int i = 0; i < items.Count; ++i ) {
            AddSre2Content(items.Item(i), doc);
        } 
    }

    private void AddSre2Content(XmlNode xNode, XmlDocument doc) {
        string id = xNode.Attributes.GetNamedItem("id").Value;
        XmlNode link = xNode.Attributes.GetNamedItem("link");
        XmlNode linked_node = link == null || string.IsNullOrEmpty(link.Value) ? xNode : doc.SelectSingleNode("//string[@id=\""+link.Value+"\"]");
        foreach (XmlNode node in linked_node.ChildNodes) {
            if (node.LocalName.Equals("text")) {
                m_Content.Add(id+node.Attributes.GetNamedItem("language").Value, node.Attributes.GetNamedItem("value").Value);
            }
        }
    }
}
