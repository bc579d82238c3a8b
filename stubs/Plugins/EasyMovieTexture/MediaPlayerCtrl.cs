// Stand-in for Easy Movie Texture's MediaPlayerCtrl: the player's states, moved on by its calls. No video is decoded or
// shown: a movie is ready as soon as the component is enabled and plays until it is stopped.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, PLAYING, STOPPED }

    protected MEDIAPLAYER_STATE m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;

    protected virtual void OnEnable()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.NOT_READY) m_CurrentState = MEDIAPLAYER_STATE.READY;
    }

    protected virtual void OnDisable() { }
    protected virtual void Update() { }

    public void Play() => Call_Play(0);

    protected virtual void Call_Play(int iSeek) => m_CurrentState = MEDIAPLAYER_STATE.PLAYING;

    public void Stop()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.PLAYING) m_CurrentState = MEDIAPLAYER_STATE.STOPPED;
    }

    public void UnLoad() => m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
}
