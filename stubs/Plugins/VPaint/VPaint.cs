// Stand-in for VPaint (Valkyrie.VPaint), the vertex painting asset: the stored paint data the game's scene components
// hold. Nothing is painted. (The asset's identifier, enums and progress structs are in the game's source.)
using UnityEngine;

public class VPaintStorageCache : ScriptableObject { }

public class VPaintGroup : ScriptableObject { }

namespace Valkyrie.VPaint
{
    public class VPaintLayer { }
}
