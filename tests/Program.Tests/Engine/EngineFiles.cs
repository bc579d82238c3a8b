using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Program.Tests.Engine {
// The ARM libraries the engine tests run, found from the folder that holds Program.sln:
// the battle library stand-in the build puts into the game's Resources, and enginetest.so beside
// these tests (both built by build.sh).
static class EngineFiles {
    public static readonly string Root = FindRoot(AppContext.BaseDirectory) ?? FindRoot(SourceDir());

    public static string BattleLibraryPath => Path.Combine(Root, "002_DraveLio", "Assets", "Resources", "swfa_engine.bytes");

    public static byte[] TestLibrary() => File.ReadAllBytes(Path.Combine(Root, "tests", "Program.Tests", "Engine", "enginetest.so"));

    static string FindRoot(string from) {
        for (var d = new DirectoryInfo(from); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Program.sln"))) return d.FullName;
        return null;
    }

    // A test build kept outside the repository still finds it from where this file stands.
    static string SourceDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);
}
}
