// Stand-in for Yarn Spinner's Unity runner, as modified by the project: a static instance and StartDialogue(node, onComplete).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Yarn.Unity
{
    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public virtual IEnumerator DialogueStarted() { yield break; }
        public abstract IEnumerator RunLine(Line line);
        public abstract IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser);
        public abstract IEnumerator RunCommand(Command command);
        public virtual IEnumerator DialogueComplete(Action completeCallback) { yield break; }
    }

    public class VariableStorageBehaviour : MonoBehaviour
    {
        readonly Dictionary<string, Value> m_Values = new Dictionary<string, Value>();
        public Value GetValue(string variableName) => m_Values.TryGetValue(variableName, out var v) ? v : Value.NULL;
        public void SetValue(string variableName, Value value) => m_Values[variableName] = value;
    }

    /// <summary>
    /// Runs nodes as a coroutine: plain lines go to RunLine, "&lt;&lt;cmd&gt;&gt;" to RunCommand (except set and stop),
    /// "[[text|Node]]" options are gathered over the node and offered at its end; a lone "[[Node]]" jumps.
    /// </summary>
    public class DialogueRunner : MonoBehaviour
    {
        public static DialogueRunner instance;
        public DialogueUIBehaviour dialogueUI;
        public VariableStorageBehaviour variableStorage;
        public bool isDialogueRunning { get; private set; }
        readonly Program m_Program = new Program();
        int m_Run;

        void Awake()
        {
            instance = this;
            if (!variableStorage) variableStorage = GetComponent<VariableStorageBehaviour>() ?? gameObject.AddComponent<VariableStorageBehaviour>();
        }

        public void AddScript(TextAsset asset) => m_Program.Add(asset.text);

        public void StartDialogue(string startNode, Action onComplete)
        {
            if (isDialogueRunning) { Debug.LogError("Can't start dialogue \"" + startNode + "\": one is already running"); return; }
            isDialogueRunning = true;
            StartCoroutine(Run(startNode, onComplete, ++m_Run));
        }

        IEnumerator Run(string nodeName, Action onComplete, int run)
        {
            yield return StartCoroutine(dialogueUI.DialogueStarted());
            while (nodeName != null)
            {
                if (!m_Program.nodes.TryGetValue(nodeName, out var node)) { Debug.LogError("No node named " + nodeName); break; }
                nodeName = null;
                var options = new List<(string text, string node)>();
                foreach (var line in node.lines)
                {
                    if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal)) continue;
                    if (Regex.IsMatch(line, @"^(\[\[[^\]]*\]\]\s*)+$"))
                        foreach (Match m in Regex.Matches(line, @"\[\[(?:([^\]|]*)\|)?([^\]|]*)\]\]"))
                            options.Add((m.Groups[1].Success ? m.Groups[1].Value.Trim() : null, m.Groups[2].Value.Trim()));
                    else if (line.StartsWith("<<", StringComparison.Ordinal) && line.EndsWith(">>", StringComparison.Ordinal))
                    {
                        string cmd = line.Substring(2, line.Length - 4).Trim();
                        if (cmd == "stop") { options.Clear(); break; }
                        if (cmd.StartsWith("set ", StringComparison.Ordinal)) Set(cmd.Substring(4));
                        else yield return StartCoroutine(dialogueUI.RunCommand(new Command { text = cmd }));
                    }
                    else yield return StartCoroutine(dialogueUI.RunLine(new Line { text = line }));
                }
                if (options.Count == 1 && options[0].text == null) nodeName = options[0].node;
                else if (options.Count > 0)
                {
                    int chosen = -1;
                    yield return StartCoroutine(dialogueUI.RunOptions(new Options { options = options.Select(o => o.text ?? o.node).ToList() }, i => chosen = i));
                    while (chosen < 0) yield return null;
                    nodeName = options[chosen].node;
                }
            }
            isDialogueRunning = false;
            yield return StartCoroutine(dialogueUI.DialogueComplete(onComplete));
            // A goto makes DialogueComplete start the next run and hand it onComplete.
            if (run == m_Run) onComplete?.Invoke();
        }

        // "$name to value" or "$name = value"; the value is a number, true/false, another $variable or text.
        void Set(string expr)
        {
            var m = Regex.Match(expr, @"^(\$\w+)\s*(?:to\b|=)\s*(.+)$");
            if (!m.Success) { Debug.LogError("Can't read <<set " + expr + ">>"); return; }
            string v = m.Groups[2].Value.Trim();
            variableStorage.SetValue(m.Groups[1].Value,
                v.StartsWith("$", StringComparison.Ordinal) ? variableStorage.GetValue(v)
                : float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? new Value(f)
                : bool.TryParse(v, out var b) ? new Value(b)
                : new Value(v.Trim('"')));
        }
    }
}
