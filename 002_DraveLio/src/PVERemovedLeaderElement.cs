/*
 * Marks PVE mode 5. IsMode is true only when current PVE data exists and its GAME_MODE is 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVERemovedLeaderElement : GameBaseElement
{
    public static bool IsMode()
    {
        if (MainSystem.current_PveData == null)
            return false;

        if (MainSystem.current_PveData.GAME_MODE != 5)
            return false;

        return true;
    }
}
