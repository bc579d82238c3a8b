/*
 * Picks one font and font prefab for the current language and can push that choice to every
 * GlobalFont component in the scene. The language setter reselects from the globalFontInfo table
 * and, when updateFontWhenSetCurrentLanguage is on, calls SetFont on each GlobalFont it finds. The
 * font getters fill their cached values lazily on first read.
 */
namespace Fenreto.GlobalFont
{
	public class GlobalFontManager : Fenreto.Utilities.SingletonForGameObject<GlobalFontManager>
	{
		public string CurrentLanguage
		{
			get
			{
				// A null or empty selection falls back to defaultLanguage, so setting the language
				// to "" reverts to the default.
				if (string.IsNullOrEmpty(this.currentLanguage))
				{
					return this.defaultLanguage;
				}
				return this.currentLanguage;
			}
			set
			{
				this.currentLanguage = value;
				// The font is reselected before the refresh so each GlobalFont.SetFont sees the
				// new choice.
				this.SetCurrentFont();
				if (this.updateFontWhenSetCurrentLanguage)
				{
					this.UpdateAllFonts();
				}
			}
		}

		public UnityEngine.Font CurrentFont
		{
			get
			{
				if (this.currentFont == null)
				{
					this.SetCurrentFont();
				}
				return this.currentFont;
			}
		}

		public UnityEngine.GameObject CurrentFontPrefab
		{
			get
			{
				if (this.currentFontPrefab == null)
				{
					this.SetCurrentFont();
				}
				return this.currentFontPrefab;
			}
		}

		private void SetCurrentFont()
		{
			// Entries match ignoring case, so "EN" finds an "en" entry; the first match wins, and
			// no match selects fallbackFont and fallbackFontPrefab. CurrentLanguage is read on
			// each pass, so defaultLanguage needs a value whenever no language is set.
			int num = 0;
			while (num < this.globalFontInfo.Length)
			{
				if (this.CurrentLanguage.Equals(this.globalFontInfo[num].language, System.StringComparison.OrdinalIgnoreCase))
				{
					this.currentFont = this.globalFontInfo[num].font;
					this.currentFontPrefab = this.globalFontInfo[num].fontPrefab;
					return;
				}
				num++;
			}
			this.currentFont = this.fallbackFont;
			this.currentFontPrefab = this.fallbackFontPrefab;
		}

		private void UpdateAllFonts()
		{
			// FindObjectsOfType returns only active objects, so inactive GlobalFont components are
			// not updated here.
			foreach (GlobalFont globalFont in UnityEngine.Object.FindObjectsOfType<GlobalFont>())
			{
				globalFont.SetFont();
			}
		}

		private string currentLanguage;

		public string defaultLanguage;

		private UnityEngine.Font currentFont;

		public UnityEngine.Font fallbackFont;

		private UnityEngine.GameObject currentFontPrefab;

		public UnityEngine.GameObject fallbackFontPrefab;

		public GlobalFontInfo[] globalFontInfo;

		public bool updateFontWhenSetCurrentLanguage = true;
	}
}
