using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SWFA.Port
{
    /// <summary>
    /// Picks the local replays for the battle log's Open File tab. The player build has no native
    /// file dialog, so picking reads the replay folder (persistentDataPath/replays, made on first
    /// use): every .zrpl package and raw .rpl recording in it is previewed and the readable ones
    /// join Files, the list ZrplPlayback plays from. A file that fails its checks is skipped with
    /// a log line.
    /// </summary>
    public static class ReplayFilePicker
    {
        public static readonly OpenedReplayList Files = new OpenedReplayList();

        /// <summary>Raised when Busy or Files change.</summary>
        public static event Action Changed;

        /// <summary>True while a pick is reading files.</summary>
        public static bool Busy { get; private set; }

        private static string Folder { get { return Path.Combine(Application.persistentDataPath, "replays"); } }

        /// <summary>
        /// Starts a pick; a second call while one runs is ignored. Files are read one per frame so
        /// the menu keeps drawing.
        /// </summary>
        public static void Open()
        {
            if (Busy) return;
            Busy = true;
            Raise();
            MainSystem.RunSystemCoroutine(Pick(), null);
        }

        private static IEnumerator Pick()
        {
            List<ZrplPreview> batch = new List<ZrplPreview>();
            string[] paths = List();
            foreach (string path in paths)
            {
                ZrplPreview preview = Preview(path);
                if (preview != null) batch.Add(preview);
                yield return null;
            }
            Debug.Log("[ZRPL picker] " + batch.Count + " of " + paths.Length + " replay files read from " + Folder, null, LogFilter.SYSTEM);
            Files.Add(batch);
            Busy = false;
            Raise();
        }

        private static string[] List()
        {
            try
            {
                Directory.CreateDirectory(Folder);
                List<string> paths = new List<string>();
                foreach (string path in Directory.GetFiles(Folder))
                    if (path.EndsWith(".zrpl", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".rpl", StringComparison.OrdinalIgnoreCase))
                        paths.Add(path);
                paths.Sort(StringComparer.Ordinal);
                return paths.ToArray();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[ZRPL picker] " + Folder + ": " + ex.Message, null, LogFilter.SYSTEM);
                return new string[0];
            }
        }

        private static ZrplPreview Preview(string path)
        {
            try { return ZrplPreview.Read(path); }
            catch (Exception ex)
            {
                Debug.LogWarning("[ZRPL picker] skipped " + Path.GetFileName(path) + ": " + ex.Message, null, LogFilter.SYSTEM);
                return null;
            }
        }

        private static void Raise()
        {
            Action changed = Changed;
            if (changed != null) changed();
        }
    }
}
