using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// The player's PC graphics settings (port/PC_CONTROLS.md, "Settings"): a small JSON
    /// file named pc_settings.json. <c>fullscreen: true</c> (the default) gives borderless
    /// fullscreen at the monitor's native resolution; false gives a window, whose size and
    /// position are saved here. Anti-aliasing, anisotropic filtering, the shadow level,
    /// vertical sync and the frame-rate cap are adjustable the same way (<c>antiAliasing</c>
    /// MSAA 0/2/4/8, <c>shadows</c> high/game/off, <c>vsync</c>, <c>maxFps</c>).
    ///
    /// This class is the part of that which has no dependency on an engine or a filesystem:
    /// the format, its validation (a broken value can never stop the game starting), and the
    /// window-size conventions.
    /// </summary>
    public sealed class PcSettings
    {
        public const string FileName = "pc_settings.json";
        public const int CurrentVersion = 1;

        static readonly HashSet<string> Known = new HashSet<string> (StringComparer.Ordinal)
        {
            "_help", "version", "fullscreen", "windowWidth", "windowHeight", "windowX", "windowY",
            "antiAliasing", "anisotropic", "shadows", "vsync", "maxFps", "fullTextures",
        };

        public int FileVersion = CurrentVersion;
        /// <summary>true = borderless fullscreen at the monitor's native resolution (the default),
        /// false = a window.</summary>
        public bool Fullscreen = true;
        public int WindowWidth;        // 0 = four fifths of the monitor
        public int WindowHeight;
        public int WindowX = -1;
        public int WindowY = -1;
        /// <summary>Anti-aliasing, MSAA 0 (off) / 2 / 4 / 8 samples; 4 by default.</summary>
        public int AntiAliasing = 4;
        /// <summary>Anisotropic texture filtering.</summary>
        public bool Anisotropic = true;
        /// <summary>Shadow level: "high" (default), "game" or "off".</summary>
        public string Shadows = "high";
        public bool VSync = true;
        /// <summary>Frame-rate cap; 0 = the monitor's refresh.</summary>
        public int MaxFps;
        public bool FullTextures = true;

        public static PcSettings Defaults ()
        {
            return new PcSettings ();
        }

        /// <summary>Parse and validate one document. Unknown settings and bad values come back
        /// as warning text and fall back to the defaults.</summary>
        public static PcSettings FromJson (string json, List<string> warnings)
        {
            PcSettings s = new PcSettings ();
            // Anything but a top-level object throws; every per-field problem only adds a warning.
            Dictionary<string, object> root = PcJson.Parse (json) as Dictionary<string, object>;
            if (root == null)
                throw new FormatException ("the file must hold one JSON object { ... }");
            // Keys starting with an underscore are never warned about, leaving room for comments
            // in the file.
            foreach (string key in root.Keys)
                if (!Known.Contains (key) && !key.StartsWith ("_", StringComparison.Ordinal))
                    warnings.Add ("unknown setting \"" + key + "\" (ignored)");
            object versionValue;
            // A version that is not a number silently reads as the current one.
            s.FileVersion = root.TryGetValue ("version", out versionValue) && versionValue is double ?
                (int)((double)versionValue) : CurrentVersion;
            s.Fullscreen = Bool (root, "fullscreen", s.Fullscreen, warnings);
            s.WindowWidth = Int (root, "windowWidth", s.WindowWidth, 0, 16384, warnings);
            s.WindowHeight = Int (root, "windowHeight", s.WindowHeight, 0, 16384, warnings);
            s.WindowX = Int (root, "windowX", s.WindowX, -1, 65535, warnings);
            s.WindowY = Int (root, "windowY", s.WindowY, -1, 65535, warnings);
            s.AntiAliasing = Int (root, "antiAliasing", s.AntiAliasing, 0, 8, warnings);
            // The MSAA set: 0 / 2 / 4 / 8 samples. Anything else rounds down to a supported
            // value (with a warning) rather than erroring.
            if (s.AntiAliasing != 0 && s.AntiAliasing != 2 && s.AntiAliasing != 4 && s.AntiAliasing != 8)
            {
                // Int has already clamped to 0..8, so this only sees 1, 3, 5, 6 or 7; 3 becomes 2
                // and 7 becomes 4.
                int nearest = s.AntiAliasing < 2 ? 0 : s.AntiAliasing < 4 ? 2 : s.AntiAliasing < 8 ? 4 : 8;
                warnings.Add ("\"antiAliasing\" must be 0, 2, 4 or 8 (using " + nearest + ")");
                s.AntiAliasing = nearest;
            }
            s.Anisotropic = Bool (root, "anisotropic", s.Anisotropic, warnings);
            object shadowsValue;
            if (root.TryGetValue ("shadows", out shadowsValue))
            {
                // A non-string value becomes empty text and so takes the warning path, keeping
                // "high".
                string shadowsText = (shadowsValue as string ?? string.Empty).ToLowerInvariant ();
                if (shadowsText == "high" || shadowsText == "game" || shadowsText == "off")
                    s.Shadows = shadowsText;
                else
                    warnings.Add ("\"shadows\" must be \"high\", \"game\" or \"off\" (default \"high\" kept)");
            }
            // "vsync" true, or a frame rate to cap at (maxFps, 0 = the monitor's refresh).
            s.VSync = Bool (root, "vsync", s.VSync, warnings);
            s.MaxFps = Int (root, "maxFps", s.MaxFps, 0, 1000, warnings);
            s.FullTextures = Bool (root, "fullTextures", s.FullTextures, warnings);
            if (s.FileVersion > CurrentVersion)
                warnings.Add ("written by a newer game (settings version " + s.FileVersion +
                    "); read as it is");
            return s;
        }

        static bool Bool (Dictionary<string, object> root, string name, bool fallback, List<string> warnings)
        {
            object value;
            if (!root.TryGetValue (name, out value))
                return fallback;
            if (value is bool)
                return (bool)value;
            warnings.Add ("\"" + name + "\" must be true or false (default kept)");
            return fallback;
        }

        static int Int (Dictionary<string, object> root, string name, int fallback,
                        int min, int max, List<string> warnings)
        {
            object value;
            if (!root.TryGetValue (name, out value))
                return fallback;
            if (!(value is double))
            {
                warnings.Add ("\"" + name + "\" must be a number (default kept)");
                return fallback;
            }
            // Numbers are rounded to the nearest whole before range checks, so 4.6 reads as 5.
            double d = Math.Round ((double)value);
            if (d < min || d > max)
            {
                // Out of range is clamped, not replaced by the default: windowWidth 20000 becomes
                // 16384.
                int clamped = (int)Math.Max (min, Math.Min (max, d));
                warnings.Add ("\"" + name + "\" = " + d.ToString (CultureInfo.InvariantCulture) +
                    " is outside " + min + ".." + max + " (using " + clamped + ")");
                return clamped;
            }
            return (int)d;
        }

        /// <summary>The document, in the file's own ordering: the _help line first.</summary>
        public string ToJson ()
        {
            StringBuilder b = new StringBuilder ();
            b.Append ("{\n");
            b.Append ("  \"_help\": ").Append (PcJson.Quote (
                "Star Wars: Force Arena PC graphics. fullscreen: true = borderless fullscreen at the " +
                "monitor's native resolution, false = a window (Alt+Enter toggles; size and position " +
                "are saved here). antiAliasing: MSAA 0/2/4/8. shadows: high/game/off. vsync true, or " +
                "maxFps (0 = monitor refresh). Delete the file for the defaults. See port/PC_CONTROLS.md.")).Append (",\n");
            // Always writes the current version, so a file from a newer game is downgraded on
            // save.
            b.Append ("  \"version\": ").Append (CurrentVersion.ToString (CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"fullscreen\": ").Append (Fullscreen ? "true" : "false").Append (",\n");
            b.Append ("  \"windowWidth\": ").Append (WindowWidth.ToString (CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"windowHeight\": ").Append (WindowHeight.ToString (CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"windowX\": ").Append (WindowX.ToString (CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"windowY\": ").Append (WindowY.ToString (CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"antiAliasing\": ").Append (AntiAliasing.ToString (CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"anisotropic\": ").Append (Anisotropic ? "true" : "false").Append (",\n");
            b.Append ("  \"shadows\": ").Append (PcJson.Quote (Shadows)).Append (",\n");
            b.Append ("  \"vsync\": ").Append (VSync ? "true" : "false").Append (",\n");
            b.Append ("  \"maxFps\": ").Append (MaxFps.ToString (CultureInfo.InvariantCulture)).Append (",\n");
            // The last entry has no trailing comma, so a setting added after it needs one put
            // here.
            b.Append ("  \"fullTextures\": ").Append (FullTextures ? "true" : "false").Append ("\n");
            b.Append ("}\n");
            return b.ToString ();
        }

        /// <summary>The window size: a saved size of at least 320x240 is clamped to the
        /// monitor, otherwise four fifths of the monitor (at least 320x240).</summary>
        public void WindowSize (int monitorWidth, int monitorHeight, out int width, out int height)
        {
            // A saved size counts only if both sides reach the minimum; otherwise both come from
            // the monitor.
            if (WindowWidth >= 320 && WindowHeight >= 240)
            {
                width = Math.Min (WindowWidth, monitorWidth);
                height = Math.Min (WindowHeight, monitorHeight);
                return;
            }
            // Integer arithmetic: a 1920x1080 monitor gives 1536x864.
            width = Math.Max (320, monitorWidth * 4 / 5);
            height = Math.Max (240, monitorHeight * 4 / 5);
        }
    }
}
