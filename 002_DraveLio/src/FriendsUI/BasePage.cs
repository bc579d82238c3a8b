/*
 * Tab page that checks its own tab toggle, shows itself and refreshes only when the requested page
 * type equals its own.
 */
using UnityEngine;

namespace FriendsUI
{
	public class BasePage : MonoBehaviour
	{
		[SerializeField]
		PageEnum pageType = PageEnum.FriendsList;
		[SerializeField]
		UIToggle tabToggle = null;

		public void SetActive(PageEnum _pageType)
		{
			bool active = this.pageType == _pageType;

			tabToggle.value = active;

			gameObject.SetActive(active);

			if (active)
			{
				UpdateUI();
			}
		}

		/// <summary>
		/// 화면을 갱신합니다
		/// </summary>
		public virtual void UpdateUI()
		{ }
	}
}
