/*
 * Serves localized strings and culture-aware number formatting for the chosen language, and builds
 * the sprite names that UI code uses for cards, factions, tiers and currency. LoadLanguage sets
 * the language code and culture, loads a small fallback table from bundled resources, then indexes
 * the full CSV in the data folder. That index keeps only each key's byte offset and length and
 * holds the file open. Get then seeks and decodes a value on each call, so the stream, index and
 * shared read buffer form state that Close and LoadLanguage replace together.
 */
using DraveLio;
using Fenreto.GlobalFont;
using Fenreto.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class StringTable {
	[Serializable]
	private struct Table {
		/// <summary>
		/// Byte offset in the CSV file where the value begins, just after the first comma of its
		/// line.
		/// </summary>
		public int pos;

		/// <summary>
		/// Length of the value in bytes, not characters, so it can be read straight into the shared
		/// buffer.
		/// </summary>
		public int length;

		public Table(int pos, int length) {
			this.pos = pos;
			this.length = length;
		}
	}

	private static readonly char separator = ',';

	private static readonly string[] eol = new string[2] {
		"\r\n",
		"\n"
	};

	/// <summary>
	/// Maps each key to its value's location in the open file; Has and Get only consult it while fs
	/// is open, so entries left by an earlier language are ignored after Close.
	/// </summary>
	private static Dictionary<string, Table> dict = new Dictionary<string, Table>();

	private static FileStream fs = null;

	/// <summary>
	/// One reusable read buffer, sized in LoadTableFromFile to the longest value in the file, so
	/// Get never allocates per read.
	/// </summary>
	private static byte[] buffers = null;

	private static Encoding utf8 = Encoding.UTF8;

	/// <summary>
	/// Fallback key/value pairs from the bundled init table, with literal \n already turned into
	/// newlines; consulted when the file table is closed or lacks the key.
	/// </summary>
	private static Dictionary<string, string> minimalDict = null;

	private static readonly ListMap<Language, string> codeTable;

	private static readonly Dictionary<Language, CultureInfo> cultureTable;

	public static string language { get; private set; }

	public static CultureInfo culture { get; private set; }

	static StringTable() {
		Dictionary<Language, CultureInfo> dictionary = new Dictionary<Language, CultureInfo>();
		dictionary.Add(Language.Korean, new CultureInfo("ko-KR"));
		dictionary.Add(Language.Japanese, new CultureInfo("ja-JP"));
		dictionary.Add(Language.English, new CultureInfo("en-US"));
		dictionary.Add(Language.Thai, new CultureInfo("th-TH"));
		dictionary.Add(Language.SimplifiedChinese, new CultureInfo("zh-CN"));
		dictionary.Add(Language.TraditionalChinese, new CultureInfo("zh-TW"));
		dictionary.Add(Language.Turkish, new CultureInfo("tr-TR"));
		dictionary.Add(Language.French, new CultureInfo("fr-FR"));
		dictionary.Add(Language.Italian, new CultureInfo("it-IT"));
		dictionary.Add(Language.German, new CultureInfo("de-DE"));
		dictionary.Add(Language.Spanish, new CultureInfo("es-ES"));
		dictionary.Add(Language.Portuguese, new CultureInfo("pt-PT"));
		dictionary.Add(Language.Indonesian, new CultureInfo("id-ID"));
		dictionary.Add(Language.Russian, new CultureInfo("ru-RU"));
		cultureTable = dictionary;
		codeTable = new ListMap<Language, string>();
		codeTable.Add(Language.Korean, "KR");
		codeTable.Add(Language.Japanese, "JA");
		codeTable.Add(Language.English, "EN");
		codeTable.Add(Language.Thai, "TH");
		codeTable.Add(Language.SimplifiedChinese, "CN");
		codeTable.Add(Language.TraditionalChinese, "ZH");
		codeTable.Add(Language.Turkish, "TR");
		codeTable.Add(Language.French, "FR");
		codeTable.Add(Language.Italian, "IT");
		codeTable.Add(Language.German, "DE");
		codeTable.Add(Language.Spanish, "ES");
		codeTable.Add(Language.Portuguese, "PT");
		codeTable.Add(Language.Indonesian, "IN");
		codeTable.Add(Language.Russian, "RU");
	}

	/// <summary>
	/// Unknown languages fall back to the English code, so callers always get one of the listed
	/// two-letter codes.
	/// </summary>
	public static string GetLanguageCode(Language _language) {
		string value = null;
		if (!codeTable.TryGetValue(_language, out value)) {
			value = codeTable[Language.English];
		}
		return value;
	}

	/// <summary>
	/// Linear scan with an ordinal, case-sensitive match on the code, so "en" does not match "EN";
	/// an unmatched code gives Language.None.
	/// </summary>
	public static Language GetCodeToLanguage(string languageCode) {
		for (int i = 0; i < codeTable.Count; i++) {
			if (!(codeTable.GetAt(i) != languageCode)) {
				return codeTable.GetKeyAt(i);
			}
		}

		return Language.None;
	}

	public static CultureInfo GetLanguageCulture(Language _language) {
		CultureInfo value = null;
		if (!cultureTable.TryGetValue(_language, out value)) {
			value = cultureTable[Language.English];
		}
		return value;
	}

	/// <summary>
	/// Copies the CSV bundled for the language into the data folder under a lower-case file name,
	/// overwriting any existing copy. The open table stream is closed first because it may be
	/// reading that same file. Only I/O errors are caught and logged; other exceptions from the
	/// write reach the caller.
	/// </summary>
	public static void ExtractCsv(Language _language) {
		string languageCode = GetLanguageCode(_language);
		TextAsset textAsset = ResourceManager.Load<TextAsset>(string.Format("string/language/{0}.csv", languageCode), true);
		if (!((UnityEngine.Object)textAsset == (UnityEngine.Object)null)) {
			Close();
			string text = string.Format("{0}/string/language/{1}.csv", MainSystem.GetDataPath(), languageCode.ToLower());
			DirectoryUtility.CreateDirectory(text);
			try {
				File.WriteAllBytes(text, textAsset.bytes);
			} catch (IOException) {
				Debug.LogWarning("An I/O error occurred while opening the file.", null, LogFilter.SYSTEM);
			}
		}
	}

	/// <summary>
	/// Order matters here: language must be set before LoadMinimalTable, which builds its resource
	/// path from it. If the data-folder CSV is missing, the stream is closed so every lookup goes
	/// to the minimal table or the caller's default.
	/// </summary>
	public static void LoadLanguage(Language _language) {
		DraveLio.Configuration.SetLanguage(_language);
		language = GetLanguageCode(_language);
		culture = GetLanguageCulture(_language);
		if ((UnityEngine.Object)SingletonForGameObject<GlobalFontManager>.Instance != (UnityEngine.Object)null) {
			SingletonForGameObject<GlobalFontManager>.Instance.CurrentLanguage = language;
		}
		string text = string.Empty;
		text = string.Format("{0}/string/language/{1}.csv", MainSystem.GetDataPath(), language.ToLower());
		minimalDict = LoadMinimalTable();
		if (File.Exists(text)) {
			LoadTableFromFile(text);
		} else {
			Close();
		}
	}

	/// <summary>
	/// Indexes one line. s holds one char per file byte, so the comma's char index is also its byte
	/// offset, and start + num is the value's absolute position. For example, "A,hi" starting at
	/// byte 10 has its comma at 1 and gives pos 12 and length 2. A line with no comma or an empty
	/// value returns -1 and adds nothing; a duplicate key is logged, and the first entry is kept.
	/// </summary>
	private static int ParseString(string s, int start) {
		int num = s.IndexOf(separator);
		if (num < 0) {
			return -1;
		}
		string key = s.Substring(0, num);
		num++;
		int num2 = s.Length - num;
		if (num2 > 0) {
			if (dict.ContainsKey(key)) {
				Debug.LogError(string.Format("[stringtable parsing error] [key duplicated] key: {0}", key));
				return -1;
			}
			dict.Add(key, new Table(start + num, num2));
			return num2;
		}
		return -1;
	}

	/// <summary>
	/// Parses the bundled init table fully into memory. Splitting on CRLF and LF with empty entries
	/// removed skips blank lines. Only the first comma splits key from value, so values may contain
	/// commas. Lines without a comma are skipped, and a duplicate key keeps its first value.
	/// </summary>
	private static Dictionary<string, string> LoadMinimalTable() {
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		TextAsset textAsset = ResourceManager.Load<TextAsset>(string.Format("StringTable/{0}_init.csv", language), true);
		if ((UnityEngine.Object)textAsset == (UnityEngine.Object)null) {
			return dictionary;
		}
		string[] array = textAsset.text.Split(eol, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < array.Length; i++) {
			int num = array[i].IndexOf(separator);
			if (num >= 0) {
				string key = array[i].Substring(0, num++);
				if (dictionary.ContainsKey(key)) {
					Debug.LogError(string.Format("[stringtable parsing error] [key duplicated] key: {0}", key));
					continue;
				}
				string text = array[i].Substring(num, array[i].Length - num);
				dictionary.Add(key, text.Replace("\\n", "\n"));
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Scans the file byte by byte, treating CR or LF as the end of a line. num counts bytes
	/// consumed and num2 is where the current line began. For CRLF, the CR ends the line and the LF
	/// yields an empty line that is skipped, but it still advances num2. val tracks the longest
	/// value length. The final line is parsed after the loop because it may lack a newline.
	/// </summary>
	private static bool LoadTableFromFile(string _path) {
		Close();
		dict.Clear();
		try {
			fs = File.OpenRead(_path);
			int num = 0;
			int num2 = 0;
			int val = int.MinValue;
			int val2 = int.MinValue;
			StringBuilder stringBuilder = new StringBuilder(1024);
			long length = fs.Length;
			while (num < length) {
				int num3 = fs.ReadByte();
				num++;
				if (num3 == 13 || num3 == 10) {
					int length2 = stringBuilder.Length;
					if (length2 > 0) {
						val2 = ParseString(stringBuilder.ToString(), num2);
						if (val2 > val) {
							val = val2;
						}
						stringBuilder.Remove(0, length2);
					}
					num2 = num;
				} else {
					stringBuilder.Append((char)num3);
				}
			}
			val2 = ParseString(stringBuilder.ToString(), num2);
			val = Mathf.Max(val2, val);
			// An index with no entries is treated as a failed load, leaving lookups to the minimal
			// table.
			if (dict.Count == 0) {
				Close();
				return false;
			}
			fs.Seek(0L, SeekOrigin.Begin);
			// dict is non-empty here, so val is at least one valid value length and the buffer is
			// never sized from int.MinValue.
			buffers = new byte[val];
			return true;
		} catch (Exception ex) {
			Debug.LogException(ex);
			Close();
			return false;
		}
	}

	public static void Close() {
		if (fs != null) {
			fs.Close();
			fs.Dispose();
			fs = null;
		}
	}

	/// <summary>
	/// Mirrors Get's lookup order without reading the file, so a true result means Get returns a
	/// stored value rather than the default.
	/// </summary>
	public static bool Has(string tag) {
		bool result = false;
		if (fs != null) {
			result = dict.ContainsKey(tag);
		}
		if (!result && minimalDict != null) {
			result = minimalDict.ContainsKey(tag);
		}
		return result;
	}

	[Conditional("USE_CACHED_STRINGTABLE")]
	public static void ClearCached() { }

	/// <summary>
	/// Resolves in order: the open file table, then the minimal table, then defaultStr. A file
	/// value is read by seeking to its offset, filling the shared buffer and decoding UTF-8.
	/// Literal \n sequences become real newlines, as they do in the minimal table.
	/// </summary>
	public static string Get(string tag, string defaultStr) {
		Table value;
		if (fs != null && dict.TryGetValue(tag, out value)) {
			if (buffers == null || value.length > buffers.Length) {
				Debug.LogError(Debug.Append("text size overflow: [").Append(defaultStr).Append("] ").Append(value.length - buffers.Length)
					.Append(" bytes over."));
				return defaultStr;
			}
			fs.Seek(value.pos, SeekOrigin.Begin);
			fs.Read(buffers, 0, value.length);
			string text = utf8.GetString(buffers, 0, value.length);
			if (text.Contains("\\n", false)) {
				text = text.Replace("\\n", "\n");
			}
			return text;
		}
		if (minimalDict != null && minimalDict.ContainsKey(tag)) {
			return minimalDict[tag];
		}
		return defaultStr;
	}

	/// <summary>
	/// The default comes from TeamPlay.StockFallback for the same tag and is used when neither
	/// table has the key.
	/// </summary>
	public static string Get(string tag) {
		return Get(tag, TeamPlay.StockFallback(tag));
	}

	public static string GetLobbyCardName(int _cardId) {
		return Get(string.Format("LB_CARD_{0}", _cardId));
	}

	public static string GetCardName(int _cardId) {
		return Get(string.Format("CARD_{0}", _cardId));
	}

	public static string GetDeckName(int _deckId) {
		// The DECK string is used as a composite format, with the deck id as argument {0}.
		return string.Format(Get("DECK"), _deckId);
	}

	public static string GetCardPackName(int _packId) {
		return Get(string.Format("CARDPACK_{0}", _packId));
	}

	public static string GetGrade(int _grade) {
		return Get(string.Format("CARD_GRADE_{0}", _grade));
	}

	public static string GetTier(int _tier) {
		return Get(string.Format("TIER_{0}", _tier));
	}

	public static string GetTierName(int _tier) {
		return Get(string.Format("TIER_NAME_{0}", _tier));
	}

	public static string GetFaction(int _factionId) {
		return Get(string.Format("FACTION_{0}", _factionId));
	}

	public static string GetEra(int _eraId) {
		return Get(string.Format("ERA_{0}", _eraId));
	}

	public static string GetLevel(int _level) {
		return string.Format(Get("LEVEL_2"), _level);
	}

	public static string GetSecond(long _second) {
		return string.Format(Get("TIME_SEC"), _second);
	}

	public static string GetSecond(string _second) {
		return string.Format(Get("TIME_SEC"), _second);
	}

	public static string GetScore(int _score) {
		return string.Format(Get("FACTION_POINT"), _score);
	}

	public static string GetRank(int _rank) {
		return string.Format(Get("FACTION_RANK"), _rank);
	}

	public static string GetOptionLanguage(string _code) {
		return Get(string.Format("OPTION_LANGUAGE_{0}", _code));
	}

	public static string GetClanLanguage(string _code) {
		return Get(string.Format("CLAN_LANGUAGE_{0}", _code));
	}

	public static string GetGoods(int _textKey) {
		return Get(string.Format("GOODS_{0}", _textKey));
	}

	public static string GetGoodsPart(int _textKey) {
		return Get(string.Format("GOODS_{0}_PART", _textKey));
	}

	public static string GetGoodsSub(int _textKey) {
		// Unlike the other getters, a missing key yields an empty string instead of the fallback
		// default, via the Has check.
		string text = string.Format("GOODS_SUB_{0}", _textKey);
		if (Has(text)) {
			return Get(text);
		}
		return string.Empty;
	}

	public static string GetGoodsDesc(int _textKey) {
		return Get(string.Format("GOODS_DESC_{0}", _textKey));
	}

	public static string GetGoodsDesc2(int _textKey) {
		return Get(string.Format("GOODS_DESC2_{0}", _textKey));
	}

	public static string GetSpotTitle(int _textKey) {
		return Get(string.Format("SPOT_TITLE_{0}", _textKey));
	}

	private static string GetGoodsSprite(int _productId) {
		return string.Format("GOODS_{0}", _productId);
	}

	/// <summary>
	/// culture stays null until LoadLanguage runs; with a null provider, ToString formats using the
	/// thread's current culture.
	/// </summary>
	public static string GetNumber(string _format, int _number) {
		return _number.ToString(_format, culture);
	}

	public static string GetNumber(string _format, long _number) {
		return _number.ToString(_format, culture);
	}

	public static string GetNumber(string _format, float _number) {
		return _number.ToString(_format, culture);
	}

	public static string GetNumber(string _format, double _number) {
		return _number.ToString(_format, culture);
	}

	/// <summary>
	/// Only the last decimal digit of the id picks the wildcard sprite; for example 1003 % 10 = 3
	/// gives WildCard_Epic. Digits other than 1 to 5 log an error and return null.
	/// </summary>
	public static string GetWildCardName(int _cardId) {
		string result = null;
		switch (_cardId % 10) {
			case 1: {
					result = "WildCard_Common";
					break;
				}
			case 2: {
					result = "WildCard_Rare";
					break;
				}
			case 3: {
					result = "WildCard_Epic";
					break;
				}
			case 4: {
					result = "WildCard_Unique";
					break;
				}
			case 5: {
					result = "WildCard_Leader";
					break;
				}
			default: {
					Debug.LogError(Debug.Append("WildCard Number Invalid:").Append(_cardId));
					break;
				}
		}
		return result;
	}

	public static void GetPortraitA(UISprite _sprite, int _cardId, int _type = -1) {
		// Type 100 marks a wildcard, whose art is chosen by rarity digit instead of the per-card
		// "_A" sprite.
		if (_type == 100) {
			Util.SetSpriteName(_sprite, GetWildCardName(_cardId));
			return;
		}
		Util.SetSpriteName(_sprite, string.Format("{0}_A", _cardId));
	}

	public static void GetPortraitB(UISprite _sprite, int _cardId, int _type = -1) {
		if (_type == 100) {
			Util.SetSpriteName(_sprite, GetWildCardName(_cardId));
			return;
		}
		Util.SetSpriteName(_sprite, string.Format("{0}_B", _cardId));
	}

	public static void GetPortraitC(UISprite _sprite, int _cardId) {
		Util.SetSpriteName(_sprite, string.Format("{0}_C", _cardId));
	}

	public static void GetPortraitD(UISprite _sprite, int _cardId) {
		Util.SetSpriteName(_sprite, string.Format("{0}_D", _cardId));
	}

	public static void GetGradeSprite(UISprite _sprite, int _grade) {
		Util.SetSpriteName(_sprite, string.Format("Card_{0}", _grade));
	}

	public static string GetClanPosition(ClanUI.MemberStatus _status) {
		switch (_status) {
		case ClanUI.MemberStatus.Leader:
			return Get("CLAN_ALL_MEMBER_LEADER");
		case ClanUI.MemberStatus.Staff:
			return Get("CLAN_ALL_MEMBER_VICE");
		default:
			return Get("CLAN_ALL_MEMBER_MEMBER");
		}
	}

	public static string GetFactionSprite(int _factionId) {
		return _factionId.ToString();
	}

	public static string GetFactionSprite2(int _factionId) {
		return string.Format("Faction_Mark_{0:00}", _factionId);
	}

	public static string GetFactionSprite3(int _factionId) {
		return string.Format("{0}_Faction", _factionId);
	}

	public static string GetEraSprite(int _eraId) {
		return string.Format("Era_{0}", _eraId);
	}

	public static string GetEraSprite2(int _eraId) {
		return string.Format("Faction_Mark_{0:00}", _eraId);
	}

	public static string GetTierSprite(int _tier) {
		return string.Format("Tier_Mark_{0:00}", _tier);
	}

	public static string GetTierGradeSprite(int _tier, int _tierGrade) {
		return string.Format("Tier_Mark_{0:00}_{1:00}", _tier, _tierGrade);
	}

	public static string GetGradeIconSprite(int _grade) {
		// Grade 9 gets the leader variant of the icon.
		if (_grade == 9) {
			return "Category_2_Leader";
		}
		return "Category_2";
	}

	public static string GetGradeIconSprite2(int _grade, int _count) {
		if (_grade == 9) {
			// A count of one or less selects the trading icon; for example grade 9 with count 1
			// gives Category_Trading_Leader.
			if (_count <= 1) {
				return "Category_Trading_Leader";
			}
			return "Category_2_Leader";
		}
		if (_count <= 1) {
			return "Category_Trading";
		}
		return "Category_2";
	}

	public static string GetSkillInfoSprite(int _skillId) {
		return string.Format("SKILL_{0}_INFO", _skillId);
	}

	public static string GetSkillBtnSprite(int _skillId) {
		return string.Format("SKILL_{0}_BTN", _skillId);
	}

	public static string GetGoldSprite(long _gold) {
		// The thresholds are checked in ascending order, so the first match wins; for example
		// 30000 fails < 10000 but passes < 50000, giving GOODS_5002.
		if (_gold < 10000) {
			return GetGoodsSprite(5001);
		}
		if (_gold < 50000) {
			return GetGoodsSprite(5002);
		}
		if (_gold < 200000) {
			return GetGoodsSprite(5003);
		}
		if (_gold < 500000) {
			return GetGoodsSprite(5004);
		}
		return GetGoodsSprite(5005);
	}

	public static string GetCashSprite(long _cash) {
		// For example, 2400 fails < 2400 but passes < 6500, giving GOODS_4003.
		if (_cash < 1100) {
			return GetGoodsSprite(4001);
		}
		if (_cash < 2400) {
			return GetGoodsSprite(4002);
		}
		if (_cash < 6500) {
			return GetGoodsSprite(4003);
		}
		if (_cash < 14000) {
			return GetGoodsSprite(4004);
		}
		return GetGoodsSprite(4005);
	}

	public static string GetPlayPackCashSprite(int _point) {
		return string.Format("Playpack_cristal_{0:00}", _point);
	}

	public static string GetPremiumBoosterSprite(long _hour) {
		// For example, 336 hours fails < 336 but passes < 672, giving GOODS_6002.
		if (_hour < 336) {
			return GetGoodsSprite(6001);
		}
		if (_hour < 672) {
			return GetGoodsSprite(6002);
		}
		return GetGoodsSprite(6003);
	}

	public static string GetPriceSprite(ProductPriceEnum _type) {
		return string.Format("Price_Type_{0}", (int)_type);
	}

	private static int GetByteCount(char _ch) {
		if (_ch >= 'Ā') {
			return 2;
		}
		return 1;
	}

	/// <summary>
	/// Sums each char's UTF-8 byte count and cuts before the char at which the total reaches
	/// maximum, so the result stays strictly below maximum bytes. For example, "abc" with maximum 2
	/// reaches 2 at "b" and returns "a". A string that never reaches the limit is returned whole.
	/// </summary>
	public static string ClampByteCountProc(string text, int maximum) {
		int num = 0;
		char[] array = new char[1];
		for (int i = 0; i < text.Length; i++) {
			array[0] = text[i];
			num += Encoding.UTF8.GetByteCount(array);
			if (num >= maximum) {
				return text.Substring(0, i);
			}
		}
		return text;
	}

	public static string GetRibbonString(int _ribbon) {
		switch (_ribbon) {
		case 1:
			return Get("SHOP_BEST");
		case 2:
			return Get("SHOP_NEW");
		case 3:
			return Get("SHOP_LIMITED");
		case 4:
			return Get("SHOP_LARGE");
		default:
			return string.Empty;
		}
	}

	public static string GetRuneDungeonTitle(int _level) {
		return Get(string.Format("PVE_RUNE_ERA_TITLE_{0}", _level));
	}

	public static string GetRuneDungeonDesc(int _level) {
		return Get(string.Format("PVE_RUNE_ERA_DESC_{0}", _level));
	}

	public static string GetRuneDungeonInfo(int _level) {
		return Get(string.Format("PVE_RUNE_ERA_INFO_{0}", _level));
	}

	/// <summary>
	/// Currency-like products share one key built from the enum value, while the others use _value
	/// as an id. Rune and RuneMaterial look up game data and fall through to an empty string when
	/// the lookup returns null.
	/// </summary>
	public static string GetProductName(ProductEnum _type, int _value = 0) {
		switch (_type) {
		case ProductEnum.Gold:
		case ProductEnum.Cash:
		case ProductEnum.Mileage:
		case ProductEnum.PremiumBooster: {
				return Get(string.Format("ITEM_{0}", (int)_type));
			}
		case ProductEnum.Card: {
				return GetCardName(_value);
			}
		case ProductEnum.Pack: {
				return GetCardPackName(_value);
			}
		case ProductEnum.Package: {
				return Get(string.Format("PACKAGE_{0}", _value));
			}
		case ProductEnum.CardSelect: {
				return Get(string.Format("PICK_ID_{0}", _value));
			}
		case ProductEnum.EventToken: {
				return Get("COIN_EVENT_RESOURCE");
			}
		case ProductEnum.ETC_Material: {
				return Get(string.Format("ITEM_NAME_{0}", _value));
			}
		case ProductEnum.Rune: {
				Equipment.Property property = GameBridge.GetEquipment(Equipment.SubType.Rune, _value);
				if (property != null) {
					return Get(property.EQUIP_TEXT_KEY);
				}
				break;
			}
		case ProductEnum.RuneMaterial: {
				// A value of 0 has its own text key and skips the item lookup.
				if (_value == 0) {
					return Get("RUNE_TEXT_PROMOTION_RUNE");
				}
				CommonItemProperty commonItemProperty = GameBridge.GetCommonItemProperty(_value);
				if (commonItemProperty != null) {
					return Get(commonItemProperty.TEXT_KEY);
				}
				break;
			}
		case ProductEnum.RunePack: {
				return Get(string.Format("RUNEPACK_{0}", _value));
			}
		}
		return string.Empty;
	}

	public static string GetCardNeedCount(int _needCount) {
		// A needed count of 0 shows the max-level text instead of the number.
		if (_needCount == 0) {
			return Get("CARD_LEVEL_MAX_COUNT");
		}
		return _needCount.ToString();
	}

	public static string GetCardNeedSliderSpriteName(int _needCount) {
		if (_needCount == 0) {
			return "Level_Gauge_BG";
		}
		return "Level_Gauge";
	}
}
