using UnityEngine;

namespace MenuGuideUI
{
	/// <summary>
	/// 가이드 페이지가 가지는 행동 기초 틀
	/// </summary>
	public abstract class BaseAction : MonoBehaviour
	{
		/// <summary>
		/// 행동 수행 시작
		/// </summary>
		/// <returns>코루틴, 끝나는 함수가 따로 필요할 경우만 리턴 할 것</returns>
		public abstract Coroutine DoAction();
	}
}
