/*
 * Guide step that raises its popup to the top, then attaches it to the scene when isScene is set,
 * else to the popup layer.
 */
using UnityEngine;

namespace MenuGuideUI
{
	/// <summary>
	/// 가이드 페이지를 앞으로 가져오는 액션
	/// </summary>
	public class BringToTopAction : BaseAction
	{
		[SerializeField]
		private MenuGuidePopup popup;

		[SerializeField]
		private bool isScene;

		public override Coroutine DoAction()
		{
			popup.BringToTop();

			if(isScene)
			{
				popup.AttachToScene();
			}
			else
			{
				popup.AttachToPopup();
			}
			return null;
		}
	}
}
