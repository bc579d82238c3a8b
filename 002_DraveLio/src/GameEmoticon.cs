/*
 * Drives a UI emoticon whose root starts hidden with its tween off. Showing it, directly or by
 * copying another emoticon's sprite name, restarts the tween from the beginning.
 */
using UnityEngine;


public class GameEmoticon : MonoBehaviour
{
    public int emoticonID = 0;
    public UISprite emoticonSprite = null;
    public UITweener emoticonTweener = null;
    public GameObject rootObj = null;

    private void Start()
    {
        SetObjVisible(false);

        if (null != emoticonTweener)
        {
            emoticonTweener.enabled = false;
        }
    }

    public void SetObjVisible(bool _isVisible)
    {
        // rootObj has no null check, unlike emoticonTweener, so it must be assigned before this
        // runs.
        rootObj.SetActive(_isVisible);

        // Hiding only deactivates the root and leaves the tween as it is; each show restarts it
        // from its start.
        if ( _isVisible && null != emoticonTweener)
        {
            emoticonTweener.enabled = _isVisible;
            emoticonTweener.ResetToBeginning();
            emoticonTweener.PlayForward();
        }
    }

    public void SetEmoticon(GameEmoticon _emoticon)
    {
        // Only the sprite name is copied from the other emoticon; emoticonID and the tween stay
        // this object's own.
        emoticonSprite.spriteName = _emoticon.emoticonSprite.spriteName;
        SetObjVisible(true);
    }

    public void OnResetObject()
    {
        SetObjVisible(false);
    }
}
