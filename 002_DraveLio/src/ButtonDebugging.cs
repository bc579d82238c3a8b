/*
 * Loads the debug button prefab under a parent, and its click toggles each unit's debug info
 * display.
 */
using UnityEngine;

/// <summary>
/// 디버깅 정보 표시 버튼
/// </summary>
public class ButtonDebugging : MonoBehaviour
{
    public static void Load(Transform parent)
    {
        GameObject prefab = ResourceManager.Load("UI/ButtonDebugging.prefab", false);

        if (prefab == null)
            return;

        GameObject button = ResourceManager.Instantiate(prefab, parent);
        Vector2 screenSize = MainSystem.SCREEN_PIXEL_SIZE;
        float halfWidth = screenSize.x * 0.5f;
        float halfHeight = screenSize.y * 0.5f;

        // Offsets are taken from half the screen pixel size: on 1280x720 the local position is
        // (630, 260).
        TransformExtention.SetLocalPosition(button.transform, halfWidth - 10f, halfHeight - 100f);
        TransformExtention.SetLocalScale(button.transform, 1f, 1f, 1f);
    }

    public void OnClick_View()
    {
        for (int i = 0; i < UnitManager.UnitList.Count; i++)
        {
            Unit unit = UnitManager.UnitList.GetAt(i);

            if (unit == null)
                continue;

            // Each unit flips its own current state, so units whose states differ stay out of
            // step.
            bool isVisible = !unit.HUD.debuggingGameInfo.Active;
            unit.HUD.debuggingGameInfo.SetVision(isVisible);
        }
    }
}
