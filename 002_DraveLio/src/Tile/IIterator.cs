namespace Tile {
	public interface IIterator {
		Coord Value { get; }
		void Init(Coord _start, int _index, Map map);
		bool Next();
	}
	
	/// <summary>
	///   <para>Position Enum</para>
	/// </summary>
	public enum PositionEnum {
		//! World 위치 타입
		WORLD,
		//! UI 위치 타입
		SCREEN
	}
	
	/// <summary>
	///   <para>Tile Search Enum</para>
	/// </summary>
	[global::System.Flags]
	public enum SearchEnum {
		//! None
		NONE = 0,
		//! 지형
		BITMAP = 1,
		//! 유닛
		UNIT = 2,
		//! 건물
		STRUCTURE = 4,
		//! Tower 영력
		TOWERAREA = 8,
		//! TERRAIN
		TERRAIN = 16
	}
}
