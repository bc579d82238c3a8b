/*
 * Static lookup of audio clips by name: GetAudioClip returns the cached clip, or null when the
 * name has no entry.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// # 사운드 리스트
/// </summary>
public static class AudioClipCache
{
    static Dictionary<string, AudioClip> audioCache_ = new Dictionary<string, AudioClip> { };

    public static AudioClip GetAudioClip(string audioName)
    {
        if (audioCache_.ContainsKey(audioName))
        {
            return audioCache_[audioName];
        }
        return null;
    }



}
