/*
 * Friends scene root that registers itself with FriendsScreen, shows the friends-list page first
 * and switches pages by passing the chosen type to every page. LateUpdate applies pending friend
 * changes through FriendsScreen each frame. Opening and closing fade scenes while camera events
 * and the back button are locked.
 */
using System.Collections;
using UnityEngine;

namespace FriendsUI
{
	public class Friends : SceneUIRoot
	{
		[SerializeField]
		BasePage[] pageList = null;
		protected override IEnumerator Start()
		{
			FriendsScreen.Setup(this);

			ChangePage(PageEnum.FriendsList);

			yield return StartCoroutine(base.Start());
		}
		void LateUpdate()
		{
			FriendsScreen.ApplyPendingFriends();
		}
		public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
		{
			MainSystem.RunSystemCoroutine(CloseAsync());
			yield return null;
		}
		void ChangePage(PageEnum _pageType)
		{
			// Every page gets the same type, so only the page whose type matches stays active and
			// refreshes.
			for (int i = 0; i < pageList.Length; ++i)
			{
				pageList[i].SetActive(_pageType);
			}
		}

		public void OnFriendsListClick()
		{
			ChangePage(PageEnum.FriendsList);
		}

		public void OnAddFriendsClick()
		{
			ChangePage(PageEnum.AddFriends);
		}

		public void OnRequestListClick()
		{
			ChangePage(PageEnum.RequestList);
		}

		public void OnInviteFriendsClick()
		{
			ChangePage(PageEnum.InviteFriends);
		}
		public static IEnumerator OpenAsync()
		{
			using (var event_disabler = DisableCameraEventScope.Lock())
			{
				using (var backbutton_diabler = BackButtonScope.Lock())
				{
					yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.Friends));
				}
			}
		}
		IEnumerator CloseAsync()
		{
			using (var event_disabler = DisableCameraEventScope.Lock())
			{
				using (var backbutton_diabler = BackButtonScope.Lock())
				{
					// The scene faded to is whatever MainSystem reports as the previous scene.
					yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(MainSystem.GetPrevScene()));
				}
			}
		}
	}
}
