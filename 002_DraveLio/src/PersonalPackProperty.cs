/*
 * Table row keyed by PACK_ID that holds three card-direction thresholds, exposed as three
 * properties over one array.
 */
using UnityEngine;
using TORRALOR;

public class PersonalPackProperty : IProperty<int> {
	private int[] CARD_DIRECTION_LIST = new int[3];

	public int PERSONALIZE_CARD_DIRECTION_1 {
		get { return CARD_DIRECTION_LIST[0]; }
		set { CARD_DIRECTION_LIST[0] = value; }
	}

	public int PERSONALIZE_CARD_DIRECTION_2 {
		get { return CARD_DIRECTION_LIST[1]; }
		set { CARD_DIRECTION_LIST[1] = value; }
	}
		
	public int PERSONALIZE_CARD_DIRECTION_3 {
		get { return CARD_DIRECTION_LIST[2]; }
		set { CARD_DIRECTION_LIST[2] = value; }	
	}

	public int PERSONALIZE_CARD_MIN;	
	public int PACK_ID;


	public int GetKey() {
		return PACK_ID;
	}

	/// <summary>
	/// Returns the 1-based index of the first threshold that reaches amount, else 3. With
	/// thresholds {5,10,20}, amount 7 gives 2 and amount 25 gives 3.
	/// </summary>
	public int GetCycle(int amount) {
		for (int i = 0; i < CARD_DIRECTION_LIST.Length; i++) {
			if (CARD_DIRECTION_LIST[i] >= amount) {
				return i + 1;
			}
		}

		return CARD_DIRECTION_LIST.Length;
	}

	public int GetDirection(int index) {
		return CARD_DIRECTION_LIST[index];
	}
}
