using TordeVia;

using System;
using System.Collections.Generic;

namespace Mission
{
	/// <summary>
	/// Base for daily mission sets: keeps the contained mission codes and, keyed by code, each
	/// mission's progress and state. Subclasses fill these in Synchronize.
	/// </summary>
	public abstract class RepetitionMissionWrapper
	{
		#region ProtectedClassField
		protected List<int> containMissionCodes = new List<int>( );

		protected ListMap<int, int> containMissionProceed = new ListMap<int, int>( );

		protected ListMap<int, MissionState> containMissionStatus = new ListMap<int, MissionState>( );

		protected DateTime _19700101 = new DateTime( 1970, 1, 1 );


		protected bool isFirstSync;

		/// <summary>
		/// Compared against TimerManager.currServerTime in IsValidity, so it must use the same unit
		/// and epoch as the server time.
		/// </summary>
		protected long finishTimeStemp;

		protected DateTime finish;
		#endregion

		#region PublicMethod
		/// <summary>
		/// 미션 동기화
		/// </summary>
		/// <param name="missionList"> 미션 배열 </param>
		public abstract void Synchronize( WWWResponse.Login.DailyMission[] missionList );
		#endregion

		#region PublicProperty
		/// <summary>
		/// 미션이 활성화 인가?
		/// </summary>
		public bool IsValidity
		{
			get
			{
				return TimerManager.currServerTime < finishTimeStemp;
			}
		}

		/// <summary>
		/// 미션의 종료 시간 (초)
		/// </summary>
		public long DisplayTime_End
		{
			get
			{
				// Whole seconds between finish and 1970-01-01, with finish read as-is and no time
				// zone conversion. For example, finish = 1970-01-02 00:00 gives 86400.
				return Convert.ToInt64( (finish - _19700101).TotalSeconds );
			}
		}

		/// <summary>
		/// 미션의 총 수량
		/// </summary>
		public int MissionCount
		{
			get
			{
				if (containMissionCodes == null)
				{
					return 0;
				}

				return containMissionCodes.Count;
			}
		}
		#endregion

		#region ProtectedMethod
		/// <summary>
		/// 미션 정보를 가져온다
		/// </summary>
		/// <param name="_code"> 미션 코드 </param>
		/// <returns> 미션 정보 </returns>
		protected DailyMissionInfoData GetMissionInfo( int code )
		{
			return GameBridge.GetDailyMissionInofData( code );
		}

		/// <summary>
		/// 미션의 진행 상황을 가져온다
		/// </summary>
		/// <param name="_code"> 미션 코드 </param>
		/// <returns> 미션 진행도 </returns>
		protected int GetMissionProceed( int code )
		{
			// A code with no recorded progress counts as 0 rather than throwing.
			if (!containMissionProceed.ContainsKey( code ))
			{
				return 0;
			}

			return containMissionProceed[code];
		}
		#endregion

		#region PublicMethod
		/// <summary>
		/// 인덱스 번째의 미션 정보를 가져온다
		/// </summary>
		/// <param name="_idx"> 인덱스 </param>
		/// <returns> 미션 정보 </returns>
		public DailyMissionInfoData GetAtInfo( int idx )
		{
			// Only an index past the end is guarded. A negative index still throws.
			if (containMissionCodes.Count <= idx)
			{
				return null;
			}

			int _code = containMissionCodes[idx];

			return GetMissionInfo( _code );
		}

		/// <summary>
		/// 인덱스 번째의 미션의 진행 상황을 가져온다
		/// </summary>
		/// <param name="_idx"> 인덱스 </param>
		/// <returns> 진행 상황 </returns>
		public int GetAtProceed( int idx )
		{
			if (containMissionCodes.Count <= idx)
			{
				return 0;
			}

			int _code = containMissionCodes[idx];

			return GetMissionProceed( _code );
		}

		/// <summary>
		/// 인덱스 번째의 미션의 완결 조건 가져온다
		/// </summary>
		/// <param name="_idx"> 인덱스 </param>
		/// <returns> 완결 조건 </returns>
		public int GetAtMaximum( int idx )
		{
			if (containMissionCodes.Count <= idx)
			{
				return 0;
			}

			int _code = containMissionCodes[idx];

			return GetMissionMaximum( _code );
		}

		/// <summary>
		/// 인덱스 번째의 미션의 상태를 가져온다
		/// </summary>
		/// <param name="_idx"> 인덱스 </param>
		/// <returns> 미션 상태 </returns>
		public virtual MissionState GetAtState( int idx )
		{
			if (containMissionCodes.Count <= idx)
			{
				// An out-of-range index reports Proceed, while an unknown code in GetMissionState
				// reports None.
				return MissionState.Proceed;
			}

			int _code = containMissionCodes[idx];

			return GetMissionState( _code );
		}

