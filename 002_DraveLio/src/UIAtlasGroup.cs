using UnityEngine;

/// <summary>
/// Sits on an atlas whose sprites are split over several atlases and lists them, so a sprite
/// name can be shown whichever atlas of the group holds it.
/// </summary>
public class UIAtlasGroup : MonoBehaviour
{
    public UIAtlas[] atlases;

    /// <summary>The atlas of the group that holds the sprite; null when none does.</summary>
    public UIAtlas Find(string spriteName)
    {
        if (atlases == null)
            return null;
        for (int i = 0; i < atlases.Length; i++)
        {
            if (atlases[i] != null && atlases[i].GetSprite(spriteName) != null)
                return atlases[i];
        }
        return null;
    }

    /// <summary>
    /// Shows the sprite by name, moving the UISprite to the group's atlas that holds it when its
    /// own atlas does not.
    /// </summary>
    public static void SetSpriteName(UISprite sprite, string spriteName)
    {
        if (sprite == null)
            return;
        UIAtlas atlas = sprite.atlas;
        if (atlas != null && !string.IsNullOrEmpty(spriteName) && atlas.GetSprite(spriteName) == null)
        {
            UIAtlasGroup group = atlas.GetComponent<UIAtlasGroup>();
            UIAtlas found = group != null ? group.Find(spriteName) : null;
            if (found != null)
                sprite.atlas = found;
        }
        sprite.spriteName = spriteName;
    }
}
