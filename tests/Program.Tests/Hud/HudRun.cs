using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GalacticHUD;
using UnityEngine;

namespace Program.Tests.Hud {
// The HUD editor keeps its work in private members; these reach them as the editor's own buttons do.
static class HudRun {
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static string ConfigDir => Path.Combine(Application.persistentDataPath, "CustomHUD");
    public static string ConfigFile => Path.Combine(ConfigDir, "CustomHud.cfg");

    // A HUD editor woken as the game's own (Awake reads CustomHud.cfg); no frames are stepped for it.
    public static GalacticHUDPlugin New() => new GameObject("hud under test").AddComponent<GalacticHUDPlugin>();

    public static void Drop(GalacticHUDPlugin hud) => UnityEngine.Object.DestroyImmediate(hud.gameObject);

    // The one the game installed (Boot / MainSystem.Awake).
    public static GalacticHUDPlugin Installed => (GalacticHUDPlugin)typeof(GalacticHUDPlugin).GetField("instance", All).GetValue(null);

    public static object Call(object o, string name, params object[] args) {
        MethodInfo m = o.GetType().GetMethod(name, All, null, args.Select(a => a.GetType()).ToArray(), null);
        try { return m.Invoke(o, args); } catch (TargetInvocationException e) { throw e.InnerException; }
    }

    public static object Get(object o, string name) {
        FieldInfo f = o.GetType().GetField(name, All);
        if (f != null) return f.GetValue(o);
        return o.GetType().GetProperty(name, All).GetValue(o);
    }

    public static void Set(object o, string name, object value) => o.GetType().GetField(name, All).SetValue(o, value);

    public static object Part(GalacticHUDPlugin hud, string id) => Call(hud, "FindPart", id);

    public static float F(object o, string name) => Convert.ToSingle(Get(o, name));

    // The value a part's or child's ConfigEntry holds now.
    public static object Setting(object o, string entry) => Get(Get(o, entry), "Value");

    public static void Select(GalacticHUDPlugin hud, string id) {
        var parts = (System.Collections.IList)Get(hud, "_parts");
        Call(hud, "SelectPart", parts.IndexOf(Part(hud, id)));
    }
}
}
