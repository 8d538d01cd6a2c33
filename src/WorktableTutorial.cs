/*
 * Shows tutorial hints on the worktable, one view object per Steps value, indexed by the enum.
 * StartTutorial checks the views before enabling the steps, and EnableStep and DisableStep act
 * only after that while the object is active. The instance is found lazily under the SceneGui
 * worktable child.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Worktable))]
public class WorktableTutorial : BaseBehaviour
{
	public enum Steps
	{
		Report,
		ReportNpc,
		ReportMoveEvidence,
		ReportInfo,
		ReportSend,
		WorktableResult,
		StepsCount
	}

	public GameObject[] StepsViews;
	static WorktableTutorial _instance;
	bool m_Started;

	System.Collections.Generic.List<Steps> m_DisabledSteps = new System.Collections.Generic.List<Steps>();

	public static WorktableTutorial instance
	{
		get
		{
			if (_instance == null)
				_instance = BehaviourSingleton<SceneGui>.instance.transform.Find("worktable").GetComponent<WorktableTutorial>();
			return _instance;
		}
	}

	public void StartTutorial()
	{
		// Accepts one to StepsCount views, with none missing.
		if(StepsViews.Length == 0 || StepsViews.Length > (int)Steps.StepsCount || StepsViews.Any( v => !v))
		{
			Debug.LogError("wrong number of steps");
			return;
		}
		m_Started = true;
	}

	public void EndTutorial()
	{
		StepsViews.Modify(o => o.SetActive(false));
		m_Started = false;
	}

	public bool CheckNpcDossier(Npc npc)
	{
		// True only for an NPC whose object name equals this literal.
		return npc.name == "disgasting";
	}

	public void EnableStep(Steps step)
	{
		if (m_Started && gameObject.activeSelf && !m_DisabledSteps.Contains(step))
			StepsViews[(int)step].SetActive(true);
	}

	public void DisableStep(Steps step)
	{
		// A step disabled once is remembered and ignored by both methods afterwards, even after
		// EndTutorial, which does not clear the list.
		if (m_Started && gameObject.activeSelf && !m_DisabledSteps.Contains(step))
		{
			StepsViews[(int)step].SetActive(false);
			m_DisabledSteps.Add(step);
		}
	}
}
