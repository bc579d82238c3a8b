/*
 * Tracks touches by finger id in the order they began, so index 0 stays the same finger while
 * others come and go. StartSession routes UICamera's touch input through this list and exposes at
 * most one touch to the UI, and FinishSession clears the state and removes the hooks.
 */
using System.Collections.Generic;

using UnityEngine;

namespace AR
{
	public class TouchController : MonoBehaviour
	{
		private List<int> fingerIdList = new List<int>();

		private Dictionary<int, int> indexTable = new Dictionary<int, int>();

		public void StartSession()
		{
			// 入力処理を差し替える
			Input.multiTouchEnabled = true;

			UICamera.GetInputTouchCount = OnGetInputTouchCount;
			UICamera.GetInputTouch = OnGetInputTouch;
		}

		public void FinishSession()
		{
			fingerIdList.Clear();
			indexTable.Clear();

			// 入力処理を戻す
			Input.multiTouchEnabled = false;

			UICamera.GetInputTouchCount = null;
			UICamera.GetInputTouch = null;
		}

		private int OnGetInputTouchCount()
		{
			UpdateTouchList();

			return Mathf.Min(GetTouchCount(), 1);
		}

		private UICamera.Touch OnGetInputTouch(int _index)
		{
			Touch _touch = GetTouch(_index);

			return new UICamera.Touch()
			{
				phase = _touch.phase,
				fingerId = _touch.fingerId,
				position = _touch.position,
				tapCount = _touch.tapCount
			};
		}

		public int GetTouchCount()
		{
			return fingerIdList.Count;
		}

		public Touch GetTouch(int _index)
		{
			int _fingerId = fingerIdList[_index];
			return Input.GetTouch(indexTable[_fingerId]);
		}

		/// <summary>
		/// Rebuilds the finger id to Input index map and drops ids no longer present; GetTouch
		/// relies on it having run this frame, which UICamera triggers through
		/// OnGetInputTouchCount.
		/// </summary>
		public void UpdateTouchList()
		{
			indexTable.Clear();

			int _count = Input.touchCount;

			for( int _i = 0; _i < _count; _i++ )
			{
				Touch _touch = Input.GetTouch(_i);

				indexTable[_touch.fingerId] = _i;

				if( _touch.phase == TouchPhase.Began )
				{
					fingerIdList.Add(_touch.fingerId);
				}
			}

			// Iterates backwards so RemoveAt does not shift entries not yet checked.
			for( int _i = fingerIdList.Count - 1; _i >= 0; _i-- )
			{
				int _fingerId = fingerIdList[_i];

				if( !indexTable.ContainsKey(_fingerId) )
				{
					fingerIdList.RemoveAt(_i);
				}
			}
		}
	}
}
