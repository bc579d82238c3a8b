/*
 * Shows the pending clan join applicants in a scrolling list and handles accepting or rejecting
 * them. UpdateUI turns the server's member array into ClanMemberInfo entries and starts the scroll
 * view, which then calls setPrefab for each row by index. Accept and deny each send a request, and
 * on success UpdateApplicantList removes that user, redraws the count and list, and pushes the new
 * count to the user data and the alarm check. The members list is the state every redraw reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WWWResponse;

namespace ClanUI
{
	public class ClanApplicantPopup : BasePopup
	{
		public UILabel persons;
		public UICustomScrollView scrollView;
		public UIPanel scrollViewPanel;

		[SerializeField]
		private UILabel empty;
		
		private List<ClanMemberInfo> members = new List<ClanMemberInfo>();
		public delegate void UpdateMemberList();
		private UpdateMemberList refreshAction;
		public int maximumCount;

		public void UpdateUI(WWWResponse.ClanJoinAccept.Member[] info, int maximum)
		{
			maximumCount = maximum;

			for (int i = 0; i < info.Length; i++)
			{
				ClanMemberInfo memberInfo = new ClanMemberInfo(info[i]);
				members.Add(memberInfo);
			}

			persons.text = string.Format("{0} / {1}", info.Length, maximumCount);
			// Puts the scroll panel one depth above the parent so its rows draw over the popup.
			int depth = parent.Depth;
			scrollViewPanel.depth = depth + 1;

			scrollView.Init(members.Count, setPrefab, null);
			empty.gameObject.SetActive(members.Count <= 0);
		}

		/// <summary>
		/// Called by the scroll view for each row it shows. The index points into members, so
		/// members must be filled before Init runs.
		/// </summary>
		public void setPrefab(UIListNode item, int index)
		{
			item.Target.SetActive(true);
			item.Target.GetComponent<ClanApplicantItem>().UpdateUI(members[index]);
		}

		/// <summary>
		/// Removes only the first entry with this user code and leaves the label and scroll view to
		/// the caller.
		/// </summary>
		public void RemoveApplicant(long usn)
		{
			for (int i = 0; i < members.Count; i++)
			{
				if (members[i].userCode == usn)
				{
					members.RemoveAt(i);
					break;
				}
			}
		}
		
		public void OnClanJoinAccept(ClanApplicantItem item)
		{
			if (item == null)
				return;

			ClanMemberInfo applicant = item.info;

			WWWHelper.ClanJoinAccept(applicant.userCode, (ClanJoinAccept res) =>
			{
				if (WWWError.IsSuccess(res) == false)
				{
					// For these two result codes the applicant is dropped from the local list and
					// the list is redrawn before the error popup. The popup's result becomes the
					// callback's return value.
					if (res.resultCode == -164 || res.resultCode == -142)
					{
						RemoveApplicant(item.info.userCode);
						persons.text = string.Format("{0} / {1}", members.Count, maximumCount);
						scrollView.Init(members.Count, setPrefab, null);
					}
					return MainSystem.clanClient.ShowErrorPopup(res);
				}

				// On success the new member joins the local clan data, then the applicant list is
				// refreshed and the approval is logged.
				MainSystem.user.AddClanMember(res.add_member);
				UpdateApplicantList(applicant.userCode);

				NMLogSender.ClanApprove(MainSystem.user.ClanId, applicant.userCode);

				return true;
			});
		}

		public void OnClanJoinDeny(ClanApplicantItem item)
		{
			if (item == null)
				return;

			ClanMemberInfo applicant = item.info;

			WWWHelper.ClanJoinReject(applicant.userCode, (ClanJoinReject res) =>
			{
				if (WWWError.IsSuccess(res) == false)
				{
					if (res.resultCode == -164 || res.resultCode == -142)
					{
						RemoveApplicant(item.info.userCode);
						persons.text = string.Format("{0} / {1}", members.Count, maximumCount);
						scrollView.Init(members.Count, setPrefab, null);
					}
					return MainSystem.clanClient.ShowErrorPopup(res);
				}
				UpdateApplicantList(applicant.userCode);

				return true;
			});
		}

		public void UpdateApplicantList(long usn)
		{
			for (int i = 0; i < members.Count; i++)
			{
				if (members[i].userCode == usn)
				{
					members.RemoveAt(i);
				}
			}

			persons.text = string.Format("{0} / {1}", members.Count, maximumCount);
			scrollView.Init(members.Count, setPrefab, null);
			MainSystem.user.ClanApplicantCount = members.Count;
			MainSystem.alarm.CheckClanApplicantNews();			
		}
	}
}
