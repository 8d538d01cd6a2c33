/*
 * Quest step that finds the apartment whose settings equal ApartmentSettings and, inside it, the
 * first props with PropsSettings. It hands both to Police, together with the NPC data and actions
 * listed under the Cancel if header.
 */
using System.Linq;
using FullInspector;

public class PoliceRemovePropsAction : QuestAction
{
    public ApartmentSettings ApartmentSettings;

    public PropsSettings PropsSettings;

    [InspectorHeader("Cancel if")]
    public NPCData NpcData;

    public NPCAction[] NpcActions;

    public override void Run()
    {
        Apartment apartment = Apartment.GetAllApartments().FirstOrDefault((Apartment a) => a.m_Settings.Equals(ApartmentSettings));
        SearchableProps props = apartment.GetProps().FirstOrDefault((SearchableProps p) => p.m_Settings.Equals(PropsSettings));
        BehaviourSingleton<Police>.instance.StartRemoveProps(apartment, props, NpcData, NpcActions);
    }
}
