// Ignore Spelling: Guidance

using UnityEngine;

namespace Pelberia.Common.Procedures
{
  public class GuidanceState
  {
    public string GuidanceName;

    public void UpdateWithNewGuidanceName(ProcedurePlayer player, string guidanceName, RevertRecord revertRecord)
    {
      // The RevertGuidance is built from the name held before the change. It must be added before
      // the assignment, or the old name is lost.
      revertRecord.RollbackActions.Add(new RevertGuidance(player, GuidanceName));
      GuidanceName = guidanceName;
    }

    public void RevertToName(string oldName)
    {
      GuidanceName = oldName;
    }

    public void Apply(ProcedurePlayer player)
    {
      player.VoiceGuidancePlayer.ApplyFromEdit(GuidanceName);
    }
  }
}
