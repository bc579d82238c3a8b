/// <summary>
/// A looping sound that plays while the actor plays the named animation.
/// </summary>
[System.Serializable]
public class LoopAudioItem
{
    public string animation;
    public LoopAudio item;
}
