/*
 * Chat row for an emoticon message. It fills in the sender's name and status, looks up the
 * emoticon by the chat's original type, and shows it either as a sprite (TYPE 1) or as localized
 * text. It then shows the sender's leader portrait or a placeholder, followed by the date.
 */
using UnityEngine;


namespace ClanUI
{
    public class ChatItem_Emoticon : ChatItem_Date
    {
        public UILabel nickName;
        public UILabel grade;
        public UISprite emoticon;
        public UILabel message;
        public ClanChatInfo info;
        public EmotionListData emoticonData;

        public UISprite leader;
        public GameObject unknownLeader;

        public override void UpdateUI(ChatDisplayInfo data)
        {
            gameObject.SetActive(true);

            info = data.info;
            nickName.text = info.nickName;
            // Re-anchoring after each text change keeps widgets anchored to these labels aligned
            // with the new text length.
            nickName.UpdateAnchors();

            grade.text = info.Status;
            grade.UpdateAnchors();

            emoticonData = GameBridge.GetEmotionIcon_Server(info.orgChatType);
            if (emoticonData == null)
                return;

            if (emoticonData.TYPE == 1)
            {
                emoticon.gameObject.SetActive(true);
                message.gameObject.SetActive(false);

                emoticon.spriteName = emoticonData.RES_NAME;
            }
            else
            {
                emoticon.gameObject.SetActive(false);
                message.gameObject.SetActive(true);

                message.text = StringTable.Get(emoticonData.RES_NAME);
            }

            unknownLeader.SetActive(false);

            // The placeholder shows when leaderID is 0 or has no card property, and the leader
            // sprite is left unchanged in both cases.
            if (info.leaderID == 0)
            {
                unknownLeader.SetActive(true);
            }
            else
            {
                if (GameBridge.GetCardProperty(info.leaderID) == null)
                {
                    unknownLeader.SetActive(true);
                }
                else
                {
                    StringTable.GetPortraitC(leader, info.leaderID);
                }
            }

            UpdateDateUI(info.date);
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
