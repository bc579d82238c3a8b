/*
 * A ScriptableObject holding Preset entries; Find scans them in order and returns the first whose
 * Key matches, or null.
 */
using UnityEngine;

public class PresetContainer : ScriptableObject
{
	public Preset Find(PresetEnum _key)
	{
		int num = 0;
		while (num < this.presetList.Length)
		{
			if (this.presetList[num].Key == _key)
			{
				return this.presetList[num];
			}
			num++;
		}
		return null;
	}

	[SerializeField]
	public int CardId;

	public AnimationCurve ScreenRatioToFov;

	public Preset[] presetList;
}
