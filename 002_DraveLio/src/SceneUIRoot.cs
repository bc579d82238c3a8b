/*
 * Base for each scene's UI root. It registers with the global UI manager while alive, holds the
 * scene's menu, music and fade settings, and turns the Escape key into a back action. Update
 * offers a back press to the top popup, then to the scene's OnBackButton override, and otherwise
 * loads the previous level. LeftServer handles a dropped connection by disconnecting both clients
 * and, for real errors, showing a coded message that leads back to the title.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class SceneUIRoot : MonoBehaviour
{
	public string bgmPath;
	public AudioClip defaultBtnSound;
	public FadeMenuEnum[] enableMenuEnums;
	[NonSerialized]
	[HideInInspector]
	public bool clearPrevScene;
	[SerializeField]
	private UITweener[] fadeList;
	[SerializeField]
	private Transform[] guideAnchorPoints;
	[HideInInspector]
	public Action OnUpdate = () => {};

	public float Height
	{
		get
		{
			// Scales the UIRoot's manual height by this object's vertical scale, so it needs a
			// UIRoot on the same object.
			return transform.localScale.y * GetComponent<UIRoot>().manualHeight;
		}
	}

	public Transform GetGuideAnchorPoint(int index)
	{
		// An index past the end returns null, but a negative index still throws.
		if(index >= guideAnchorPoints.Length) return null;
		return guideAnchorPoints[index];
	}

	protected virtual void Awake() 
	{
		Debug.LogWarning("[Scene] [Awake] " + gameObject.scene.name, null, LogFilter.SYSTEM);
		
		MainSystem.ui.Add(this);
		
		// When a main UI is already present, any direct child named Camera (in any letter case)
		// that carries a UICamera is deactivated.
		if(MainSystem.ui.main == null)
			return;
		
		Transform _transform = transform;
		for(int i = 0, n = _transform.childCount; i < n; i++)
		{
			Transform child = _transform.GetChild(i);

			if (child.GetComponent<UICamera>() != null && "Camera".Equals(child.name, StringComparison.OrdinalIgnoreCase))
			{
				child.gameObject.SetActive(false);
			}
		}
	}

	public virtual bool IsEnable()
	{
		return false;
	}

	public virtual IEnumerator LoadingProcess(string parameter)
	{		
		yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(gameObject, 0.5f);		
		yield return Loading.FadeOutTransition(0.0f, 0.5f);
	}

    /// <summary>
    /// Enables the menu groups and skips a frame, then waits until clearPrevScene has stayed true
    /// for half a second. While the flag is false, prevTime is reset every frame, so the timer only
    /// runs once it is set. Music starts only after that wait.
    /// </summary>
    protected virtual IEnumerator Start()
    {		
        if (MainSystem.ui.main != null && MainSystem.ui.main.Menu != null)        
            MainSystem.ui.main.Menu.EnableMenuGroup(enableMenuEnums);

		yield return null;
        
		float prevTime = Time.time;
        while (Time.time - prevTime < 0.5f)
        {
            yield return null;
            
			if (!clearPrevScene)
                prevTime = Time.time;
        }
        
		if (!string.IsNullOrEmpty(bgmPath))
            AudioManager.PlayBGM(ResourceManager.Load<AudioClip>(bgmPath), true);
    }

	public virtual void Fadein()
	{		
		// Restarts every tween forward from factor 0 with the configured tween time; Fadeout
		// mirrors this from factor 1 in reverse.
		for(int i = 0; i < fadeList.Length; i++)
		{
			fadeList[i].duration = MainSystem.config.TweenTime;
			fadeList[i].tweenFactor = 0.0f;
			fadeList[i].PlayForward();
		}
	}

	public virtual void Fadeout()
	{		
		for(int i = 0; i < fadeList.Length; i++)
		{
			fadeList[i].duration = MainSystem.config.TweenTime;
			fadeList[i].tweenFactor = 1.0f;
			fadeList[i].PlayReverse();
		}
	}

    protected virtual void OnDestroy()
	{        
		if (MainSystem.ui.main != null)
            MainSystem.ui.main.Popup.toastMission.ClearMessage();
		
		UpdateClear();
		MainSystem.ui.Remove(this);
	}

	/// <summary>
	/// OnUpdate runs every frame before the back handling. A released Escape key, when
	/// BackButtonScope allows it, goes first to the top popup and then to OnBackButton. If neither
	/// handles it, a button sound plays and PrevLoadLevel runs on the system coroutine runner.
	/// </summary>
	protected virtual void Update()
	{
		OnUpdate();
		if( Input.GetKeyUp( KeyCode.Escape ) == false || BackButtonScope.Use == false )
			return;

		bool isFind = false;

		PopupItem popup = MainSystem.ui.main != null ? MainSystem.ui.main.Popup.GetPeekPopup() : null;

		if(popup != null)
		{
			isFind = popup.Popup.OnBackButton();
		}

		if(isFind == false)
		{
			isFind = OnBackButton();

			if(isFind)
			{
				OnBackButtonPlaySound();
			}
		}

		if(isFind == false)
        {
            // GameObject.Find only finds active objects, so an inactive Close object falls through
            // to the default button sound.
            GameObject closeObj = GameObject.Find( "Close" );

            if ( closeObj )
            {
                UIPlaySound sound = closeObj.GetComponent<UIPlaySound>( );

                if ( sound )
                {
                    sound.Play( );
                }
            }
            else if ( defaultBtnSound )
            {
                AudioManager.PlaySFX2D( defaultBtnSound );
            }

            MainSystem.RunSystemCoroutine(PrevLoadLevel());
		}
    }

    protected virtual bool OnBackButton()
	{
        return false;
	}

    protected virtual void OnBackButtonPlaySound()
    {
        UIPlaySound sound = GetComponentInChildren<UIPlaySound>( );

        if ( sound )
        {
            sound.Play( );
        }
    }

	/// <summary>
	/// Replaces any registered callback with an empty one; OnDestroy calls this before
	/// unregistering the scene.
	/// </summary>
	public void UpdateClear()
	{
		OnUpdate = () => { };
	}

	public virtual IEnumerator NextLoadLevel()
	{        
		yield return null;
	}

	public virtual IEnumerator PrevLoadLevel(bool isClickBtn = false)
	{        
		yield return null;
	}

	public virtual IEnumerator HomeLoadLevel()
	{		
		yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.Lobby));
		MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.Lobby);
	}

	/// <summary>
	/// Both the match and PvP clients are disconnected for every close reason, including a normal
	/// one. Ok, CancelMatch and ClanMatchingCancel end silently. Any other reason shows a popup
	/// with the error value plus 70000, 80000 or 50000 by server type; for example, 5 from the
	/// matching server shows as 70005. Pressing OK returns to the title.
	/// </summary>
	public void LeftServer(ITCPClient client)
	{
        eErrorCode resultCode = client.CloseReason;
        ServerType serverType = client.ServerType;

		MainSystem.matchClient.Disconnect();
		MainSystem.pvpClient.Disconnect();

        switch (resultCode)
        {
            case eErrorCode.ErrorCode_Ok:
			case eErrorCode.ErrorCode_GameRoom_CancelMatch:
				break;
			default:
				if(resultCode != eErrorCode.ErrorCode_GameRoom_ClanMatchingCancel)
				{
					DisableCameraEventScope.Clear();

					string description = null;
					int code = (int)resultCode;
								
					switch(serverType)
					{
						case ServerType.MatchingServer:
							code += 70000;
							break;
						case ServerType.GameroomServer:
							code += 80000;
							break;
						case ServerType.ClanServer:
							code += 50000;
							break;
						default:
							break;
					}
					switch(resultCode)
					{
						case eErrorCode.ErrorCode_GameRoom_ServerFull:
                            description = string.Format(StringTable.Get("ERROR_MSG_3"), code);
							break;
						case eErrorCode.ErrorCode_Login_InvalidVersion:
                            description = string.Format(StringTable.Get("ERROR_MSG_4"), code);
							break;
						case eErrorCode.ErrorCode_Login_Session:
							description = StringTable.Get("NETWORK_LOGIN_OVERLAP");
							break;
						case eErrorCode.ErrorCode_NotAvailableContents:
							description = StringTable.Get("CONTENT_CLOSE_MSG_2");
							break;
						default:
							description = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), code);
							break;
					}

					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, description, false, () =>
					{
						MainSystem.ReturnToTitle();
					}); 
				}
				break;
		}
	}
}
