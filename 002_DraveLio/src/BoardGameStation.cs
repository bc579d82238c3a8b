/*
 * Represents one board station. It holds a reward record, an index and a group, shows the reward
 * as a card icon, a card pack image or a reward sprite, and fills a tooltip with reward text.
 * SetData assigns the reward; warp stations hide every reward visual and fill the tooltip only
 * when flagged as a destination. SetWarpState and DisableWarpState switch the warp look either
 * instantly through widget alpha or through tweens. The tooltip opens only while the current UI is
 * the board game scene and that scene is not moving.
 */
using System;
using System.Text;
using UnityEngine;

public class BoardGameStation : MonoBehaviour
{
    [SerializeField, Header("-Station Info")]
    private UISprite cardPackSprite;
    [SerializeField]
    private UISprite rewardSprite;
    [SerializeField]
    private Transform cardIconParent;
    [SerializeField]
    private CardItem cardIconPrefab;
    private CardItem cardIcon;
    [SerializeField]
    private bool isWarp;
    [SerializeField]
    private bool isDestinaion;
    [SerializeField]
    private BoardGameEvent.STATION_GROUP stationGroup;
    [SerializeField, Header("-Station Tooltip")]
    private UILabel tooltip;
    [SerializeField]
    private GameObject tooltipMessage;
    [SerializeField, Header("Warp State")]
    private UIWidget defaultWarpState;
    [SerializeField]
    private UIWidget warpState;
    [SerializeField]
    private TweenColor[] warpTweenerList;
    [SerializeField]
    private TweenAlpha[] warpFadeTweenerList;
    public Transform scaling;
    /// <summary>
    /// Order within the group; BoardGamePlane compares indices to decide which way to rotate.
    /// </summary>
    private int index;
    
    public BoardGameEventRewardData Data {
        get {
            return this.data;
        }
    }
    public int Index {
        get {
            return this.index;
        }
        set {
            this.index = value;
        }
    }
    public bool IsWarp {
        get {
            return this.isWarp;
        }
    }
    /// <summary>
    /// True only for stations in the STAR_KILLER_BASE group; BoardGamePlane uses it to choose its
    /// hyperspace branch.
    /// </summary>
    public bool IsDestinaion {
        get {
            return this.stationGroup == BoardGameEvent.STATION_GROUP.STAR_KILLER_BASE;
        }
    }
    public BoardGameEvent.STATION_GROUP StationGroup {
        get {
            return this.stationGroup;
        }
        set {
            this.stationGroup = value;
        }
    }
    private BoardGameEventRewardData data;
    private PackImgSetting packImgSetting;
    
    public void OnTooltipMessageOpen()
    {
        BoardGameEvent boardGameEvent = MainSystem.ui.current as BoardGameEvent;
        // Taps are ignored while the plane is moving or when another UI is current.
        if (boardGameEvent == null || boardGameEvent.IsMoving)
        {
            return;
        }
        this.tooltipMessage.SetActive(true);
    }

    public void OnTooltipMessageClose()
    {
        this.tooltipMessage.SetActive(false);
    }

    /// <summary>
    /// Also sets the index; otherwise it matches the overload below, so any change must be made in
    /// both.
    /// </summary>
    public void SetData(int num, BoardGameEventRewardData rewardData, bool isDestination = false)
    {
        this.index = num;
        this.data = rewardData;
        // Warp stations hide whichever reward visuals are assigned; the checks let any of them be
        // left unset.
        if (this.isWarp)
        {
            if (this.cardPackSprite)
            {
                this.cardPackSprite.gameObject.SetActive(false);
            }
            if (this.rewardSprite)
            {
                this.rewardSprite.gameObject.SetActive(false);
            }
            if (this.cardIconParent)
            {
                this.cardIconParent.gameObject.SetActive(false);
            }
            // A warp station that is not a destination gets no new tooltip text, so it keeps
            // whatever text it already had.
            if (isDestination)
            {
                this.UpdateTooltip();
                return;
            }
        }
        else
        {
            // Non-warp stations read data in both calls, so rewardData must not be null here.
            this.UpdateStatation();
            this.UpdateTooltip();
        }
    }

