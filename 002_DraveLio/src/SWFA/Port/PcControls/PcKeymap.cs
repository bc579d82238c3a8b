using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// The player's key bindings (port/PC_CONTROLS.md, "Key mapping"): a small JSON file named
    /// pc_keymap.json. Each of the fourteen actions holds up to two keys, a primary and an
    /// alternate, written as Unity KeyCode names. Like PcSettings, this part knows nothing of the
    /// engine or the file system; a broken entry falls back to its default with a warning.
    /// </summary>
    public sealed class PcKeymap
    {
        public const int CurrentVersion = 1;

        /// <summary>
        /// The actions in the order of Keys (and of the key mapping window): cards 1 to 4, the
        /// leader ability, cancel, camera lock, the four pan directions, emotes, attack-move, stop.
        /// </summary>
        public static readonly string[] Actions = { "card1", "card2", "card3", "card4", "ability", "cancel",
            "cameraLock", "panUp", "panDown", "panLeft", "panRight", "emotes", "attackMove", "stop" };

        public const int Card1 = 0, Ability = 4, Cancel = 5, CameraLock = 6, PanUp = 7, PanDown = 8,
            PanLeft = 9, PanRight = 10, Emotes = 11, AttackMove = 12, Stop = 13;

        static readonly string[][] DefaultKeys =
        {
            new[] { "Alpha1", "Q" }, new[] { "Alpha2", "W" }, new[] { "Alpha3", "E" }, new[] { "Alpha4" },
            new[] { "R", "F" }, new[] { "Escape" }, new[] { "Space", "Y" },
            new[] { "UpArrow" }, new[] { "DownArrow" }, new[] { "LeftArrow" }, new[] { "RightArrow" },
            new[] { "T" }, new[] { "A" }, new[] { "S" },
        };

        /// <summary>The keys of each action, by the index of <see cref="Actions"/>.</summary>
        public readonly List<string>[] Keys = new List<string>[Actions.Length];
        /// <summary>An attack-move point this close to an enemy attacks that enemy instead.</summary>
        public float AttackMoveRadius = 2f;
        /// <summary>The least time between two move orders while the right button is held.</summary>
        public float MoveRepeatSeconds = 0.25f;

        PcKeymap ()
        {
            for (int i = 0; i < Keys.Length; i++)
                Keys[i] = new List<string> ();
        }

        public static PcKeymap Defaults ()
        {
            PcKeymap map = new PcKeymap ();
            for (int i = 0; i < map.Keys.Length; i++)
                map.Keys[i].AddRange (DefaultKeys[i]);
            return map;
        }

        /// <summary>
        /// Parse and validate one document. <paramref name="canonical"/> turns a key name into its
        /// canonical form, or null for a key that cannot be bound. Unknown actions, bad or
        /// repeated keys and bad numbers come back as warnings; an action missing from the file
        /// keeps its default keys.
        /// </summary>
        public static PcKeymap FromJson (string json, Func<string, string> canonical, List<string> warnings)
        {
            Dictionary<string, object> root = PcJson.Parse (json) as Dictionary<string, object>;
            if (root == null)
                throw new FormatException ("the file must hold one JSON object { ... }");
            PcKeymap map = Defaults ();
            object value;
            if (root.TryGetValue ("attackMoveRadius", out value))
                map.AttackMoveRadius = Number (value, "attackMoveRadius", map.AttackMoveRadius, 0f, 20f, warnings);
            if (root.TryGetValue ("moveRepeatSeconds", out value))
                map.MoveRepeatSeconds = Number (value, "moveRepeatSeconds", map.MoveRepeatSeconds, 0.05f, 5f, warnings);
            if (!root.TryGetValue ("keys", out value))
                return map;
            Dictionary<string, object> keys = value as Dictionary<string, object>;
            if (keys == null)
            {
                warnings.Add ("\"keys\" must be an object (default bindings kept)");
                return map;
            }
            foreach (string name in keys.Keys)
                if (Array.IndexOf (Actions, name) < 0 && !name.StartsWith ("_", StringComparison.Ordinal))
                    warnings.Add ("unknown action \"" + name + "\" (ignored)");
            HashSet<string> used = new HashSet<string> (StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < Actions.Length; i++)
            {
                if (!keys.TryGetValue (Actions[i], out value))
                {
                    // A default key already taken by an earlier action in the file is not kept.
                    map.Keys[i].RemoveAll (k => !used.Add (k));
                    continue;
                }
                map.Keys[i].Clear ();
                List<object> list = value as List<object>;
                if (list == null)
                {
                    // A single key may be written without the brackets.
                    list = new List<object> ();
                    if (value != null)
                        list.Add (value);
                }
                foreach (object item in list)
                {
                    string key = item as string != null ? canonical (item as string) : null;
                    if (key == null)
                        warnings.Add ("\"" + Actions[i] + "\": " + (item as string ?? "a non-text value") + " is not a key that can be bound (ignored)");
                    else if (map.Keys[i].Count >= 2)
                        warnings.Add ("\"" + Actions[i] + "\": only two keys per action (" + key + " ignored)");
                    else if (!used.Add (key))
                        warnings.Add ("\"" + Actions[i] + "\": " + key + " is already bound to another action (ignored)");
                    else
                        map.Keys[i].Add (key);
                }
            }
            return map;
        }

        static float Number (object value, string name, float fallback, float min, float max, List<string> warnings)
        {
            if (!(value is double))
            {
                warnings.Add ("\"" + name + "\" must be a number (default kept)");
                return fallback;
            }
            double d = (double)value;
            if (d < min || d > max)
            {
                float clamped = (float)Math.Max (min, Math.Min (max, d));
                warnings.Add ("\"" + name + "\" = " + d.ToString (CultureInfo.InvariantCulture) + " is outside " +
                    min.ToString (CultureInfo.InvariantCulture) + ".." + max.ToString (CultureInfo.InvariantCulture) +
                    " (using " + clamped.ToString (CultureInfo.InvariantCulture) + ")");
                return clamped;
            }
            return (float)d;
        }

        /// <summary>The document, in the file's own ordering: the _help line first.</summary>
        public string ToJson ()
        {
            StringBuilder b = new StringBuilder ();
            b.Append ("{\n");
            b.Append ("  \"_help\": ").Append (PcJson.Quote (
                "PC key bindings: up to two Unity KeyCode names per action (e.g. \"Alpha1\", \"Q\", \"Space\"). " +
                "Mouse buttons and the wheel keep their functions. Delete the file for the defaults. " +
                "See port/PC_CONTROLS.md.")).Append (",\n");
            b.Append ("  \"version\": ").Append (CurrentVersion.ToString (CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"attackMoveRadius\": ").Append (AttackMoveRadius.ToString ("R", CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"moveRepeatSeconds\": ").Append (MoveRepeatSeconds.ToString ("R", CultureInfo.InvariantCulture)).Append (",\n");
            b.Append ("  \"keys\": {\n");
            for (int i = 0; i < Actions.Length; i++)
            {
                b.Append ("    ").Append (PcJson.Quote (Actions[i])).Append (": [");
                for (int k = 0; k < Keys[i].Count; k++)
                    b.Append (k > 0 ? ", " : "").Append (PcJson.Quote (Keys[i][k]));
                b.Append (i + 1 < Actions.Length ? "],\n" : "]\n");
            }
            b.Append ("  }\n");
            b.Append ("}\n");
            return b.ToString ();
        }

        /// <summary>
        /// The short label shown over a slot for an action: the primary key, with "Alpha" dropped
        /// so Alpha1 shows as 1; empty when the action has no key.
        /// </summary>
        public string Hint (int action)
        {
            if (action < 0 || action >= Keys.Length || Keys[action].Count == 0)
                return string.Empty;
            string key = Keys[action][0];
            if (key.StartsWith ("Alpha", StringComparison.Ordinal))
                return key.Substring (5);
            if (key.StartsWith ("Keypad", StringComparison.Ordinal) && key.Length == 7)
                return key.Substring (6);
            return key.Replace ("Arrow", "");
        }
    }
}
