/*
 * Holds a button's default and hover colours and a flag.
 */
using UnityEngine;

namespace ShopUI
{
	public class BtnDefaultState
	{
		public bool ReserveOkEnable;

		public Color DefaultColor;

		public Color HoverColor;
	}
}
