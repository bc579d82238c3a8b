/*
 * Chat row for notice messages that shows the chat record's message text.
 */
namespace ClanUI
{
    public class ChatItem_Notice : UIChatScrollItem
    {
        public UILabel message;

        public ClanChatInfo info;

        public override void UpdateUI(ChatDisplayInfo data)
        {
            info = data.info;
            gameObject.SetActive(true);
            message.text = info.message;
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
