/*
 * Plays a movie whenever the object is enabled and shuts it down on disable. PlayMovie sets
 * isOpen, and Update then calls Play on every frame in which the player reports READY; later
 * replays also call Play directly. Each play raises Active and, after duration seconds, reveals
 * the close control. End stops playback and destroys or hides the object. It broadcasts the end
 * event only after the first viewing, shows the replay button and raises InActive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SWMediaPlayerCtrl : MediaPlayerCtrl
{
    [SerializeField] protected UITexture uiTexture;
    [SerializeField] protected GameObject closeObject;
    [SerializeField] protected bool isDestroy;
    [SerializeField] protected string endEventName;
    [SerializeField] protected float duration;
    [SerializeField] protected GameObject replayBtn;

    public delegate void Callback_Default();
    public event Callback_Default Active;
    public event Callback_Default InActive;

    protected bool isOpen = false;
    protected bool firstPlay = true;
    private bool isEnding = false;

    protected override void OnEnable()
    {
        base.OnEnable();
        PlayMovie();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        End();
    }

    protected void Initialize()
    {
        // A duration of zero or less shows the close control at once; any positive duration keeps
        // it hidden until ShowCloseButton reveals it.
        if (duration <= 0)
        {
            closeObject.SetActive(true);
        }
        else
        {
            closeObject.SetActive(false);
        }
    }

    public void PlayMovie()
    {
        isOpen = true;
        Initialize();
        if (!firstPlay)
        {
             Play();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (isOpen && m_CurrentState == MEDIAPLAYER_STATE.READY)
        {
            Play();
        }
    }

    protected override void Call_Play(int iSeek)
    {
        base.Call_Play(iSeek);

        if (null != Active)
        {
            Active();
        }

        StartCoroutine(this.ShowCloseButton());
    }

    protected IEnumerator ShowCloseButton()
    {
        if (!closeObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(duration);
            closeObject.SetActive(true);
        }
    }

    public void End()
    {
        // SetActive(false) below triggers OnDisable, which calls End again; this flag makes that
        // nested call return at once.
        if (isEnding)
        {
            return;
        }
        isEnding = true;

        Stop();
        if (isDestroy)
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
        else
        {
            this.gameObject.SetActive(false);
        }

        if (firstPlay)
        {
            PlayMakerFSM.BroadcastEvent(endEventName);
        }

        firstPlay = false;
        replayBtn.SetActive(true);

        if (null != InActive)
        {
            InActive();
        }

        isEnding = false;
    }

    void OnDestroy()
    {
        Stop();
        UnLoad();
        uiTexture.mainTexture = null;
    }
}
