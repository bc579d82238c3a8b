/*
 * Shows one reward slot of a board game event's completion track: an icon chosen by reward type,
 * the completion count needed, a received marker and a tooltip with the reward's name and amount.
 * SetData must be called before anything else, since the count property, state check and tooltip
 * all read the stored data. Each SetData call re-checks the user's completion count, and when a
 * slot moves from not received to received after its first check, a particle effect and sound play
 * once. Tooltip clicks are ignored unless the current screen is the board game event and it is not
 * moving.
 */
using System.Text;
using UnityEngine;

public class BoardGameCompleteReward : MonoBehaviour
{
    /// <summary>
    /// NONE means the required completion count has not been reached yet; RECEIVED means it has.
    /// </summary>
    private enum STATE
    {
        NONE,
        RECEIVED,
    }

    [SerializeField][Header("-Reward Info")]
    private UISprite cardPackSprite;

    [SerializeField]
    private UISprite rewardSprite;

    [SerializeField]
    private Transform cardIconParent;
    [SerializeField]
    private CardItem cardIconPrefab;

    /// <summary>
    /// Created on the first card reward and reused on later SetData calls.
    /// </summary>
    private CardItem cardIcon;

    [SerializeField][Header("-Reward Received")]
    private GameObject receivedEffect;
    [SerializeField]
    private GameObject receivedMarker;
    [SerializeField]
    private AudioClip clipReceiveReward;

    [SerializeField][Header("-Reward Info")]
    private UILabel countLabel;

    [Header("-Reward Tooltip")]
    [SerializeField]
    private UILabel tooltipLabel;
    [SerializeField]
    private Transform tooltipRoot;
    [SerializeField]
    private GameObject tooltipToggle;

    private bool isInitialized;
    private BoardGameEventCompleteData data;
    private STATE state;
    private PackImgSetting packImgSetting;

    public Transform Pivot;

    /// <summary>
    /// Reads the stored data, so it is only valid after SetData.
    /// </summary>
    public int COMPLETE_COUNT => data.COMPLETE_COUNT;

    public void SetData(BoardGameEventCompleteData completeData)
    {
        tooltipToggle.SetActive(false);

        data = completeData;

        UpdateState();

        // Type 7 shows the pack sprite, type 6 the card icon, and every other type the plain
        // reward sprite.
        bool isPack = completeData.REWARD_TYPE == 7;
        bool isCard = completeData.REWARD_TYPE == 6;
        rewardSprite.gameObject.SetActive(!isPack && !isCard);
        cardPackSprite.gameObject.SetActive(isPack);
        cardIconParent.gameObject.SetActive(isCard);

        // Runs after UpdateState so the marker reflects the freshly computed state.
        receivedMarker.SetActive(state == STATE.RECEIVED);
        countLabel.gameObject.SetActive(true);
        countLabel.text = string.Format(StringTable.Get("BOARD_EVENT_ATTACK"), data.COMPLETE_COUNT);

        switch (completeData.REWARD_TYPE)
        {
            case 7:
                // The helper lives on its own child object of the pack sprite and is created only
                // once.
                if (packImgSetting == null)
                {
                    GameObject obj = new GameObject("packImgSetting");
                    obj.SetParent(cardPackSprite.transform);
                    packImgSetting = obj.AddComponent<PackImgSetting>();
                }

                var pack = GameBridge.GetPack(data.REWARD_ID, true);
                if (pack != null)
                {
                    packImgSetting.SetSprite(cardPackSprite);
                    packImgSetting.Set(pack.RESOURCE, pack.EFFECT);
                }
                break;
            case 6:
                if (cardIcon == null)
                {
                    cardIcon = ResourceManager.Instantiate<CardItem>(cardIconPrefab);
                    cardIcon.transform.parent = cardIconParent;
                    cardIcon.transform.localScale = Vector3.one;
                    cardIcon.transform.localPosition = Vector3.zero;

                    // Colliders on the card icon are disabled, so the icon does not take clicks.
                    var colliders = cardIcon.transform.GetComponentsInChildren<BoxCollider2D>();
                    foreach (var collider in colliders)
                    {
                        collider.enabled = false;
                    }
                }
                cardIcon.UpdateUI(data.REWARD_ID, 0, CardInfoEnum.NONE);
                break;
            case 28:
                var name = MainSystem.mission.GetRewardIcon(data.REWARD_TYPE, data.REWARD_ID, true);
                Util.SetSpriteName(rewardSprite, name);
                break;
            default:
                // For example, type 1 uses the sprite named "Price_Type_1".
                Util.SetSpriteName(rewardSprite, "Price_Type_" + completeData.REWARD_TYPE);
                break;

        }
    }

