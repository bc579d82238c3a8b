/*
 * Shows a unit's name, level and cost above its target. After init, Update rewrites the cost every
 * frame as the player's current gauge value over the needed cost.
 */
using UnityEngine;

public class HUDExplain : MonoBehaviour
{
    /*
     * Inspecter
     */
    [SerializeField]
    private UIFollowTarget follow;

    public UILabel level;
    public UILabel cost;
    public UILabel name;

    private RegenGauageSystem currentCost;
    private int needCost;

    public void init(Transform target, float height, int useCost, int unitLevel, string unitName)
    {
        // The gauge comes from the SingleModeGame screen for the player's entity. If it is null,
        // Update leaves the plain cost set by init in place.
        currentCost = MainSystem.ui.Get<SingleModeGame>().GetRegenGauageSystem(UnitManager.playerEntityID);
        needCost = useCost;

        follow.target = target;
        follow.gameCamera = Camera.main;
        follow.uiCamera = MainSystem.ui.camera.cachedCamera;
        follow.height = height + 0.5f;

        name.text = unitName;
        level.text = StringTable.GetLevel(unitLevel);
        cost.text = useCost.ToString();
    }

    private void Update()
    {
        if (currentCost == null)
            return;

        cost.text = string.Format("{0} / {1}", currentCost.Value, needCost);
    }

    void ShowEffect()
    {

        
    }    

    public void HideEffect()
    {
        


    }

}
