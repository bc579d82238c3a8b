/*
 * Guide step that advances its popup after `time` seconds; the wait runs in the background, so
 * DoAction returns null.
 */
using UnityEngine;

namespace MenuGuideUI
{
	public class AutoCloseMenuGuideAction : BaseAction
	{
		[SerializeField]
		private MenuGuidePopup popup;

		[SerializeField]
		private float time;

		private Coroutine timerCoroutine;

		public override Coroutine DoAction()
		{
			timerCoroutine = StartCoroutine( WaitAsync() );
			return null;
		}

		System.Collections.IEnumerator WaitAsync()
		{
			yield return StartCoroutine( TordeVia.SWCoroutineManager.WaitForSeconds( time ) );
			popup.MoveToNext();
		}

		/// <summary>
		/// Cancels a still-pending timer when this object is destroyed.
		/// </summary>
		public void OnDestroy()
		{
			if(timerCoroutine != null)
			{
				StopCoroutine(timerCoroutine);
			}
		}
	}
}
