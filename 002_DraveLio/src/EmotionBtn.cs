/*
 * Fills an emote-list button from the emotion entry at idx: TYPE 1 shows RES_NAME as a sprite, any
 * other type shows the localized string keyed by RES_NAME.
 */
using UnityEngine;

public class EmotionBtn : MonoBehaviour
{
    public int idx;
    public EmotionListData data;

    public UISprite emotion;
    public UILabel text;

    public void UpdateUI(int idx)
    {
        this.idx = idx;
        data = GameBridge.GetEmotionIcon(idx);

        // With no entry for idx, idx and data are still updated but the widgets keep their
        // previous content.
        if (data != null)
        {
            if (data.TYPE == 1)
            {
                emotion.gameObject.SetActive(true);
                text.gameObject.SetActive(false);

                emotion.spriteName = data.RES_NAME;
            }
            else
            {
                emotion.gameObject.SetActive(false);
                text.gameObject.SetActive(true);

                text.text = StringTable.Get(data.RES_NAME);
            }
        }
    }
}
