/*
 * Shows one statistic as text taken from a delegate, with an optional tooltip built from a second
 * delegate. Init must run before UpdateState, and when asked to, Update repeats UpdateState every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayStatisticsText : MonoBehaviour
{
    public delegate string GetValueDelegate();

    public delegate string[] GetValuesDelegate();

    public ToolTip m_ToolTip;
    
    private Text m_Text;
    public int CharCount;
    
    private GetValueDelegate m_GetValue;
    private GetValuesDelegate m_GetValues;

    private bool m_UpdateValues;
    
    private void Start()
    {
    }

    /// <summary>
    /// Caches the Text component, so Init must be called before UpdateState or any per-frame
    /// refresh.
    /// </summary>
    public void Init(GetValueDelegate getValue, GetValuesDelegate getValues, bool updateValues)
    {
        m_Text = GetComponent<Text>();
        m_GetValue = getValue;
        m_GetValues = getValues;
        m_UpdateValues = updateValues;
        UpdateState();
    }

    /// <summary>
    /// The tooltip is hidden first and shown again only if the values delegate exists and returns
    /// at least one entry. Entries are joined with newlines: tips a and b give a, then a newline,
    /// then b, with no newline after the last entry.
    /// </summary>
    public void UpdateState()
    {
        m_Text.text = m_GetValue();
        if (m_ToolTip != null)
        {
            m_ToolTip.gameObject.SetActive(false);
        }
        if (m_GetValues == null)
        {
            return;
        }

        var tips = m_GetValues();
        if (tips.Length == 0)
        {
            return;
        }

        if (m_ToolTip != null)
        {
            var counter = 0;
            m_ToolTip.text = string.Empty;
            foreach (var tip in tips)
            {
                m_ToolTip.text += tip;
                if (counter >= 0 && counter < tips.Length - 1)
                {
                    m_ToolTip.text += "\n";
                }
                counter++;
            }

            if (counter > 0)
            {
                m_ToolTip.gameObject.SetActive(true);
            }
        }
    }
    
    private void Update()
    {
        if (m_UpdateValues)
        {
            UpdateState();
        }
    }
}
