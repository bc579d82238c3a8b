/*
 * Shows a placement preview for a unit card on the battlefield: an info panel, an optional grid,
 * and one preview model per unit in the card, arranged in the card's troop formation and snapped
 * to the touched position. AddExhibit fills the followExhibit list through a coroutine that reuses
 * models pooled in UnitManager or loads new ones. Show toggles visibility, SetPositon moves the
 * root, and ResetFollowExhibit hides the models and pushes them back to the pool. Graphics quality
 * read in Awake can switch on a reduced mode that builds only attack-range previews for throw-type
 * cards and skips formation placement.
 */
using TordeVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 전장에서 유닛 공격방어 범위 미리 보기 표시
/// </summary>
public class ExhibitRoot : MonoBehaviour
{
    [SerializeField]
    GameObject              Grid            = null;
    [SerializeField]
    float                   heightCorrection = 0.0f;
    [SerializeField]
    Transform               anchor          = null;
    [SerializeField]
    HUDExplain              explain         = null;
    [SerializeField]
    HUDEffect               effect          = null;
    [SerializeField]
    AudioClip               consumeSe       = null;
    [SerializeField]
    Lazer                   LineEffect      = null;
    [SerializeField]
    Lazer                   ArrowEffect     = null;



    /// <summary>
    /// Preview models for the card currently shown; filled by CreateExhibitAsync, positioned by
    /// their index in the formation, and emptied when a new card is added or the preview is reset.
    /// </summary>
    private List<Exhibit>   followExhibit   = new List<Exhibit>();
    /// <summary>
    /// Models finished by a coroutine after the selected prefab had changed, grouped by prefab name
    /// and kept inactive.
    /// </summary>
    public readonly ListMap<string, List<Exhibit>>  hideExhibitDict= new ListMap<string, List<Exhibit>>();
    /// <summary>
    /// Set once in Awake when quality is 2 or higher; it stops formation placement and limits
    /// previews to attack ranges.
    /// </summary>
    private bool            isLowQuality    = false;
    /// <summary>
    /// Last visibility passed to Show, applied to models that finish loading after Show was called.
    /// </summary>
    private bool            currentVisibleFlag = false;

    /// <summary>
    /// Cache of preview heights per card ID, measured from the first model's Top_Dummy node.
    /// </summary>
    Dictionary<int, float>  heightsDic      = new Dictionary<int, float>();
    /// <summary>
    /// Prefab name of the newest preview request, which lets a running coroutine tell whether its
    /// models are still wanted.
    /// </summary>
    string                  currentPrefab   = string.Empty;

    public class AsyncExhibit
    {
        public Exhibit exhibit;
    }

    void                                Awake()
    {
        // 저품질 버전 이펙트 최적화
        if (MainSystem.GetQuality() >= 2)
        {
            // In reduced mode the preview starts hidden and the cost effect object is activated up
            // front.
            isLowQuality = true;
            Show(0);
            effect.gameObject.SetActive(true);
        }
    }

    public void LinkExhibitToTouchPos(bool isEnable)
    {
        // The line effect is taken from the pool on first use and reused afterwards, drawn from
        // this object toward the player's pick effect plane.
        if (LineEffect == null)
        {
            // 선에 이펙트
            GameObject obj = GameObjectPool.New(ResourceManager.Load("UI/Lazer_Link.prefab"));
            if (obj != null)
            {
                Lazer lazer = obj.GetComponent<Lazer>();
                lazer.Source = gameObject.transform;
                LineEffect = lazer;
            }
        }
        SingleModeGame ui = MainSystem.ui.Get<SingleModeGame>();
        if (ui.GetSelectCardSystem(UnitManager.playerEntityID).pickEffect != null)
        {
            // The destination is refreshed on each call because the pick effect can be absent;
            // when it is absent, the previous destination stays.
            LineEffect.Destination = ui.GetSelectCardSystem(UnitManager.playerEntityID).pickEffect.mPlaneObjTrans;
        }
        LineEffect.gameObject.SetActive(isEnable);
    }

    public void LinkArrowExhibitToTouchPos(bool isEnable)
    {
        if (ArrowEffect == null)
        {
            // 화살표 이펙트
            GameObject obj = GameObjectPool.New(ResourceManager.Load("UI/Lazer_Fixed.prefab"));
            if (obj != null)
            {
                // The arrow runs the other way from the link line: it starts at the pick effect
                // destination and ends at this object. It is parented under anchor, so it hides
                // when the anchor is deactivated.
                obj.SetParent(anchor);
                Lazer lazer = obj.GetComponent<Lazer>();
                lazer.Source = gameObject.transform;
                ArrowEffect = lazer;
            }
        }
        SingleModeGame ui = MainSystem.ui.Get<SingleModeGame>();
        if (ui.GetSelectCardSystem(UnitManager.playerEntityID).pickEffect != null && ui.GetSelectCardSystem(UnitManager.playerEntityID).pickEffect.mDestniation != null)
        {
            ArrowEffect.Source = ui.GetSelectCardSystem(UnitManager.playerEntityID).pickEffect.mDestniation;
            ArrowEffect.Destination = gameObject.transform;
        }
        ArrowEffect.gameObject.SetActive(isEnable);
    }