    /// <summary>
    /// Leaves the index unchanged.
    /// </summary>
    public void SetData(BoardGameEventRewardData rewardData, bool isDestination = false)
    {
        this.data = rewardData;
        if (this.isWarp)
        {
            if (this.cardPackSprite)
            {
                this.cardPackSprite.gameObject.SetActive(false);
            }
            if (this.rewardSprite)
            {
                this.rewardSprite.gameObject.SetActive(false);
            }
            if (this.cardIconParent)
            {
                this.cardIconParent.gameObject.SetActive(false);
            }
            if (isDestination)
            {
                this.UpdateTooltip();
                return;
            }
        }
        else
        {
            this.UpdateStatation();
            this.UpdateTooltip();
        }
    }

    public void SetWarpState(bool isActive, bool isShow)
    {
        // The tweened path starts every fade tween from its far end, 0 when activating and 1 when
        // deactivating, whatever its current state.
        if (isShow)
        {
            if (this.warpFadeTweenerList == null)
            {
                return;
            }
            for (int i = 0; i < this.warpFadeTweenerList.Length; i++)
            {
                this.warpFadeTweenerList[i].enabled = true;
                if (isActive)
                {
                    this.warpFadeTweenerList[i].tweenFactor = 0f;
                    this.warpFadeTweenerList[i].PlayForward();
                }
                else
                {
                    this.warpFadeTweenerList[i].tweenFactor = 1f;
                    this.warpFadeTweenerList[i].PlayReverse();
                }
            }
            return;
        }
        if (this.defaultWarpState)
        {
            // The instant path shows only warpState when active and only defaultWarpState when
            // inactive; either widget may be unset.
            this.defaultWarpState.alpha = (isActive ? 0 : 1);
        }
        if (this.warpState)
        {
            this.warpState.alpha = ((!isActive) ? 0 : 1);
        }
    }

    public void DisableWarpState(bool isActive)
    {
        // Whatever isActive is, the instant active look is set first; then the color tweens run
        // forward from 0 when isActive is true, or backward from 1 otherwise.
        this.SetWarpState(true, false);
        for (int i = 0; i < this.warpTweenerList.Length; i++)
        {
            this.warpTweenerList[i].enabled = true;
            if (isActive)
            {
                this.warpTweenerList[i].tweenFactor = 0f;
                this.warpTweenerList[i].PlayForward();
            }
            else
            {
                this.warpTweenerList[i].tweenFactor = 1f;
                this.warpTweenerList[i].PlayReverse();
            }
        }
    }

    private void UpdateTooltip()
    {
        this.tooltip.text = this.GetRewardText(this.data.REWARD_TYPE, this.data.REWARD_ID, this.data.REWARD_VALUE);
    }

