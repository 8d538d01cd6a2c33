/*
 * Renders one apartment entry in the dossier index together with its action button. SetApartment
 * stores the apartment and its labels. Update then re-evaluates the entry every frame, rebuilding
 * the tenant list when it changes. It also chooses between the long panel with an action and the
 * short panel used for a rented apartment with tenants.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DossierApartmentInfo : MonoBehaviour
{
    public GameObject m_ShortPanel;
    public Text m_ShortApartmentName;
    
    public GameObject m_LongPanel;
    public Text m_LongApartmentName;

    public Text m_Action;
    public GameObject m_Price;
    public Text m_PriceText;
    public Button m_ActionButton;
    public ListView m_NpcInfos;

    private Apartment m_Apartment;
    /// <summary>
    /// Tenants the npc list was last built from; compared with the apartment's roomers every frame.
    /// </summary>
    private List<Npc> m_Npcs = new List<Npc>();

    public void SetApartment(Apartment apartment)
    {
        m_Apartment = apartment;
        m_ShortApartmentName.text = apartment.m_Settings.m_Label;
        m_LongApartmentName.text = apartment.m_Settings.m_Label;
        m_PriceText.text = m_Apartment.m_Settings.m_RepairCost.ToString();
        UpdateState();
    }

    public Apartment GetApartment()
    {
        return m_Apartment;
    }
    
    /// <summary>
    /// Rents the apartment when it can be rented; otherwise it asks for a repair.
    /// </summary>
    public void OnButtonClick()
    {
        if (m_Apartment.CanRent())
        {
            m_Apartment.TryRent();
        }
        else
        {
            m_Apartment.TryRepair();
        }
    }

    private void Update()
    {
        if (m_Apartment != null)
        {
            UpdateState();
        }
    }

    private void UpdateState()
    {
        var roomers = m_Apartment.roomers;
        
        // The list is rebuilt when the count differs or any roomer is new. For example, a cached
        // A,B against roomers A,C has equal counts, but C is missing, so the list is rebuilt.
        if (m_Npcs.Count != roomers.Length || roomers.Any(n => !m_Npcs.Contains(n)))
        {
            m_NpcInfos.Clear();

            foreach (var roomer in roomers)
            {
                m_NpcInfos.CreateItem<DossierNpcInfo>(null).Init(roomer);
            }
            m_Npcs = roomers.ToList();
        }

        var isBroken = m_Apartment.IsBroken();
        var canRent = m_Apartment.CanRent();
        var noRoomers = m_Npcs.Count == 0;

        // Long mode applies when the apartment is broken, rentable or empty; only a rented-out
        // apartment with tenants uses the short panel.
        var longMode = isBroken || canRent || noRoomers;
        
        m_LongPanel.SetActive(longMode);
        m_ShortPanel.SetActive(!longMode);

        m_Action.gameObject.SetActive(true);
        m_Price.SetActive(true);
        // These are defaults that the branches below narrow. Broken shows the repair action with
        // its price, and rentable shows the rent action without a price. An empty apartment
        // disables the button and shows a label only while it is repairing.
        m_ActionButton.interactable = true;
        if (isBroken)
        {
            m_Action.text = LC.T("m16151");
        }
        else if (canRent)
        {
            m_Action.text = LC.T("m16169");
            m_Price.SetActive(false);
        }
        else if (noRoomers)
        {
            if (m_Apartment.repairing)
            {
                m_Action.text = LC.T("m17056");
            }
            else
            {
                m_Action.gameObject.SetActive(false);
            }
            m_Price.SetActive(false);
            m_ActionButton.interactable = false;
        }
    }
}
