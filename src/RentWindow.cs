/*
 * Window for renting an apartment to an NPC chosen from the current ads. OnEnable rebuilds the ad
 * list from NPCRespawnController every time the window opens. Renting takes the selected ad,
 * removes it from the controller, marks it rented and moves its NPC into the apartment stored by
 * Show. RentWindowItem fills each ad entry by cloning a hidden template and filling it through
 * NpcRentInfoView.
 */
using UnityEngine;
using UnityEngine.UI;

public class NpcRentInfoView : MonoBehaviour
{
    public Text Name;
    public Text Job;
    public Text About;
    public Image Photo;

    public void Init(Npc npc)
    {
        Name.text = npc.GetName();
        // The job line reads "<localized job>. <localized 281> <age>".
        Job.text = string.Format("{0}. {1} {2}", LC.T(npc.Job.SreId, false), LC.T(281), npc.Data.Age);
        About.text = LC.T(npc.Data.RentDescription, false);
        Photo.sprite = npc.Data.Photo;
    }
}

public class RentWindow : MonoBehaviour
{
    public ValuesList Ads;
    public Button RentButton;
    public Color NormalTextColor;
    public Color DisabledTextColor;
    public GameObject EmptyMessage;
    public WindowOutline m_WindowOutline;

    private Apartment m_Apartment;

    public void Show(Apartment apartment)
    {
        m_Apartment = apartment;
        gameObject.SetActive(true);
        GuiManager.instance.FocusCenter(m_WindowOutline);
        GetComponent<CloseableWindow>().AddToStack();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        GuiManager.instance.CloseMiddle(m_WindowOutline);
        GetComponent<CloseableWindow>().RemoveFromStack();
    }

    public void OnRentButtonPressed()
    {
        // With no ads, nothing is rented and only the button state is refreshed.
        if (Ads.valuesCount > 0)
        {
            NpcAd ad = Ads.currentObject.GetComponent<RentWindowItem>().Ad;
            BehaviourSingleton<NPCRespawnController>.instance.RemFromList(ad);
            ad.rented = true;
            m_Apartment.Rent(ad.Npc);
            Close();
        }
        UpdateRentButton();
    }

    private void UpdateRentButton()
    {
        bool interactable = Ads.valuesCount > 0;
        RentButton.interactable = interactable;
        // The button label's colour follows its state, since the text colour is not driven by the
        // button.
        RentButton.GetComponentInChildren<Text>().color = interactable ? NormalTextColor : DisabledTextColor;
    }

    private void OnEnable()
    {
        // The list is rebuilt on every enable, so ads rented or removed earlier do not reappear.
        Ads.ClearValues();
        foreach (NpcAd ad in BehaviourSingleton<NPCRespawnController>.instance.ads)
        {
            var item = Ads.AddPrefabElement().GetComponent<RentWindowItem>();
            item.Init(ad);
        }
        EmptyMessage.SetActive(Ads.valuesCount == 0);
        UpdateRentButton();
    }

    private void LateUpdate()
    {
        // Gamepad Action1 acts as the rent button.
        if (InputService.action.Action1.WasPressed)
        {
            this.OnRentButtonPressed();
        }
    }
}

public class RentWindowItem : MonoBehaviour
{
    [SerializeField] private GameObject NpcAd;

    public NpcAd Ad { get; private set; }

    public void Init(NpcAd ad)
    {
        Ad = ad;
        // Each clone is made from the template, placed under the template's parent, filled from
        // the NPC and activated.
        Misc.Modify(ad.Npc, npc =>
        {
            var go = Instantiate(NpcAd);
            go.transform.SetParent(NpcAd.transform.parent, false);
            go.GetComponent<NpcRentInfoView>().Init(npc);
            go.SetActive(true);
        });
        // The template itself stays hidden, so only the filled clones are shown.
        NpcAd.SetActive(false);
    }
}