    public void                         AddExhibit(Vector3 center, CardUnit cardUnit, int ownerEntityId)
    {
        // The list is emptied without deactivating or pooling the previous models;
        // ResetFollowExhibit is the path that returns them to the pool.
        followExhibit.Clear();

        CardProperty    cardProp        = cardUnit.property;
        int             cardID          = cardProp.CARD_ID;
        EntityProperty  entityProp      = GameBridge.GetEntity(cardID);
        // Because followExhibit was just emptied, a card whose height is not yet cached gets 0
        // here.
        float           height          = GetHeight(cardID);
        // 카드레벨 동기화
        int             cardLV          = 0;
        cardLV = MainSystem.GetCardLevel(MainSystem.FocusUsn, cardID);
        // A level of -1 falls back to the owner's entity mask list, where each entry packs card ID
        // and level as cardID * 100 + level; for example, 1203 matches card 12 and gives level 3.
        // If no entry matches, the level stays -1.
        if (cardLV == -1)
        {
            for (int i = 0; i < UnitManager.entityMaskList[ownerEntityId].Count; i++)
            {
                int compositeId = UnitManager.entityMaskList[ownerEntityId][i];
                if (compositeId / 100 == cardProp.CARD_ID)
                {
                    cardLV = compositeId % 100;
                    break;
                }
            }
        }
        string cardName = StringTable.GetCardName(cardProp.CARD_ID);
        explain.init(anchor, height, cardUnit.cost, cardLV, cardName);

        // High quality always builds full previews; reduced mode builds only attack-range
        // previews, and only for throw-type cards, so other cards show just the info panel.
        if (!isLowQuality || NeedShowAttackRange(cardProp.CREATE_EFFECT))
        {
            SWCoroutineManager.StartSWCoroutine(this, CreateExhibitAsync(center, cardProp, entityProp, isLowQuality && NeedShowAttackRange(cardProp.CREATE_EFFECT)));
        }
    }

    /// <summary>
    /// exhibit 생성
    /// </summary>
    /// <param name="center"></param>
    /// <param name="cardProp"></param>
    /// <param name="entityProp"></param>
    /// <returns></returns>
    IEnumerator                         CreateExhibitAsync(Vector3 center, CardProperty cardProp, EntityProperty entityProp, bool onlyAttackRange)
    {
        // Holder that the static Exhibit creators write their result into, because a coroutine
        // cannot return a value.
        AsyncExhibit output = new AsyncExhibit();

        // Recorded before the first yield, so a newer call that overwrites it makes this coroutine
        // send its remaining models to hideExhibitDict.
        currentPrefab = entityProp.PREFAB_NAME;
        for (int count = 0; count < cardProp.UNIT_COUNT; ++count)
        {
            Exhibit exhibit;
            // exhibit 생성
            if (UnitManager.IsExistHideExhibit(entityProp.PREFAB_NAME))
            {
                // The parenting and naming below apply only to newly created models, not to ones
                // taken from the pool.
                exhibit = UnitManager.PopHideExhibit(entityProp.PREFAB_NAME);
            }
            else
            {
                if (!onlyAttackRange)
                {
                    yield return Exhibit.CreateExhibitAsync(center, cardProp, entityProp, output);
                } else
                {
                    yield return Exhibit.CreateAttackRangeAsync(center, cardProp, entityProp, output);
                }
                if (output.exhibit != null)
                {
                    exhibit = output.exhibit;
                    exhibit.gameObject.SetParent(anchor);
                    exhibit.name = entityProp.PREFAB_NAME;
                }
                else
                {
                    exhibit = null;
                }
                // Cleared so the next iteration cannot pick up this model when its own creation
                // yields no result.
                output.exhibit = null;
            }

            if (exhibit == null)
                continue;

            // 현재 선택된 유닛과 동일한지 확인
            if (currentPrefab == entityProp.PREFAB_NAME)
            {
                followExhibit.Add(exhibit);

                // The index is the model's position in the list, so the first model takes
                // formation slot 0.
                SetExhibitFormation(exhibit, followExhibit.Count - 1);

                exhibit.gameObject.SetActive(currentVisibleFlag);

                // Attack-range-only previews skip the idle animation.
                if (currentVisibleFlag && !onlyAttackRange)
                {
                    Actor.PlayAnimation(exhibit.actor, exhibit.actor.GetIdleName());
                }
            }
            else {
                exhibit.gameObject.SetActive(false);

                if (!hideExhibitDict.ContainsKey(entityProp.PREFAB_NAME))
                    hideExhibitDict.Add(entityProp.PREFAB_NAME, new List<Exhibit>());
                hideExhibitDict[entityProp.PREFAB_NAME].Add(exhibit);

            }
        }
    }

