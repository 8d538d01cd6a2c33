/*
 * Fills one directive panel with a numbered header, a date line, localized text and a row of icons
 * for forbidden objects and actions, each icon made from a prefab inside a list view.
 * DirectiveItemView sets one icon's sprite and tooltip. DirectiveView keeps the directive from its
 * last UpdateState call so that UpdateBack can compare it later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DirectiveItemView : MonoBehaviour
{
	public Image m_Icon;
	public ToolTip m_Tooltip;
	public Sprite[] m_ObjectSprites;
	public Sprite[] m_ActionSprites;
	public float m_ActionScale = 0.9f;

	public void UpdateObject(Directive.ForbiddenObject forbidden)
	{
		m_Icon.sprite = forbidden.Object.icon;
		m_Tooltip.text = LC.T(forbidden.Object.Name);
	}

	public void UpdateAction(Directive.ForbiddenAction action)
	{
		m_Icon.sprite = action.Action.GetBubbleIcon();
		// Only action icons are rescaled; UpdateObject leaves the icon's scale as it is.
		m_Icon.transform.localScale = new Vector3(m_ActionScale, m_ActionScale, m_ActionScale);
		m_Tooltip.text = LC.T(action.Action.Name);
	}
}

public class DirectiveView : MonoBehaviour
{
	public Text m_Header1;
	public Text m_Header2;
	public Image m_BackImage;
	public Text m_Text;
	public ListView m_IconsList;
	public GameObject m_ItemPrefab;

	Directive m_Directive;

	public void UpdateState(Directive directive)
	{
		m_Directive = directive;
		DateTime date = directive.Date;
		m_Header1.text = string.Format(LC.T(26), directive.number);
		// With the override, the date is written year first; otherwise day, month and year, for
		// example 5, March and 2020.
		if (BehaviourSingleton<SceneGui>.instance.OverrideDateFormat)
		{
			m_Header2.text = string.Format(LC.T(27), date.Year + "년 " + Misc.MonthToString(date.Month) + " " + date.Day);
		}
		else
		{
			m_Header2.text = string.Format(LC.T(27), date.Day + " " + Misc.MonthToString(date.Month) + " " + date.Year);
		}
		m_Text.text = LC.T(directive.Text);
		// Clearing first keeps repeated updates from piling up icons.
		m_IconsList.Clear();
		int itemCount = 0;
		// Null arrays add no icons, and object icons always come before action icons.
		if (directive.ForbiddenObjects != null)
		{
			itemCount += directive.ForbiddenObjects.Length;
			foreach (var forbiddenObject in directive.ForbiddenObjects)
			{
				m_IconsList.CreateItem<DirectiveItemView>(m_ItemPrefab).UpdateObject(forbiddenObject);
			}
		}
		if (directive.ForbiddenActions != null)
		{
			itemCount += directive.ForbiddenActions.Length;
			foreach (var forbiddenAction in directive.ForbiddenActions)
			{
				m_IconsList.CreateItem<DirectiveItemView>(m_ItemPrefab).UpdateAction(forbiddenAction);
			}
		}
	}

	public void UpdateBack(Directive topDirective)
	{
		// The back image shows only while this panel holds the directive passed in.
		m_BackImage.enabled = topDirective.Equals(m_Directive);
	}
}