    /// <summary>
    /// Types 1, 2 and 14 put the amount, formatted with N0, before the item name, and type 3 uses
    /// the raw amount. Types 6, 7, 10, 11 and 28 show the name and add " X amount" only when amount
    /// is above 0; for example, type 6 with id 5 and amount 2 gives the CARD_5 text followed by " X
    /// 2". Any other type yields just " X " and the amount.
    /// </summary>
    private string GetRewardText(int type, int id, int amount)
    {
        StringBuilder stringBuilder = new StringBuilder();
        switch (type)
        {
        case 1:
            stringBuilder.Append(StringTable.GetNumber("N0", amount));
            stringBuilder.Append(" ");
            stringBuilder.Append(StringTable.Get("ITEM_1"));
            break;
        case 2:
            stringBuilder.Append(StringTable.GetNumber("N0", amount));
            stringBuilder.Append(" ");
            stringBuilder.Append(StringTable.Get("ITEM_2"));
            break;
        case 3:
            stringBuilder.Append(amount);
            stringBuilder.Append(" ");
            stringBuilder.Append(StringTable.Get("ITEM_3"));
            break;
        case 6:
            stringBuilder.Append(StringTable.Get(string.Format("CARD_{0}", id)));
            if (amount > 0)
            {
                stringBuilder.Append(" X ");
                stringBuilder.Append(amount);
            }
            break;
        case 7:
            stringBuilder.Append(StringTable.GetCardPackName(id));
            if (amount > 0)
            {
                stringBuilder.Append(" X ");
                stringBuilder.Append(amount);
            }
            break;
        case 10:
            stringBuilder.Append(StringTable.Get(string.Format("PICK_ID_{0}", id)));
            if (amount > 0)
            {
                stringBuilder.Append(" X ");
                stringBuilder.Append(amount);
            }
            break;
        case 11:
            stringBuilder.Append(StringTable.Get("MISSION_TICKET"));
            if (amount > 0)
            {
                stringBuilder.Append(" X ");
                stringBuilder.Append(amount);
            }
            break;
        case 14:
            stringBuilder.Append(StringTable.GetNumber("N0", amount));
            stringBuilder.Append(" ");
            stringBuilder.Append(StringTable.Get("ITEM_14"));
            break;
        case 28:
            stringBuilder.Append(StringTable.Get(string.Format("ITEM_NAME_{0}", id)));
            if (amount > 0)
            {
                stringBuilder.Append(" X ");
                stringBuilder.Append(amount);
            }
            break;
        default:
            stringBuilder.Append(" X ");
            stringBuilder.Append(amount);
            break;
        }
        return stringBuilder.ToString();
    }

    private void UpdateStatation()
    {
        // Exactly one visual stays active: the pack sprite for type 7, the card icon for type 6,
        // and the reward sprite for every other type.
        bool flag = this.data.REWARD_TYPE == 7;
        bool flag2 = this.data.REWARD_TYPE == 6;
        bool flag3 = !flag && !flag2;
        this.cardPackSprite.gameObject.SetActive(flag);
        this.rewardSprite.gameObject.SetActive(flag3);
        this.cardIconParent.gameObject.SetActive(flag2);
        int rEWARD_TYPE = this.data.REWARD_TYPE;
        switch (rEWARD_TYPE)
        {
        case 6:
            // The card icon is created once and reused on later calls. Its 2D box colliders are
            // disabled so the icon takes no collider hits.
            if (this.cardIcon == null)
            {
                this.cardIcon = ResourceManager.Instantiate<CardItem>(this.cardIconPrefab);
                this.cardIcon.transform.parent = this.cardIconParent;
                this.cardIcon.transform.localScale = Vector3.one;
                this.cardIcon.transform.localPosition = Vector3.zero;
                BoxCollider2D[] componentsInChildren = this.cardIcon.transform.GetComponentsInChildren<BoxCollider2D>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    componentsInChildren[i].enabled = false;
                }
            }
            this.cardIcon.UpdateUI(this.data.REWARD_ID, 0, CardInfoEnum.NONE);
            break;
        case 7:
            // The PackImgSetting child is created once under the pack sprite. If no pack is found,
            // the sprite keeps its previous image.
            if (this.packImgSetting == null)
            {
                GameObject gameObject = new GameObject("packImgSetting");
                gameObject.SetParent(this.cardPackSprite.transform);
                this.packImgSetting = gameObject.AddComponent<PackImgSetting>();
            }
            PackProperty pack = GameBridge.GetPack(this.data.REWARD_ID, true);
            if (pack != null)
            {
                this.packImgSetting.SetSprite(this.cardPackSprite);
                this.packImgSetting.Set(pack.RESOURCE, pack.EFFECT);
            }
            break;
        default:
            if (rEWARD_TYPE == 28)
            {
                string spriteName = MainSystem.mission.GetRewardIcon(this.data.REWARD_TYPE, this.data.REWARD_ID, true);
                Util.SetSpriteName(this.rewardSprite, spriteName);
            }
            else
            {
                // Other types map straight to a sprite name; for example, type 1 uses
                // "Price_Type_1".
                Util.SetSpriteName(this.rewardSprite, "Price_Type_" + this.data.REWARD_TYPE.ToString());
            }
            break;
        }
    }
}
