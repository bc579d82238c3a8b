/*
 * Plays an actor's sound events and its animation-tied looping sounds through AudioManager.
 * OnSignal plays one-shot clips described by SoundData, either as 2D UI sound or on this object's
 * AudioSource. PlayLoopAudio and StopLoopAudio match loopAudioList entries by animation name and
 * create, reactivate or deactivate LoopAudio instances kept in playingLoopSoundList for reuse.
 * OnChangeSfxVolume pushes the current sfx volume to the AudioSource and to each loop instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundController : SoundStateManager
{
	AudioSource							audio;
	public LoopAudioItem[]				loopAudioList;

	bool								isRealPlayerActor = false;


	//== Callback ==--------------------------------------------------

	void OnEnable()
	{
		// The AudioSource is fetched once and takes the sfx volume of that moment; later volume
		// changes arrive only through OnChangeSfxVolume.
		if (null == audio)
		{
			audio		= GetComponent<AudioSource>();
			audio.volume= AudioManager.sfxVolume;
		}
	}


	public void OnSignal( SoundData data )
	{
        // The cast to object skips any overloaded == on the type, so this is a plain reference
        // check.
        if ( null == (object)data )
		{
			return;
		}

        // Both flags must hold; a UI sound on any other actor falls to the branch below and plays
        // on this AudioSource with the volume curve.
        if ( true == data.useUISoundOnSelf && true == isRealPlayerActor ) // UI와 관계된 사운드라면, 보이는 actor만 사운드를 들리게 함.
		{
			AudioManager.PlaySFX2D( data.clip, AudioLoopType.NonLoop );
		}
		else
		{
			AudioManager.PlaySFX( audio, data.clip, AudioLoopType.NonLoop, data.listnerVolumeCurve, data.curveTime );
		}
	}

	public void PlayLoopAudio( string animation )
	{
		if ( null == loopAudioList || true == string.IsNullOrEmpty(animation) )
		{
			return;
		}

		for ( int i = 0; i < loopAudioList.Length; i++ )
		{
			// Every entry whose animation matches is handled, so one animation can start several
			// loops.
			if ( true == loopAudioList[i].animation.Equals( animation, System.StringComparison.Ordinal ) )
			{
				// An instance counts as already present when its name starts with the prefab
				// item's name, so each prefab is spawned at most once and then reused.
				int iIndex = playingLoopSoundList.FindIndex( item => item.name.StartsWith( loopAudioList[i].item.name, System.StringComparison.Ordinal ) );
				if ( iIndex < 0 )
				{
					LoopAudio speaker = ResourceManager.Instantiate<LoopAudio>( loopAudioList[i].item );
					speaker.gameObject.SetParent( actor.transform );
					playingLoopSoundList.Add( speaker );
				}
				else
				{
					if ( false == playingLoopSoundList[iIndex].gameObject.activeSelf )
					{
						playingLoopSoundList[iIndex].gameObject.SetActive( true );
					}
				}
			}
		}
	}
	public void StopLoopAudio( string animation )
	{
		if ( null == loopAudioList || true == string.IsNullOrEmpty(animation) )
		{
			return;
		}

		for ( int i = 0; i < loopAudioList.Length; i++ )
		{
			if ( true == loopAudioList[i].animation.Equals( animation, System.StringComparison.Ordinal ) )
			{
				int iIndex = playingLoopSoundList.FindIndex( item => item.name.StartsWith( loopAudioList[i].item.name, System.StringComparison.Ordinal ) );
				if ( iIndex >= 0 )
				{
					// Stopping only deactivates the instance; it stays in playingLoopSoundList so
					// a later PlayLoopAudio reactivates it instead of instantiating again.
					playingLoopSoundList[iIndex].gameObject.SetActive( false );
				}
			}
		}
	}

	List<LoopAudio> playingLoopSoundList = new List<LoopAudio>();

	public void OnChangeSfxVolume()
	{
		if ( null != audio )
		{
			audio.volume = AudioManager.sfxVolume;
		}

		if ( null != (object)playingLoopSoundList )
		{
			for ( int i = 0; i < playingLoopSoundList.Count; i++ )
			{
				playingLoopSoundList[i].OnChangeSfxVolume();
			}
		}
	}

	/// <summary>
	/// Decides whether OnSignal plays this actor's UI sounds as 2D sound.
	/// </summary>
	public void SetIsRealPlayerActor( bool enable )
	{
		isRealPlayerActor = enable;
	}
}

[Serializable]
public class SoundData : EventData , System.ICloneable
{
    public AudioClip			clip;
    public AnimationCurve		listnerVolumeCurve;
    public float				curveTime;
    public bool					useUISoundOnSelf;

    #region -- ICloneable

    public object Clone()
    {
        return new SoundData()
        {
            name				= this.name,
            clip				= this.clip,
            listnerVolumeCurve	= this.listnerVolumeCurve,
            curveTime			= this.curveTime,
            useUISoundOnSelf	= this.useUISoundOnSelf
        };
    }
    #endregion
}
