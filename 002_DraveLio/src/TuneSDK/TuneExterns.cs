using UnityEngine;

namespace TuneSDK
{
	#if UNITY_ANDROID && !UNITY_EDITOR
	internal class TuneExterns
    {
    }
	#endif
}