    /// <summary>
    /// Places one model at its troop slot: the slot point plus the formation offset, scaled by
    /// DISTANCE_INTERVAL and turned to face left for the Dark team and right otherwise. For
    /// example, slot (1,0,0), offset (0,0,1) and interval 2 give (2,0,2) before rotation. Does
    /// nothing in reduced mode.
    /// </summary>
    void                                SetExhibitFormation(Exhibit exhibit, int index)
    {
        if(isLowQuality == false)
        { 
            if(exhibit != null)
            {
                Vector3    adjustPosition   = Vector3.zero;

                FormationProperty   formationProperty   = GameBridge.GetFormation(exhibit.FormationID);
                Vector3             spawnMap            = UnitManager.GetTroopPoint(formationProperty, index);
                Vector3             spawnOffset         = new Vector3(formationProperty.OFFSET_X, 0, formationProperty.OFFSET_Z);
                Quaternion          factionAngle        = Quaternion.LookRotation(UnitManager.MyTeam == TeamType.Dark ? Vector3.left : Vector3.right);
                adjustPosition           = factionAngle * (formationProperty.DISTANCE_INTERVAL * (spawnMap + spawnOffset));

                exhibit.SetPosition(adjustPosition);

                exhibit.transform.rotation = factionAngle;
            }
        }
    }

    /// <summary>
    /// 위치 정보 갱신
    /// </summary>
    /// <param name="center"></param>
    public void                         SetPositon(Vector3 center)
    {
        if (followExhibit != null || isLowQuality == true)
        {
            transform.position = center.ToSnap();
        }
    }

    /// <summary>
    /// empty 상태로 변경
    /// </summary>
    public void                         Clear()
    {
        // Only the lists are emptied; models keep their active state and are not returned to
        // UnitManager's pool.
        followExhibit.Clear();
        hideExhibitDict.Clear();
    }

    /// <summary>
    /// 노출 여부
    /// </summary>
    /// <param name="flag"></param>
    public void                         Show(int flag)
    {
        // Flag 0 hides everything, 1 shows the anchor, info panel and grid, and any other non-zero
        // value shows them without the grid; only a positive flag makes the models visible.
        anchor.gameObject.SetActive(flag != 0);
        explain.gameObject.SetActive(flag != 0);
        Grid.SetActive(flag == 1);

        if (followExhibit == null && isLowQuality == false)
            {
            currentVisibleFlag = false;
            return;
        }
        currentVisibleFlag = flag > 0;

        for (int i = 0; i < followExhibit.Count; i++)
        {
            if (followExhibit[i].gameObject == null)
                continue;

            followExhibit[i].gameObject.SetActive(currentVisibleFlag);

            if (currentVisibleFlag == true && followExhibit[i].actor != null)
            {
                Actor.PlayAnimation(followExhibit[i].actor, followExhibit[i].actor.GetIdleName());
            }
        }
    }

    /// <summary>
    /// 영역 노출 초기화 해제
    /// </summary>
    public void                         ResetFollowExhibit()
    {
        Show(0);
        LinkExhibitToTouchPos(false);

        // The index advances only when an entry is kept, because RemoveAt shifts the next entry
        // into position i.
        for (int i = 0; i < followExhibit.Count;)
        {

            if (followExhibit[i].gameObject == null)
            {
                followExhibit.RemoveAt(i);
            }
            else
            {
                followExhibit[i].gameObject.SetActive(false);

                // Live models go back to UnitManager's pool, where CreateExhibitAsync can later
                // reclaim them by prefab name.
                UnitManager.PushHideExhibit(followExhibit[i]);

                i++;
            }
        }
        followExhibit.Clear();
    }

    public void                         ConsumeCost(int cardID, int cost)
    {
        // 단계 연출
        float   height  = GetHeight(cardID);
        // Plays the cost consumption effect at the card's cached height, together with its sound.
        effect.gameObject.SetActive(true);
        effect.init(transform, height, cost);
        AudioManager.PlaySFX2D(consumeSe, AudioLoopType.NonLoop);
    }

    public float                        GetHeight(int cardID)
    {
        float   height = 0.0f;
        // A cached height is reused for the card; otherwise the height is measured from the first
        // current model.
        if (heightsDic.ContainsKey(cardID))
        {
            height = heightsDic[cardID];
        }
        else
        {
            // With no model available, 0 is returned and nothing is cached, so a later call can
            // still measure the real height.
            if (followExhibit == null || followExhibit.Count <= 0)
                return height;

            Transform   exhibitTransform     = followExhibit[0].transform;
            Transform   dummyTransForm       = exhibitTransform.GetFollowTransform("Top_Dummy");
            if (dummyTransForm == null)
                return height;

            // Height is the Top_Dummy node's world Y above the model's origin plus
            // heightCorrection; a dummy at Y 3.2 over a model at Y 1.0 with correction 0.5 gives
            // 2.7.
            height = dummyTransForm.position.y - exhibitTransform.position.y + heightCorrection;
            if(!heightsDic.ContainsKey(cardID))
                heightsDic.Add(cardID, height);
        }
        return height;
    }

    public static bool                  NeedShowAttackRange(int createEffect)
    {
        // Only the ThrowType create effect needs an attack-range preview; every other value
        // returns false.
        switch ((CardProperty.eCreateEffect)createEffect)
        {
            case CardProperty.eCreateEffect.ThrowType:
                return true;
        }
        return false;
    }
}
