/*
 * Holds one notice built from a server response by Init. Text fields are URL-decoded, autoPopupYN
 * becomes true when positive, and a null reward array is replaced with an empty one, so
 * IsRewardExist never meets null. After Init only IsRewarded can change.
 */
using DG.Tweening;
using UnityEngine;
using Nettention.Proud;

public class NoticeData
{
    public int NoticeId { get; private set; } // 공지 ID
    public bool IsAuto { get; private set; } // 자동 팝업
    public int Sort { get; private set; } // 순서 정렬
    public string Title { get; private set; } // 제목
    public string Content { get; private set; } // 내용
    public string ImageUrl { get; private set; } // 이미지
    public string LinkUrl { get; private set; } // URL 링크
    public long StartTime { get; private set; } // 시작일
    public long EndTime { get; private set; } // 종료일
    public WWWResponse.Notice.Reward[] RewardList { get; private set; } // 보상 정보
    public bool IsRewarded { get; set; } // 보상 수령 여부

    /// <summary>
    /// True only when at least one reward is listed; relies on Init having replaced a null list.
    /// </summary>
    public bool IsRewardExist { get { return RewardList.Length != 0; } }
    public bool IsUrlExist { get { return !string.IsNullOrEmpty(LinkUrl); } }

    public void Init(WWWResponse.Notice _response)
    {
        var rewardItemInfo = _response.rewardItemInfo.rewards;
        NoticeId = _response.noticeNo;
        IsAuto = _response.autoPopupYN > 0;
        Sort = _response.seqNo;
        Title = WWWHelper.UrlDecode(_response.title);
        Content = WWWHelper.UrlDecode(_response.content);
        ImageUrl = WWWHelper.UrlDecode(_response.imageURL);
        LinkUrl = WWWHelper.UrlDecode(_response.linkURL);
        StartTime = _response.startTime;
        EndTime = _response.endTime;
        RewardList = rewardItemInfo ?? new WWWResponse.Notice.Reward[0];
        IsRewarded = _response.isReward;
    }
}
