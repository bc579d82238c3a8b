/*
 * Shows a ping icon by turning the ping into an estimated frame rate capped at 30, then picking
 * one of four sprite names from that rate.
 */
using UnityEngine;

public class NetworkState : MonoBehaviour
{
    public UISprite ping_sprite;
    public string[] ping_sprite_name;

    public int GetFrameRateForPing(double ping)
    {
        return Mathf.Min((int)((0.1f / ping) * 30), 30);
    }

    public void Update_Ping(double ping)
    {
        int framerate = GetFrameRateForPing(ping);

        int spritIdx = ping_sprite_name.Length;
        // E.g. ping 0.2 gives 15 and sprite 1, and ping 0.5 gives 6 and sprite 3; the clamp keeps
        // the index inside a shorter name array.
        spritIdx = framerate == 30 ? 0 : (framerate >= 10 ? 1 : (framerate < 7 ? 3 : 2)); 
        spritIdx = Mathf.Clamp(spritIdx, 0, ping_sprite_name.Length - 1);
        ping_sprite.spriteName = ping_sprite_name[spritIdx];
    }
}
