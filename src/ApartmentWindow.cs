/*
 * Fills the apartment info panel from an Apartment's state, then shows it. Broken, repairing,
 * vacant and rented apartments each get their own roomer lines, while rent and cost text appear
 * only for a repaired apartment.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApartmentWindow : MonoBehaviour
{
    public Text m_Title;
    public Text[] m_Roomers;
    public Text m_Rent;
    public Text m_Costs;

    public void Show(Apartment apartment)
    {
        m_Title.text = apartment.m_Settings.m_Label;

        // Both roomer lines are cleared first, so text from a previous apartment never lingers.
        m_Roomers[0].text = string.Empty;
        m_Roomers[1].text = string.Empty;

        if (!apartment.repaired)
        {
            // A repairing apartment shows only its title. A broken one shows a single status line.
            if (apartment.repairing)
            {
                m_Rent.text = string.Empty;
                m_Costs.text = string.Empty;
            }
            else
            {
                m_Roomers[0].text = LC.T("$271");
                m_Rent.text = string.Empty;
                m_Costs.text = string.Empty;
            }
        }
        else
        {
            if (apartment.rented)
            {
                var index = 0;
                // Writes one line per roomer starting at index 0, with name, job and loyalty cut
                // to an int. m_Roomers needs as many entries as the apartment has roomers.
                foreach (var npc in apartment.roomers)
                {
                    m_Roomers[index].text = string.Format(LC.T("$228"), npc.GetName(), LC.T(npc.Job.SreId, false), (int) npc.Stats.Loyalty);
                    index++;
                }
                m_Rent.text = string.Empty;
            }
            else
            {
                m_Roomers[0].text = LC.T("$272");
                m_Rent.text = string.Empty;
            }

            // Upkeep is shown for every repaired apartment, rented or not.
            m_Costs.text = string.Format(LC.T("$230"), apartment.costs);
        }

        gameObject.SetActive(true);
    }



}
