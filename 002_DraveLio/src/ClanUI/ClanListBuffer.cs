using System.Collections.Generic;
using UnityEngine;

namespace ClanUI
{
    /// <summary>
    /// Holds a sliding window of clan list pages, at most loadCount pages of loadDataSize entries
    /// each.
    /// </summary>
    public class ClanListBuffer
	{
		int startPage = 1;
		int endPage = 1;

		/// <summary>
		/// Overwritten by init as loadCount * loadDataSize, e.g. 3 * 50 = 150.
		/// </summary>
		public int maximum = 150;
		public int loadCount = 3;
		public int loadDataSize = 50;

		public int StartPage
		{
			get { return startPage; }
			private set { startPage = value; }
		}
		public int EndPage
		{
			get { return endPage; }
			private set { endPage = value; }
		}
		public int Count
		{
			get { return clans.Count; }
		}

		List<ClanInfo> clans = new List<ClanInfo>();

		public ClanInfo GetClanData(int index)
		{
			if (clans == null)
			{
				return null;
			}

			// Out-of-range index returns null instead of throwing, so callers must null-check.
			if (clans.Count <= index)
			{
				return null;
			}
			return clans[index];
		}

		/// <summary>
		/// Page numbers reset to 1 along with the data.
		/// </summary>
		public void Clear()
		{
			EndPage = StartPage = 1;
			clans.Clear();
		}

		public void init(int _loadCount, int _loadDataSize)
		{
			this.loadCount      = _loadCount;
			this.loadDataSize   = _loadDataSize;
			maximum             = loadCount * loadDataSize;
		}

		/// <summary>
		/// cleanDatas의 길드 데이터를 목록 앞에 추가
		/// </summary>
		/// <param name="clanDatas">목록 앞에 추가할 길드 데이터</param>
		/// <returns>길드 데이터 제한 갯수를 초과하여 길드 데이터를 삭제하였는지 여부</returns>
		public bool AddToHead(WWWResponse.ClanList.ClanInfo[] clanDatas, int page)
		{
			StartPage = page;

			// If the window would exceed loadCount pages, EndPage is pulled back and the caller is
			// told data was dropped.
			var num = EndPage - StartPage;
			var isDeleted = false;
			if (num >= loadCount)
			{
				EndPage = StartPage + loadCount - 1;
				isDeleted = true;
			}

			int startIndex = maximum - loadDataSize;
			// New entries are inserted at the front while under maximum; when full, the last page is dropped first.
			while (isDeleted && clans.Count > startIndex)
			{
				clans.RemoveAt(clans.Count - 1);
			}
			if (clans.Count < maximum)
			{
				startIndex = clans.Count;
                for (int global = 0; global < clanDatas.Length; ++global)
                {
                    ClanInfo info = new ClanInfo(clanDatas[global], false);
                    clans.Insert(global, info);
                }
			}

			if (startIndex < 0)
			{ 
				ClanInfo[] pauseDatas = new ClanInfo[startIndex];
				for(int i=0; i<startIndex; ++i)
				{
					pauseDatas[i] = new ClanInfo(clans[i]);
				}

				for (int i = 0; i < startIndex; ++i)
				{
					clans[loadDataSize + i].SetClanInfo(pauseDatas[i]);
				}
			}

			return isDeleted;
		}

		/// <summary>
		/// cleanDatas의 길드 데이터를 뒤에 추가
		/// </summary>
		/// <param name="clanDatas">뒤에 추가할 데이터</param>
		/// <returns>길드 데이터 제한 갯수를 초과하여 길드 데이터를 삭제하였는지 여부</returns>
		public bool AddToTail(WWWResponse.ClanList.ClanInfo[] clanDatas, int page)
		{
			
			EndPage = page;
			var num = EndPage - StartPage;
			var isDeleted = false;
			// Reaching loadCount pages drops the oldest page, e.g. StartPage 1 and page 4 with
			// loadCount 3 moves StartPage to 2.
			if (num >= this.loadCount)
			{
				StartPage = EndPage - loadCount + 1;
				isDeleted = true;
			}

			for (int i = 0; i < clanDatas.Length; ++i)
			{
				ClanInfo info = new ClanInfo(clanDatas[i],false);
				clans.Add(info);
			}

			if (isDeleted)
			{
				// Removes loadDataSize entries from the front, stopping early if the list runs
				// out.
				for (int i = 0; i < loadDataSize && clans.Count > 0; ++i)
				{
					clans.RemoveAt(0);
				}
			}

			return isDeleted;
		}

		public void SetAttemptClan(bool isAttempt)
		{
			for (int i = 0; i < clans.Count; ++i)
			{
				clans[i].isReqest = isAttempt;
			}
		}

		/// <summary>
		/// Clears every pending flag first so clans no longer in attemptList lose theirs.
		/// </summary>
		public void SetAttemptClan(long[] attemptList)
		{
            for (int i = 0; i < clans.Count; ++i)
            {
                clans[i].isReqest = false;
            }

			for (int i = 0; i < attemptList.Length; ++i)
			{
				SetAttemptClanProc(attemptList[i]);
			}
		}

		public void SetAttemptClanProc(long attempt)
		{    
			// Only the first entry with a matching code is marked.
			for (int i = 0; i < clans.Count; ++i)
			{
				if (clans[i].clanCode == attempt)
				{
					clans[i].isReqest = true;
					break;
				}
			}	
		}
    }
}
