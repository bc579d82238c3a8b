namespace ShopUI {
	/// <summary> 상점 가능 페이지 타입 </summary>
	public enum ShopPage {
		/// <summary>
		/// None is -1, so it lies outside the range of real pages. The pages after Recommend number
		/// themselves: Package 1, Card 2, Pack 3, Mileage 4. Inserting or reordering a member
		/// shifts every later value, and any stored or transmitted page number will then point at a
		/// different page.
		/// </summary>
		None = -1,
		Recommend = 0,
		// 권장
		Package,
		// 패키지
		Card,
		// 카드
		Pack,
		// 팩
		Mileage // 마일리지
	}
	
	/// <summary>
	/// 특별 보정표
	/// </summary>
	public struct SpecificCorrectionChart {
		/// <summary> 보정표 시작시간 </summary>
		public long BeginTime;
		
		/// <summary> 보정표 종료시간</summary>
		public long EndTime;
		
		/// <summary> 보정표 데이터</summary>
		public WWWResponse.Shop.SpecificCorrection.UpdateChartList chartInfo;
	}
}
