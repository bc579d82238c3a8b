/*
 * Resolves settings-menu text and fonts for the current language code, which is taken from
 * StringTable and falls back to "EN". Label and Help try the game's stock string table first,
 * through a cache that is reset whenever the code changes. They then try a pipe-separated
 * localization resource that is parsed once on first use. Otherwise they use the caller's fallback
 * or the key. FontForMenu and FontForChoice keep a given font when it has every glyph of the text.
 * If not, they switch to a script-specific system font that is created lazily and then cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalacticDisplay {
    public static class SettingsLanguage {
        /// <summary>
        /// Maps a language code to a dictionary from setting key to translated text; it stays null
        /// until the first Find call outside English.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> translations;
        private static Font japanese, korean, simplifiedChinese, traditionalChinese, thai;
        private static string stockLanguage;
        private static string Code { get { return StringTable.language ?? "EN"; } }

        public static string Stock(string key, string fallback) {
            if (Code == "EN") return fallback;
            // Cached entries belong to one language, so a change of code empties the cache before
            // any lookup.
            if (stockLanguage != Code) { stock.Clear(); stockLanguage = Code; }
            string found;
            if (!stock.TryGetValue(key, out found)) {
                found = StringTable.Get(key, null);
                // Only non-empty results are cached, so a missing key is asked of StringTable
                // again on every call.
                if (!string.IsNullOrEmpty(found)) stock[key] = found;
            }
            return found ?? fallback;
        }

        /// <summary>
        /// Maps menu labels to stock string-table ids; labels not listed here are looked up in the
        /// localization resource instead.
        /// </summary>
        private static readonly Dictionary<string, string> StockKeys = new Dictionary<string, string> {
            {"BATTLE", "BATTLE"}, {"Graphics quality", "OPTION_GRAPHIC"}, {"Frame rate", "OPTION_FPS"},
            {"Card assistance", "OPTION_CARD_MODE"}, {"Always show enemy HP", "OPTION_ENEMY_HP"},
            {"Turret hit alerts", "OPTION_ALERT_TURRET"}, {"Turret hit vibration", "OPTION_VIBRATE_TURRET"},
            {"Open matchmaking", "OPTION_FREE_MATCH"}, {"Notice alerts", "OPTION_NOTICE_PUBLIC"},
            {"Game alerts", "OPTION_NOTICE_PERSONAL"}, {"Queue vibration", "OPTION_VIBRATE_MATCH"},
            {"Language", "OPTION_LANGUAGE"}, {"Night alerts", "OPTION_NOTICE_NIGHT"},
            {"Record battles", "OPTION_VIDEO_RECORDING"}, {"Account", "OPTION_ACCOUNT"},
            {"Support", "OPTION_BTN_SUPPORT"}, {"Copy", "OPTION_BTN_IDCOPY"}, {"Cancel", "BTN_CANCEL"}};
        private static readonly Dictionary<string, string> HelpKeys = new Dictionary<string, string> {
            {"Frame rate", "OPTION_GUIDE_FPS"}, {"Card assistance", "OPTION_GUIDE_CARD_MODE_2"},
            {"Always show enemy HP", "OPTION_GUIDE_HP"}, {"Turret hit alerts", "OPTION_GUIDE_ALERT_TURRET"},
            {"Turret hit vibration", "OPTION_GUIDE_VIBRATE_TURRET"}, {"Queue vibration", "OPTION_GUIDE_VIBRATE_MATCH"}};
        private static readonly Dictionary<string, string> stock = new Dictionary<string, string>();
        public static string Label(string key, string fallback = null) {
            string sid;
            // A stock label falls back to the caller's fallback and then to the key itself, so
            // English always gets that text. Other labels try Find, then the fallback, then the
            // key.
            return StockKeys.TryGetValue(key, out sid) ? Stock(sid, fallback ?? key) : Find(key) ?? fallback ?? key;
        }
        public static string Help(string title) {
            if (Code == "EN") return null;
            string sid;
            // A stock guide text is used first. If there is none, the title plus " help" is tried,
            // then the generic "Change setting" entry, and null can still result.
            if (HelpKeys.TryGetValue(title, out sid)) { string stockHelp = Stock(sid, null); if (stockHelp != null) return stockHelp; }
            return Find(title + " help") ?? Find("Change setting");
        }
        private static string Find(string key) {
            if (Code == "EN") return null;
            // The dictionary is created before the resource is read, so a missing or blank
            // resource leaves it empty and is never reloaded.
            if (translations == null) {
                translations = new Dictionary<string, Dictionary<string, string>>();
                TextAsset text = Resources.Load<TextAsset>("ConceptSettings/localization");
                if (text != null && !string.IsNullOrWhiteSpace(text.text)) {
                    string[] lines = text.text.Split(new[] {'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
                    // The header row lists the keys, and its first cell is ignored. Each later row
                    // starts with a language code, so "code|Frame rate" over "JA|x" gives
                    // translations["JA"]["Frame rate"] = "x".
                    string[] columns = lines[0].Split('|');
                    for (int r = 1; r < lines.Length; r++) {
                        string[] cells = lines[r].Split('|');
                        Dictionary<string, string> row = new Dictionary<string, string>();
                        // Escaped "\n" sequences in cells become real line breaks, and cells
                        // beyond the header's width are dropped.
                        for (int c = 1; c < cells.Length && c < columns.Length; c++) row[columns[c]] = cells[c].Replace("\\n", "\n");
                        // A later row with the same language code replaces the earlier one.
                        translations[cells[0]] = row;
                    }
                }
            }
            Dictionary<string, string> active; string value;
            return translations.TryGetValue(Code, out active) && active.TryGetValue(key, out value) ? value : null;
        }
        public static Font FontForMenu(Font tabFont) {
            switch (Code) {
            // Each case tests the tab font against a sample phrase in that language's script, and
            // it falls back to tabFont when no system font could be made.
            case "JA": return Supports(tabFont, "ゲーム表示") ? tabFont : JapaneseFont ?? tabFont;
            case "KR": return Supports(tabFont, "게임화면") ? tabFont : KoreanFont ?? tabFont;
            case "CN": return Supports(tabFont, "游戏显示") ? tabFont : SimplifiedChineseFont ?? tabFont;
            case "ZH": return Supports(tabFont, "遊戲顯示") ? tabFont : TraditionalChineseFont ?? tabFont;
            case "TH": return Supports(tabFont, "การแสดงผล") ? tabFont : ThaiFont ?? tabFont;
            default: return tabFont;
            }
        }
        public static Font FontForChoice(string text, Font menuFont) {
            if (Supports(menuFont, text)) return menuFont;
            // The first Thai, kana or Hangul-syllable character decides the font. Text with none
            // of these, such as Han-only text, goes on to the Chinese choice below.
            foreach (char ch in text) {
                if (ch >= '\u0e00' && ch <= '\u0e7f') return ThaiFont ?? menuFont;
                if (ch >= '\u3040' && ch <= '\u30ff') return JapaneseFont ?? menuFont;
                if (ch >= '\uac00' && ch <= '\ud7af') return KoreanFont ?? menuFont;
            }
            // Simplified Chinese is preferred when it covers the whole text. Otherwise traditional
            // Chinese is used, or menuFont if that font is null.
            return Supports(SimplifiedChineseFont, text) ? SimplifiedChineseFont : TraditionalChineseFont ?? menuFont;
        }
        private static bool Supports(Font font, string text) {
            if (font == null) return false;
            // Whitespace is skipped, so a space never makes a font fail.
            foreach (char ch in text) if (!char.IsWhiteSpace(ch) && !font.HasCharacter(ch)) return false;
            return true;
        }
        /// <summary>
        /// A null result from creation is not cached, so font creation is tried again on the next
        /// access.
        /// </summary>
        private static Font JapaneseFont { get { return japanese ?? (japanese = CreateFont("Yu Gothic UI", "Meiryo", "Noto Sans CJK JP")); } }
        private static Font KoreanFont { get { return korean ?? (korean = CreateFont("Malgun Gothic", "Noto Sans CJK KR")); } }
        private static Font SimplifiedChineseFont { get { return simplifiedChinese ?? (simplifiedChinese = CreateFont("Microsoft YaHei UI", "SimSun", "Noto Sans CJK SC")); } }
        private static Font TraditionalChineseFont { get { return traditionalChinese ?? (traditionalChinese = CreateFont("Microsoft JhengHei UI", "MingLiU", "Noto Sans CJK TC")); } }
        private static Font ThaiFont { get { return thai ?? (thai = CreateFont("Leelawadee UI", "Tahoma", "Noto Sans Thai")); } }
        /// <summary>
        /// The names are passed together as fallbacks for a dynamic font of size 28.
        /// </summary>
        private static Font CreateFont(params string[] names) { return Font.CreateDynamicFontFromOSFont(names, 28); }
    }
}
