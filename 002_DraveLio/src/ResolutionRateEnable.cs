/*
 * Shows the objects for the screen's aspect. SetRateObject selects a listed rate whose ratio is
 * within ±10% of the layout aspect, and OnEnable activates that rate's objects and hides the rest.
 */
using UnityEngine;
using SWFA.Port;

public class ResolutionRateEnable : MonoBehaviour
{
	public enum Rate
	{
		Rate16by9,
		Rate4by3
	};

	[System.Serializable]
	public struct RateInfo
	{
		public Rate type;
		public GameObject activeObject;
	}

	public RateInfo[] rateInfo;

	/// <summary>
	/// Stays Rate16by9 until SetRateObject finds a match; when several entries match, the last one
	/// wins.
	/// </summary>
	Rate selectRate;
	float r1;
	float r2;

	void OnEnable()
	{
		for (int i = 0; i < rateInfo.Length; i++)
		{
			if (rateInfo[i].type == selectRate)
				rateInfo[i].activeObject.SetActive(true);
			else 
				rateInfo[i].activeObject.SetActive(false);
		}
	}

	public void SetRateObject()
	{
		for (int i = 0; i < rateInfo.Length; i++)
		{
			switch (rateInfo[i].type)
			{
				case Rate.Rate16by9:
					r1 = 16f;
					r2 = 9f;
					break;
				case Rate.Rate4by3:
					r1 = 4f;
					r2 = 3f;
					break;
			}

			if (IsRate())
				selectRate = rateInfo[i].type;
		}
	}

	private bool IsRate()
	{
		// For example, 16:9 against a layout aspect of 1.78 gives about 1.0 and matches, while 4:3
		// gives 0.75 and does not.
		float ratio = (r1 / r2) / PortScreen.LayoutAspect(Screen.width, Screen.height);
		if (ratio >= 0.9 && ratio < 1.1)
		{
			return true;
		}

		return false;
	}
}
