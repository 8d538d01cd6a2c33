/*
 * Grows a progress bar between two widths. While the screen is enabled, it cycles hint ids every
 * HintTime seconds and shows no id twice until all have been shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
	public Image Progress;
	public Text HintText;
	public int[] HintsStrings;
	public float MinWidth = 100;
	public float MaxWidth = 980;
	public int HintTime = 5;

	List<int> m_StringsToShow = new List<int>();
	System.Random m_Random = new System.Random();

	public void SetProgress(float value)
	{
		// Maps value 0..1 linearly onto MinWidth..MaxWidth: with the defaults, 0.5 gives 540, and
		// 1.2 is clamped to 980.
		float width = Mathf.Clamp(MinWidth + value * (MaxWidth - MinWidth), MinWidth, MaxWidth);
		Progress.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
	}

	void OnEnable()
	{
		StartCoroutine(NextHint());
	}

	IEnumerator NextHint()
	{
		while (true)
		{
			if (m_StringsToShow.Count == 0)
			{
				// Refilling only when the list is empty makes each id appear once per round.
				m_StringsToShow.AddRange(HintsStrings);
			}
			int index = m_Random.Next(m_StringsToShow.Count);
			HintText.text = "$" + m_StringsToShow[index];
			m_StringsToShow.RemoveAt(index);
			yield return new WaitForSeconds(HintTime);
		}
	}
}
