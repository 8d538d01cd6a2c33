/*
 * Plays the selection highlight one run at a time. m_Selection is shown for the length of its
 * quest_effect clip, read in Start, and calls made while the highlight shows are ignored.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ItemHighlightingEffect : MonoBehaviour
{
	public GameObject m_Selection;

	float m_EffectDuration = 2f;

	void Start()
	{
		m_EffectDuration = m_Selection.GetComponent<Animator>().runtimeAnimatorController.animationClips.FirstOrDefault((c) => { return c.name == "quest_effect"; }).length;
	}

	void OnDisable()
	{
		m_Shown = false;
		m_Selection.SetActive(false);
	}

	bool m_Shown;
	public void ShowSelectionEffect()
	{
		if (m_Shown)
			return;

		m_Shown = true;
		StartCoroutine(SelectionEffectCoroutine());
	}

	IEnumerator SelectionEffectCoroutine()
	{
		m_Selection.SetActive(true);
		yield return new WaitForSeconds(m_EffectDuration);
		m_Selection.SetActive(false);
		m_Shown = false;
	}
}
