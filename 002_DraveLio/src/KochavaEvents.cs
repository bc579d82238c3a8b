using System;

/// <summary>
/// Payloads of the Kochava events that ThirdpartySDK sends as JSON; JsonUtility writes their public fields.
/// </summary>
[Serializable]
public class KochavaEventAppOpenEvent
{
	public string value;
}

[Serializable]
public class KochavaEventTutorialComplete
{
	public string user_id;
	public string value;
}
