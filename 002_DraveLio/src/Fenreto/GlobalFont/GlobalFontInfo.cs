/*
 * Serializable record pairing a language key with the Font and the font prefab GameObject used for
 * it.
 */
using UnityEngine;
using System;
using Fenreto.Utilities;

namespace Fenreto.GlobalFont
{
    [Serializable]
    public class GlobalFontInfo
    {
        public string language;
        public Font font;
        public GameObject fontPrefab;
    }
} // namespace Fenreto.GlobalFont
