/*
 * Points the game's folders at a new directory through PlayerLoopHost.SetFolders and listens to
 * Unity's log while it lives. Dispose unsubscribes and deletes the directory, so a test that makes
 * one with using starts with empty folders and an empty Warnings list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Program.Tests.Port {
// A run's folders in a fresh temp directory (the game's Assets as dataPath), and the warnings logged meanwhile.
sealed class PortTemp : IDisposable {
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "tport-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Warnings = new List<string>();
    readonly Application.LogCallback onLog;

    public PortTemp() {
        PlayerLoopHost.SetFolders(Assets(), Dir, Path.Combine(Dir, "streaming"), Path.Combine(Dir, "cache"));
        // Plain Log messages are skipped, so Warnings holds only the other log types, each
        // prefixed with its LogType name, as in "Warning: ...". The lock guards against messages
        // arriving from other threads.
        onLog = (text, stack, type) => { if (type != LogType.Log) lock (Warnings) Warnings.Add(type + ": " + text); };
        Application.logMessageReceived += onLog;
    }

    public string File(string name) => Path.Combine(Dir, name);

    static string Assets() {
        // Walks up from the test binaries to the first folder that holds Program.sln and uses the
        // game's Assets folder beneath it.
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (System.IO.File.Exists(Path.Combine(d.FullName, "Program.sln"))) return Path.Combine(d.FullName, "002_DraveLio", "Assets");
        throw new DirectoryNotFoundException("Program.sln");
    }

    public void Dispose() {
        Application.logMessageReceived -= onLog;
        // A directory still in use is left behind instead of failing the test.
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
}
