using System.Collections.Generic;

namespace BattleLogUI {
/// <summary>
/// The views of BattleLogPopup. Their values index the popup's tab and list arrays; a popup
/// parameter names a view by its key (see GetEnum).
/// </summary>
public class ViewEnum {
	public static ViewEnum MY {
		get { return GetEnum("MY"); }
	}

	public static ViewEnum TOP_RATED {
		get { return GetEnum("TOP_RATED"); }
	}

	public static ViewEnum OPEN_FILE {
		get { return GetEnum("OPEN_FILE"); }
	}

	private ViewEnum(int _value) {
		value = _value;
	}

	public static readonly Dictionary<string, ViewEnum> viewDic = new Dictionary<string, ViewEnum>() {
		{ "MY", new ViewEnum(0) },
		{ "TOP_RATED", new ViewEnum(1) },
		{ "OPEN_FILE", new ViewEnum(2) },
	};

	private int value;

	/// <summary>
	/// Returns null for an unknown key.
	/// </summary>
	public static ViewEnum GetEnum(string name) {
		if (!viewDic.ContainsKey(name)) {
			return null;
		}
		return viewDic[name];
	}

	public static implicit operator int(ViewEnum _target) {
		return _target.value;
	}
}
}
