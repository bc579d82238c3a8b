/*
 * Serialized asset holding camera-move signals and event data behind IEventItem; when the signal
 * array is null the indexer reads null, ignores writes and reports a count of 0, and OnChanged
 * does nothing.
 */
using UnityEngine;

public class CameraMoveEventAsset : ScriptableObject, IEventItem
{
    [SerializeField]
    private CameraSignal[] signalDatas;
    [SerializeField]
    private CameraMoveData[] eventDatas;

    public IEventData[] events { get { return eventDatas; } }
    public ISignalData this[int index]
    {
        get { return signalDatas == null ? null : (ISignalData)signalDatas[index]; }
        set { if (signalDatas != null) signalDatas[index] = (CameraSignal)value; }
    }
    public int signalCount { get { return signalDatas == null ? 0 : signalDatas.Length; } }

    public void OnChanged(string property_path, string path) { }
}
