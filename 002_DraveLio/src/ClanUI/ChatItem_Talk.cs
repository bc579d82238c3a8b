/*
 * Shows a plain clan chat message with the sender's nickname, status text, leader portrait or
 * unknown-leader placeholder, the filtered message text, and the date through the base class.
 */
using UnityEngine;

#pragma warning disable 0649

namespace ClanUI
{
    public class ChatItem_Talk : ChatItem_Date
    {
        public UILabel nickName;
        public UILabel grade;
        public UILabel message;
        public UISprite leader;
        public GameObject unknownLeader;

        public ClanChatInfo info;

        public override void UpdateUI(ChatDisplayInfo data)
        {
            gameObject.SetActive(true);
            this.info = data.info;
            nickName.text = this.info.nickName;
            // Anchors are refreshed after each text change, so widgets anchored to these labels
            // follow the new size.
            nickName.UpdateAnchors();

            grade.text = info.Status;
            grade.UpdateAnchors();

            // Hidden first because items are reused; it is shown again only for leaderID 0 or for
            // a card id with no card property.
            unknownLeader.SetActive(false);
            if (this.info.leaderID == 0)
            {
                unknownLeader.SetActive(true);
            }
            else if(GameBridge.GetCardProperty(this.info.leaderID) != null)
            {
                StringTable.GetPortraitC(this.leader, this.info.leaderID);
            }
            else
            {
                // 存在しないカードUSER
                unknownLeader.SetActive(true);
            }

            // The message passes through the chat filter before display.
            message.text = FilteringManager.CheckChat(this.info.message);
            message.UpdateAnchors();

            // データ
            UpdateDateUI(this.info.date);
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