		/// <summary>
		/// 미션의 완결 조건 가져오기
		/// </summary>
		/// <param name="_code"> 미션 코드 </param>
		/// <returns> 미션 완결 조건 </returns>
		protected int GetMissionMaximum( int code )
		{
			DailyMissionInfoData info = GameBridge.GetDailyMissionInofData( code );

			if (info == null)
			{
				return 0;
			}

			return info.MISSION_Value;
		}

		/// <summary>
		/// 원하는 상태인 미션의 총 수
		/// </summary>
		/// <param name="_state"> 원하는 상태 </param>
		/// <returns> 수 </returns>
		public int GetMissionStateCount( MissionState state )
		{
			int count = 0;

			// Counts over the status map, so missions with no status entry are never counted.
			for (int i = 0; i < containMissionStatus.Count; i++)
			{
				if (containMissionStatus.GetAt( i ) == state)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// 원하는 미션의 상태를 가져온다
		/// </summary>
		/// <param name="_missionId"> 원하는 미션 코드 </param>
		/// <returns> 미션의 상태 </returns>
		public MissionState GetMissionState( int code )
		{
			if (!containMissionStatus.ContainsKey( code ))
			{
				return MissionState.None;
			}

			return containMissionStatus[code];
		}
		#endregion

		#region ProtectedMethod
		/// <summary>
		/// 미션 정렬
		/// </summary>
		/// <param name="_code_1"> 미션 코드 1 </param>
		/// <param name="_code_2"> 미션 코드 2 </param>
		/// <returns> 정렬 </returns>
		protected int SortProc( int code_1, int code_2 )
		{
			// The indexers are used without ContainsKey, so both codes must already have a status
			// and a progress entry.
			MissionState state_1 = containMissionStatus[code_1];
			MissionState state_2 = containMissionStatus[code_2];

			int proceed_1 = containMissionProceed[code_1];
			int proceed_2 = containMissionProceed[code_2];

			// Different states: Receive always sorts last. Otherwise the higher enum value comes
			// first.
			if (state_1 != state_2)
			{
				if (state_1 == MissionState.Receive)
				{
					return 1;
				}

				if (state_2 == MissionState.Receive)
				{
					return -1;
				}

				if (state_1 > state_2)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}

			// Same state: lower progress first, but zero progress goes after any nonzero progress.
			// Ties fall back to the lower code.
			if (proceed_1 == proceed_2)
			{
				// Plain subtraction; codes far enough apart to overflow int would invert the
				// order.
				return code_1 - code_2;
			}
			else
			{
				if (proceed_1 == 0)
				{
					return 1;
				}
				else if (proceed_2 == 0)
				{
					return -1;
				}

				return proceed_1 - proceed_2;
			}
		}

		/// <summary>
		/// 코드가 작은 순으로 정렬
		/// </summary>
		/// <param name="_code_1"> 코드 1 </param>
		/// <param name="_code_2"> 코드 2 </param>
		/// <returns> 정렬 </returns>
		protected int SortProc2( int code_1, int code_2 )
		{
			return code_1 - code_2;
		}

		/// <summary>
		/// 유효하지 않은 미션 확인 및 삭제
		/// </summary>
		/// <param name="_missionList"> 미션 배열 </param>
		protected void CheckInvalidMission( WWWResponse.Login.DailyMission[] missionList )
		{
			// Codes are collected first and removed afterwards, because removing inside the loop
			// would shift indexes and skip entries.
			List<int> removeList = new List<int>( );

			// 현재 미션이 등록된 미션인지 확인
			for (int i = 0; i < MissionCount; i++)
			{
				bool isVerified = false;

				// missionList must be non-null. An empty array drops every contained mission.
				for (int j = 0; j < missionList.Length; j++)
				{
					if (containMissionCodes[i] == missionList[j].mission_id)
					{
						isVerified = true;

						break;
					}
				}

				// 미션이 존재하지 않는다면
				// 삭제갯수를 증가시킨다.
				if (!isVerified)
				{
					removeList.Add( containMissionCodes[i] );
				}
			}

			// 미션을 삭제한다.
			for (int i = 0; i < removeList.Count; i++)
			{
				containMissionCodes.Remove( removeList[i] );
				containMissionProceed.Remove( removeList[i] );
				containMissionStatus.Remove( removeList[i] );
			}

			// 삭제 목록 초기화
			removeList.Clear( );
		}
		#endregion
	}
}