    /// <summary>
    /// Compares the user's completion count with this slot's requirement: with COMPLETE_COUNT 3, a
    /// count of 2 gives NONE and a count of 3 or more gives RECEIVED.
    /// </summary>
    private void UpdateState()
    {
        // The previous state is kept to detect the transition into RECEIVED.
        var bfstate = state;

        int claim = MainSystem.user.GameEvent.BoardGame.CompleteCount;
        if (data.COMPLETE_COUNT > claim)
        {
            state = STATE.NONE;
        }
        else
        {
            state = STATE.RECEIVED;
        }

        if (state != STATE.NONE)
        {
            // The first check only records that the slot is initialised, so slots already received
            // when first shown play no effect.
            if (!isInitialized)
            {
                isInitialized = true;
            }
            else
            {
                // Plays the effect and sound only on a change from NONE to RECEIVED, not on
                // repeated refreshes of a slot that is already received.
                if (bfstate != STATE.RECEIVED)
                {
                    var particle = ResourceManager.Instantiate(receivedEffect, receivedMarker.transform);
                    particle.transform.localPosition = Vector3.zero;
                    particle.transform.localScale = Vector3.one;

                    AudioManager.PlaySFX2D(clipReceiveReward, AudioLoopType.NonLoop);
                }
            }
        }

        isInitialized = true;
    }

    public void OnClickTooltipMessage_ON()
    {
        var ev = MainSystem.ui.current as BoardGameEvent;
        if (ev == null || ev.IsMoving)
        {
            return;
        }

        if (tooltipLabel != null)
        {
            tooltipLabel.text = GetRewardText(data.REWARD_TYPE, data.REWARD_ID, data.REWARD_VALUE);
        }

        // The tooltip is moved under this slot's tooltip root and its local position and scale
        // reset, so it appears at whichever slot was clicked.
        tooltipToggle.transform.parent = tooltipRoot;
        tooltipToggle.transform.localPosition = Vector3.zero;
        tooltipToggle.transform.localScale = Vector3.one;
        if (tooltipToggle != null)
        {
            tooltipToggle.SetActive(true);
        }
    }

    public void OnClickTooltipMessage_OFF()
    {
        var ev = MainSystem.ui.current as BoardGameEvent;
        if (ev == null || ev.IsMoving)
        {
            return;
        }

        if (tooltipToggle != null)
        {
            tooltipToggle.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the tooltip text. Types 1, 2 and 14 put the amount formatted with "N0" before the
    /// item name, and type 3 puts the raw amount first. Types 6, 7, 10, 11 and 28 show a name first
    /// and add " X " and the amount only when the amount is above zero; for example, type 6 with id
    /// 100 and amount 2 gives the text for "CARD_100" followed by " X 2". Any other type gives only
    /// " X " and the amount.
    /// </summary>
    private string GetRewardText(int type, int id, int amount)
    {
        StringBuilder sb = new StringBuilder();
        switch (type)
        {
            case 1:
                sb.Append(StringTable.GetNumber("N0", amount));
                sb.Append(" ");
                sb.Append(StringTable.Get("ITEM_1"));
                break;
            case 2:
                sb.Append(StringTable.GetNumber("N0", amount));
                sb.Append(" ");
                sb.Append(StringTable.Get("ITEM_2"));
                break;
            case 14:
                sb.Append(StringTable.GetNumber("N0", amount));
                sb.Append(" ");
                sb.Append(StringTable.Get("ITEM_14"));
                break;
            case 3:
                sb.Append(amount);
                sb.Append(" ");
                sb.Append(StringTable.Get("ITEM_3"));
                break;
            case 6:
                sb.Append(StringTable.Get(string.Format("CARD_{0}", id)));
                if (amount > 0)
                {
                    sb.Append(" X ");
                    sb.Append(amount);
                }
                break;
            case 7:
                sb.Append(StringTable.GetCardPackName(id));
                if (amount > 0)
                {
                    sb.Append(" X ");
                    sb.Append(amount);
                }
                break;
            case 10:
                sb.Append(StringTable.Get(string.Format("PICK_ID_{0}", id)));
                if (amount > 0)
                {
                    sb.Append(" X ");
                    sb.Append(amount);
                }
                break;
            case 11:
                sb.Append(StringTable.Get("MISSION_TICKET"));
                if (amount > 0)
                {
                    sb.Append(" X ");
                    sb.Append(amount);
                }
                break;
            case 28:
                sb.Append(StringTable.Get(string.Format("ITEM_NAME_{0}", id)));
                if (amount > 0)
                {
                    sb.Append(" X ");
                    sb.Append(amount);
                }
                break;
            default:
                sb.Append(" X ");
                sb.Append(amount);
                break;
        }

        return sb.ToString();
    }
}
