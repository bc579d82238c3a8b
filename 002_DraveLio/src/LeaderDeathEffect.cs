/*
 * Holds the sprites of a leader death portrait; SetPortrait changes the face sprite and tints the
 * team sprite.
 */
using UnityEngine;

public class LeaderDeathEffect : MonoBehaviour {

    public UISprite bg;
    public UISprite team;
    public UISprite faceIcon;

	public void SetPortrait(string face, Color teamColor)
    {
        faceIcon.spriteName = face;
        team.color = teamColor;
    }
}
