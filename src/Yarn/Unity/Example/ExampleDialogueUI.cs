/*
 * Drives a two-sided speech-bubble view for the Yarn dialogue runner. The runner calls
 * DialogueStarted first, then RunLine, RunOptions and RunCommand as the script advances, and
 * DialogueComplete at the end. SetOrientation assigns the left and right text, bubble and avatar
 * to the NPC and the player. ShowBubble fades one side in and picks it as m_LineText, the field
 * RunLine writes into, so a speaker command or an options block must come before a line is shown.
 * Line and option text pass through LocalizeText and then CheckVars for [variable] substitution. A
 * goto command stores a node name, and DialogueComplete restarts from that node instead of closing
 * the screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Yarn.Unity.Example
{
    /// <summary>
    /// An example of a DialogueUI class. The role of this class is to:
    /// - Run user-defined code when the dialogue starts and ends
    /// - Run lines (which are pieces of speech)
    /// - Run options (which are choices that the player has to make)
    /// - Run commands (which are arbitrary actions that are implemented
    ///   in Unity code, but invoked by Yarn code)
    /// </summary>
    
    public class ExampleDialogueUI : DialogueUIBehaviour {
        /// <summary>
        /// Static and cleared in every Awake, so handlers added before this component wakes are
        /// lost; it receives the first word and the remaining variable-substituted words of any
        /// command not handled in RunCommand.
        /// </summary>
        public static event Action<string, string[]> CommandEvent;

		public Color PlayerBubbleColor;
		public GameObject DialogueContainer;
		public Text LineTextLeft;
		public Text LineTextRight;
		public Image BubbleLeft;
		public Image BubbleRight;
		public RawImage AvatarLeft;
		public RawImage AvatarRight;
		public GameObject continuePrompt;
		public LayerMask UiLayerMask;

		/// <summary>
		/// These side references are reassigned by SetOrientation; m_OptionButton is the inactive
		/// template cloned for each choice.
		/// </summary>
		[NonSerialized] Button m_OptionButton;
		[NonSerialized] Image m_BubblePlayer;
		[NonSerialized] RawImage m_AvatarPlayer;
		[NonSerialized] Text m_LineTextPlayer;

		[NonSerialized] Image m_BubbleNpc;
		[NonSerialized] RawImage m_AvatarNpc;
		[NonSerialized] Text m_LineTextNpc;

		/// <summary>
		/// Null until ShowBubble runs; while null, RunLine shows no text but still waits for input.
		/// </summary>
		[NonSerialized] Text m_LineText;

		/// <summary>
		/// Non-null only while RunOptions waits; SetOption clears it, which ends that wait.
		/// </summary>
		OptionChooser SetSelectedOption;

		[Tooltip("How quickly to show the text, in seconds per character")]
		public float textSpeed;
		[Tooltip("How quickly to show the bubble, in seconds per character")]
		public float bubbleFadeSpeed;

		public Button ButtonLeft;
		public Button ButtonRight;
		public Image Back;

		List<Button> m_Buttons = new List<Button>();
		/// <summary>
		/// Empty means close on completion; otherwise it holds the node name from the last goto
		/// command.
		/// </summary>
		string m_RestartId = string.Empty;

        void Awake ()
		{
            CommandEvent = null;
            // Start by hiding the container, line and option buttons
            DialogueContainer.SetActive(false);

			LineTextLeft.gameObject.SetActive(false);
			LineTextRight.gameObject.SetActive(false);

			ButtonLeft.gameObject.SetActive(false);
			ButtonRight.gameObject.SetActive(false);

			if (continuePrompt != null)
				continuePrompt.SetActive(false);

            // The default puts the NPC on the right; it reads Player.instance, so the player must
            // exist before this Awake.
            SetOrientation(true);
		}

		public void SetAvatar(Sprite _sprite)
		{
			// Writes to whichever avatar SetOrientation last assigned to the NPC, so call it after
			// any orientation change.
			m_AvatarNpc.texture = _sprite.texture;
		}

		public void SetOrientation(bool _right)
		{
			if(_right)
			{
				m_LineTextNpc = LineTextRight;
				m_BubbleNpc = BubbleRight;
				m_AvatarNpc = AvatarRight;

				m_LineTextPlayer = LineTextLeft;
				m_OptionButton = ButtonLeft;
				m_BubblePlayer = BubbleLeft;
				m_AvatarPlayer = AvatarLeft;
			}
			else
			{
				m_LineTextNpc = LineTextLeft;
				m_BubbleNpc = BubbleLeft;
				m_AvatarNpc = AvatarLeft;

				m_LineTextPlayer = LineTextRight;
				m_OptionButton = ButtonRight;
				m_BubblePlayer = BubbleRight;
				m_AvatarPlayer = AvatarRight;
			}

			// Everything starts transparent; ShowBubble fades the chosen side in.
			m_LineTextNpc.canvasRenderer.SetAlpha(0.0f);
			m_BubbleNpc.canvasRenderer.SetAlpha(0.0f);
			m_AvatarNpc.canvasRenderer.SetAlpha(0.0f);

			m_LineTextPlayer.canvasRenderer.SetAlpha(0.0f);
			m_BubblePlayer.canvasRenderer.SetAlpha(0.0f);
			m_AvatarPlayer.canvasRenderer.SetAlpha(0.0f);

			m_AvatarPlayer.texture = Player.instance.Avatar.texture;
			m_BubbleNpc.color = Color.white;
			m_BubblePlayer.color = PlayerBubbleColor;
			
		}

		/// <summary>
		/// Turns a trailing $id into the translated string for that number and otherwise keeps the
		/// input; either way [variables] are filled afterwards. Example: "{{$42}}" becomes "$42",
		/// the text after the last $ parses as 42, and LC.T(42) is returned, while "$abc" fails to
		/// parse and the original string is used.
		/// </summary>
		string LocalizeText(string str)
		{
			string text = str;
			
			if(text.Contains("{{$"))
			{
				text = text.Replace("{{$", "$").Replace("}}", string.Empty);
			}

			int idx = text.LastIndexOf("$");
			int loc_id;

			if(idx >= 0)
			{
				// Only trailing spaces are trimmed, so any other character after the number makes
				// the parse fail and falls back.
				if(int.TryParse(text.Substring(idx + 1).TrimEnd(' '), out loc_id))
				{
					return CheckVars(LC.T(loc_id).Trim());
				}
			}

			// Falls back to str, not text, so the {{ }} markers stay in place when no id is found.
			return CheckVars(str);
		}

		/// <summary>
		/// Show a line of dialogue, gradually
		/// </summary>
		public override IEnumerator RunLine(Line line)
		{
			// Show the line, gradually
			if(m_LineText)
			{
				m_LineText.gameObject.SetActive(true);
				m_LineText.text = LocalizeText(line.text);

				// Move the text up from its starting position
				if(textSpeed > 0.0f)
				{
					// Store this for later since we want to put it back into place once the movement is finished
					Vector3 pos = m_LineText.rectTransform.anchoredPosition3D;
					// Starts one text height below its resting place and eases back up.
					m_LineText.rectTransform.anchoredPosition3D += new Vector3(0.0f, -m_LineText.rectTransform.rect.height, 0.0f);

					Vector3 vel = Vector3.zero;
					while(Vector3.Distance(m_LineText.rectTransform.anchoredPosition3D, pos) > 0.1)
					{
						// Unscaled time keeps the slide moving while the game's time scale is
						// zero.
						m_LineText.rectTransform.anchoredPosition3D = Vector3.SmoothDamp(m_LineText.rectTransform.anchoredPosition3D, pos, ref vel, textSpeed, Mathf.Infinity, Time.unscaledDeltaTime);
						yield return new YieldInstruction();
					}

					// Make sure we're back into position correctly even though Distance just determined we were good enough 
					m_LineText.rectTransform.anchoredPosition3D = pos;
				}
			}

			// Show a prompt
			if (continuePrompt != null)
				continuePrompt.SetActive(true);

			// Wait for any user input
			while (true)
			{
				// A left-click release, Space, or Action1 while this dialogue is the top entry of
				// GuiManager's closeable stack ends the wait; anything else waits a frame.
				if (!Input.GetMouseButtonUp(0) && !Input.GetKeyDown(KeyCode.Space) 
                && !(InputService.action.Action1.WasPressed && GuiManager.instance.m_Closeable.Count > 0 
                && GuiManager.instance.m_Closeable.Peek().name == this.name))
				{
					yield return null;
					continue;
				}

				bool isUi = false;

				// With the cursor disabled there is no pointer to test, so the press always
				// counts.
				if(!CursorLocker.instance.CursorDisabled)
				{
					PointerEventData pointer = new PointerEventData(EventSystem.current);
					pointer.position = Input.mousePosition;

					List<RaycastResult> hits = new List<RaycastResult>();
					EventSystem.current.RaycastAll(pointer, hits);

					foreach(RaycastResult hit in hits)
					{
						// Matches when UiLayerMask holds this hit's layer.
						if( ( ( 1 << hit.gameObject.layer ) & UiLayerMask.value ) != 0)
						{
							isUi = true;
							break;
						}
					}
				}

				// A click that lands on UI, such as an option button, does not advance the line.
				if(isUi)
				{
					yield return null;
				}
				else
				{
					break;
				}
			}
			

			// Hide the text and prompt
			if (m_LineText)
				m_LineText.gameObject.SetActive(false);

			if (continuePrompt != null)
				continuePrompt.SetActive(false);
		}

		/// <summary>
		/// Clones the template once per option beside it and returns their summed height; for
		/// example, three 40-unit buttons give 120.
		/// </summary>
		float CreateButtons(Options optionsCollection)
		{
			float height = 0.0f;

			for(int i = 0; i < optionsCollection.options.Count; i++)
			{
				// Create a new button
				Button button = GameObject.Instantiate(m_OptionButton);

				// Place it where the template button is
				button.transform.SetParent(m_OptionButton.transform.parent);
				button.transform.localPosition = m_OptionButton.transform.localPosition;
				button.transform.localRotation = m_OptionButton.transform.localRotation;
				button.transform.localScale = m_OptionButton.transform.localScale;

				// Set the text on the button
				button.GetComponentInChildren<Text>().text = LocalizeText(optionsCollection.options[i]);
				// Clones start inactive because the template was hidden in Awake.
				button.gameObject.SetActive(true);

				// A per-iteration local gives each listener its own index.
				string idx = i.ToString();
				button.onClick.AddListener(() => { SetOption(idx); });

				// Add a button to the list
				m_Buttons.Add(button);

				height += (button.transform as RectTransform).rect.height;
			}

			return height;
		}

		/// <summary>
		/// Show a list of options, and wait for the player to make a selection.
		/// </summary>
		public override IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser)
		{
			// Options appear on the player's side, which also becomes the line text target.
			ShowPlayerBubble();

			float height = CreateButtons(optionsCollection);
			SetSelectedOption = optionChooser;

			// Move the text up from its starting position
			if(textSpeed > 0.0f)
			{
				// Store this for later since we want to put it back into place once the movement is finished
				RectTransform rect = m_OptionButton.transform.parent as RectTransform;
				Vector3 pos = rect.anchoredPosition3D;
				// Shifts the button container down by the buttons' total height, then eases it
				// back.
				rect.anchoredPosition3D += new Vector3(0.0f, -height, 0.0f);

				Vector3 vel = Vector3.zero;
				while(Vector3.Distance(rect.anchoredPosition3D, pos) > 0.1)
				{
					rect.anchoredPosition3D = Vector3.SmoothDamp( rect.anchoredPosition3D, pos, ref vel, textSpeed, Mathf.Infinity, Time.unscaledDeltaTime);
					yield return new YieldInstruction();
				}

				// Make sure we're back into position correctly even though Distance just determined we were good enough 
				rect.anchoredPosition3D = pos;
			}
			
			// Set to null by SetOption when a button is clicked.
			while(SetSelectedOption != null)
			{
				yield return null;
			}
			
			for(int i = 0; i < m_Buttons.Count; i++)
			{
				GameObject.Destroy(m_Buttons[i].gameObject);
			}
			
			m_Buttons.Clear();
		}

		/// <summary>
		/// Parses the index passed by a button listener, forwards it once, and clears the delegate
		/// so later clicks do nothing.
		/// </summary>
		public void SetOption(string selectedOption)
		{
			// Call the delegate to tell the dialogue system that we've
			// selected an option.
			if(SetSelectedOption != null)
			{
				SetSelectedOption(int.Parse(selectedOption));
			}

			// Clear our SetSelectedOption delegate, so that we don't
			// can't call it again accidentally.
			SetSelectedOption = null;
		}


		/// <summary>
		/// Run a command defined in a Yarn script.
		/// </summary>
		public override IEnumerator RunCommand(Command command)
		{
			Debug.Log("Command: " + command.text);
			// Words are split on single spaces, so the first word names the command and the second
			// is its argument.
			string[] args = command.text.Split(' ');

			if(args.Length > 0)
			{
				if (args[0] == "goto") {
					// Only stored here; DialogueComplete uses it to restart.
					m_RestartId = args[1];
				} else if (args[0] == "npc") {
					ShowNPCBubble();
				} else if(args[0] == "player") {
					ShowPlayerBubble();
				} else if (args[0] == "quest") {
					QuestManager.instance.InvokeCondition<DialogueCondition>(args[1]);
				} else if (CommandEvent != null && args.Length > 0) {
					// Drops the command word; for example, "shake camera 2" raises
					// CommandEvent("shake", ["camera", "2"]).
					string[] filteredArgs = new string[args.Length - 1];
					if(filteredArgs.Length > 0)
						Array.Copy(args, 1, filteredArgs, 0, filteredArgs.Length);

					filteredArgs.ModifyIndexed((a, i) => { filteredArgs[i] = CheckVars(a); });
					CommandEvent(args[0], filteredArgs);
				}
			}

			yield break;
		}

		public void ShowNPCBubble()
		{
			ShowBubble(true);
		}

		public void ShowPlayerBubble()
		{
			ShowBubble(false);
		}

		void ShowBubble(bool _show_npc)
		{
			// Target alphas: the chosen side fades to 1 while the other fades to 0.
			int _show = _show_npc ? 1 : 0;
			int _show_player = _show_npc ? 0 : 1;

			// The true argument fades by real time, so the fade also runs while paused.
			m_LineTextNpc.CrossFadeAlpha(_show, bubbleFadeSpeed, true);
			m_BubbleNpc.CrossFadeAlpha(_show, bubbleFadeSpeed, true);
			m_AvatarNpc.CrossFadeAlpha(_show, bubbleFadeSpeed, true);

			m_LineTextPlayer.CrossFadeAlpha(_show_player, bubbleFadeSpeed, true);
			m_BubblePlayer.CrossFadeAlpha(_show_player, bubbleFadeSpeed, true);
			m_AvatarPlayer.CrossFadeAlpha(_show_player, bubbleFadeSpeed, true);

			m_LineText = _show_npc ? m_LineTextNpc : m_LineTextPlayer;
		}

		/// <summary>
		/// Called when the dialogue system has started running.
		/// </summary>
		public override IEnumerator DialogueStarted ()
		{
			Debug.Log("Dialogue starting!");

			// Enable the dialogue controls.
			if (DialogueContainer.activeSelf == false) {
				// Only focuses when the container was hidden; a goto restart leaves it visible, so
				// focus is not requested twice.
				GuiManager.instance.FocusCenter(this, true, true);
			}

			DialogueContainer.SetActive(true);
			Back.enabled = true;

			// Clears any goto left from an earlier run.
			m_RestartId = String.Empty;

			yield break;
        }

		/// <summary>
		/// Called when the dialogue system has finished running.
		/// </summary>
		public override IEnumerator DialogueComplete (Action _completeCallback)
		{
			// Without a goto, the screen hides and is released from GuiManager; with one, the
			// named node starts and receives the same completion callback.
			if(m_RestartId == String.Empty) {
                Debug.Log("Complete!");

                // Hide the dialogue interface.
                DialogueContainer.SetActive(false);
                Back.enabled = false;
                GuiManager.instance.CloseMiddle(this);
            } else {
				DialogueRunner.instance.StartDialogue(m_RestartId, _completeCallback);
			}

			yield break;
		}

		/// <summary>
		/// Copies text outside brackets and replaces each [name] with ParseVariable(name); for
		/// example, "Hi [$name]!" becomes "Hi " plus the value plus "!". A "[" without a closing
		/// "]" drops the rest of the input, and a second "[" restarts the name.
		/// </summary>
		string CheckVars(string input)
		{
			string output = string.Empty;
			
			bool parsing = false;
			string current = string.Empty;

			for(int i = 0; i < input.Length; ++i)
			{
				if(input[i] == '[')
				{
					parsing = true;
					current = string.Empty;
				}
				else if(input[i] == ']')
				{
					parsing = false;
					output += ParseVariable(current);
					current = string.Empty;
				}
				else if(parsing)
				{
					current += input[i];
				}
				else
				{
					output += input[i];
				}
			}

			return output;
		}

		/// <summary>
		/// Tries variable storage first, then $time as seconds since start, and otherwise returns
		/// the bare name without brackets, so an unknown [foo] shows as foo.
		/// </summary>
		string ParseVariable(string varName)
		{
			if(DialogueRunner.instance.variableStorage.GetValue(varName) != Value.NULL)
			{
				return DialogueRunner.instance.variableStorage.GetValue(varName).AsString;
			}
			else if(varName == "$time")
			{
				return UnityEngine.Time.time.ToString();
			}
			
			// If we can't find the variable
			return varName;
		}
    }
}
