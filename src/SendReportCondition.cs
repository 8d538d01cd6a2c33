/*
 * Matches a sent report by optional NPC, item and action names, and by report state, where Any
 * accepts every state.
 */
using FullInspector;
using System;
using System.Linq;

[TaggedProperty("-> Npc")]
public class SendReportCondition : QuestCondition
{
    public enum ReportState { Success = 0, Fail = 1, Any = 2, Send = 3 }
    public readonly NPCData NpcDataU;
    public ReportState State = ReportState.Success;
    [InspectorHideIf(fiLogicalOperator.AND, "HideForbiddenItem")]
    public readonly InventoryItemBase ItemU;
    [InspectorHideIf(fiLogicalOperator.AND, "HideForbiddenAction")]
    public readonly NPCAction ActionU;

    /// <summary>
    /// Setting ItemU or ActionU forces State to Success. Each field is hidden when it is unset and
    /// either State is not Success or the other field is set, so at most one filter shows when
    /// State is not Success.
    /// </summary>
    private bool HideForbiddenItem()
    {
        if (ItemU != null)
        {
            State = ReportState.Success;
        }
        return ItemU == null && (State != ReportState.Success || ActionU != null);
    }
    private bool HideForbiddenAction()
    {
        if (ActionU != null)
        {
            State = ReportState.Success;
        }
        return ActionU == null && (State != ReportState.Success || ItemU != null);
    }
    public bool CheckCondition(Npc npc, string[] ids, ReportState state)
    {
        return (NpcDataU == null || NpcDataU.Equals(npc.Data)) &&
               (ItemU == null || ids.Contains(ItemU.name)) &&
               (ActionU == null || ids.Contains(ActionU.name)) &&
               (State == state || State == ReportState.Any);
    }
}
