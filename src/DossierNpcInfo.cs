/*
 * Shows one tenant's photo in the dossier index. Clicking it opens that npc's dossier in the
 * parent Book and marks the dossier read, while Update keeps the exclamation mark in step with the
 * unread flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class DossierNpcInfo : MonoBehaviour
{
    public Image m_Photo;
    public GameObject m_Exclamation;
    public Npc Npc { get; private set; }

    public void Init(Npc npc)
    {
        m_Photo.sprite = npc.Data.Photo;
        Npc = npc;
        m_Exclamation.SetActive(false);
    }

    public void OnClick()
    {
        var book = GetComponentInParent<Book>();
        book.OnClickApartmentIndex(Npc);

        Dossier.instance.GetDossier(Npc).unread = false;
    }

    private void Update()
    {
        m_Exclamation.SetActive(BehaviourSingleton<Dossier>.instance.GetDossier(Npc).unread);
    }
}
