using UnityEngine.Events;

/// <summary>
/// HSV 값이 바뀌었을 때 실행되는 이벤트
/// </summary>
public class HSVChangedEvent : UnityEvent<float, float, float>
{
}
