/*
 * Reports a playable unit's death through GameBridge.UpdateEntity as CommandEntityKilled, only in
 * network games using local path finding.
 */
using UnityEngine;

public class LocalPathFinding
{
    public static void KillEntity(Unit unit)
    {
        if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
        {
            if (unit != null && unit.isPlayableEntity())
            {
                GameBridge.UpdateEntity(0, unit.EntityID, (int)NetAction.CommandEntityKilled, null);
            }
        }
    }
}
