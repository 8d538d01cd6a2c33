/*
 * Shows one ReportResult as a card. Init stores the result and renders it, and Update re-renders
 * whenever the result's Pending flag changes. While pending only the short message text is shown.
 * Afterwards, report and characteristic results fill the structured fields with localized format
 * strings and the award or penalty, blackmail results show a text line, and the verdict image
 * marks success or error.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReportResultView : MonoBehaviour
{
    public Text m_Title;
    public Text m_Date;
    public Text m_Subject;
    public Text m_Verdict;
    public Text m_Money;
    public Text m_Text;
    public Sprite[] m_PrintSprites = new Sprite[3];
    public Image m_VerdictImage;
    public Image m_Print;
    public GameObject m_ReportContent;
    public GameObject m_TextContent;
    public Sprite m_SuccessSprite;
    public Sprite m_ErrorSprite;

    private ReportResult m_Result;
    /// <summary>
    /// Last rendered Pending value, compared every frame to detect a change.
    /// </summary>
    private bool m_Pending = false;

    public void Init(ReportResult result)
    {
        m_Result = result;
        UpdateState();
    }

    private void Update()
    {
        if (m_Result.Pending != m_Pending)
            UpdateState();
    }

    private void UpdateState()
    {
        m_Pending = m_Result.Pending;

        // The print sprite is picked by the result type's integer value.
        m_Print.sprite = m_PrintSprites[(int)m_Result.Type];

        if (m_Pending)
        {
            EnableText(true);
            m_Text.text = m_Result.shortMessage;
        }
        else
        {
            if(m_Result.Type == ReportResult.RaportType.Raport)
            {
                EnableText(false);
                m_Title.text = string.Format(LC.T(605), m_Result.Number);
                m_Date.text = string.Format(LC.T(845), m_Result.Date);
                m_Subject.text = string.Format(LC.T(849), m_Result.NpcName);
                m_Verdict.text = string.Format(LC.T(m_Result.Success ? 607 : 608), m_Result.Message);
                // On success the money line shows the report award from game settings, otherwise
                // the report penalty.
                m_Money.text = string.Format(LC.T(m_Result.Success ? 847 : 846), m_Result.Success ? BalanceSingleton<GameSettings>.instance.ReportAward : BalanceSingleton<GameSettings>.instance.ReportPenalty);
            }
            else if(m_Result.Type == ReportResult.RaportType.Characteristic)
            {
                EnableText(false);
                m_Title.text = string.Format(LC.T(606), m_Result.Number);
                m_Date.text = string.Format(LC.T(845), m_Result.Date);
                m_Subject.text = string.Format(LC.T(849), m_Result.NpcName);
                m_Verdict.text = string.Format(LC.T(m_Result.Success ? 610 : 611), m_Result.Message);
                // A successful characteristic pays CalculateAward over the evidence count, the
                // same formula CharacteristicsWindow uses for its preview.
                m_Money.text = string.Format(LC.T(m_Result.Success ? 847 : 846), m_Result.Success ? Characteristic.CalculateAward(m_Result.evidences.Length) : BalanceSingleton<GameSettings>.instance.CharacteristicPenalty);
            }
            else if (m_Result.Type == ReportResult.RaportType.Blackmail)
            {
                // Blackmail results use the plain text panel instead of the report fields.
                EnableText(true);
                m_Text.text = string.Format(LC.T(m_Result.Success ? 826 : 621), m_Result.NpcName);
            }

            m_VerdictImage.overrideSprite = m_Result.Success ? m_SuccessSprite : m_ErrorSprite;
        }


    }

    /// <summary>
    /// Shows exactly one of the two panels: the text panel when enable is true, the report fields
    /// otherwise.
    /// </summary>
    private void EnableText(bool enable)
    {
        m_ReportContent.SetActive(!enable);
        m_TextContent.SetActive(enable);
    }
}
