/*
 * Keeps a sorted list of rolling banners built from server responses and tracks whether the
 * response checksum changed. SetBanner marks each existing wrapper None, refills wrappers by
 * response index for entries whose end_time is still ahead of server time, drops those left None
 * or Invalid, then sorts. The Checksum setter raises IsChanged when a new value differs. SetBanner
 * clears the flag first, so IsChanged describes only the latest response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Banner
{
    private List<BannerWrapper> bannerList = new List<BannerWrapper>();
    private bool isChanged = false;
    private string bannerChecksum = string.Empty;

    public int BannerListCount { get { return this.bannerList.Count; } }
    public bool IsChanged { get { return this.isChanged; } }

    public string Checksum
    {
        get { return this.bannerChecksum; }

        set
        {
            if (this.bannerChecksum != value)
            {
                this.isChanged = true;
            }

            this.bannerChecksum = value;
        }
    }

    /// <summary>
    /// Overwrites the stored checksum, so the next differing checksum handed to SetBanner sets
    /// IsChanged.
    /// </summary>
    public void Invalidate()
    {
        this.bannerChecksum = " ";
    }

    public void SetBanner(WWWResponse.RefreshRollingBanner _response)
    {
        this.isChanged = false;
        this.Checksum = _response.checksum;

        // Invalidate
        for (int i = 0, length = this.bannerList.Count; i < length; ++i)
        {
            this.bannerList[i].Invalidate();
        }

        for (int i = 0, length = _response.content.Count; i < length; ++i)
        {
            // Wrappers are matched by response index, not by sn. Example: a three-entry response
            // arrives on an empty list, and entry 0 has expired. The while loop still creates
            // wrappers 0 to 2 when entry 1 is reached, but wrapper 0 never gets data, keeps state
            // None and is removed below.
            if (TimerManager.currServerTime < _response.content[i].end_time)
            {
                while (i >= this.bannerList.Count)
                {
                    this.bannerList.Add(new BannerWrapper());
                }

                this.bannerList[i].SetData(_response.content[i]);
            }
        }

        var removeList = new List<BannerWrapper>();
        for (int i = 0; i < this.bannerList.Count; i++)
        {
            if (this.bannerList[i].IsInvalid)
            {
                removeList.Add(this.bannerList[i]);
            }
        }

        for (int i = 0; i < removeList.Count; i++)
        {
            this.bannerList.Remove(removeList[i]);
        }

        this.bannerList.Sort(BannerItemSortProc);
    }

    public void BannerListSort()
    {
        this.bannerList.Sort(BannerItemSortProc);
    }

    /// <summary>
    /// Reading State re-evaluates each wrapper against server time. Banners in Progression sort
    /// after all others. Other differing states are ordered by enum value, and equal states fall
    /// back to sort ascending, then sn ascending.
    /// </summary>
    private int BannerItemSortProc(BannerWrapper a, BannerWrapper b)
    {
        if (a.State != b.State)
        {
            if (BannerState.Progression == a.State)
            {
                return 1; // Move back
            }

            if (BannerState.Progression == b.State)
            {
                return -1; // Move front
            }

            return a.State - b.State;
        }

        return this.CompareBannerOrder(a, b);
    }

    private int CompareBannerOrder(BannerWrapper a, BannerWrapper b)
    {
        if (a.sort != b.sort)
        {
            // Ascending order
            return a.sort - b.sort;
        }

        return this.CompareBannerID(a, b);
    }

    private int CompareBannerID(BannerWrapper a, BannerWrapper b)
    {
        return a.sn - b.sn;
    }

    public BannerWrapper GetBannerData(int index)
    {
        if (index >= this.bannerList.Count)
        {
            return null;
        }

        return this.bannerList[index];
    }
}
