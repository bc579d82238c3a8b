using System.Collections;
using UnityEngine;

/// <summary>
/// Polls the party information once a second while the player is idle in the
/// menus, so it costs nothing during a match or without parties switched on.
/// Until the room is open it only asks every five seconds.
/// </summary>
public class TeamPlayAgent : MonoBehaviour
{
    /// <summary>
    /// How long an answer may take before the request is given up, so that a
    /// request the server dropped cannot block the poll.
    /// </summary>
    public const float STALE_SECONDS = 45f;

    private bool requesting;

    private float requestedAt;

    /// <summary>
    /// Identifies the latest request, so an answer to an abandoned one cannot
    /// unblock a later request.
    /// </summary>
    private int ticket;

    /// <summary>
    /// Forgets any request, so the next poll asks again.
    /// </summary>
    public void Restart()
    {
        ticket++;

        requesting = false;
    }

    private IEnumerator Start()
    {
        float waited = 0f;

        while (true)
        {
            // Real-time seconds, so the poll keeps its pace whatever the game's time scale is.
            yield return new WaitForSecondsRealtime(1f);

            waited += 1f;

            // While the room is closed, four ticks in five are skipped, so it asks at most every
            // five seconds. Once the room is open, every tick goes on.
            bool waiting = !TeamPlay.RoomOpen && waited < 5f;

            if (waiting)
                continue;

            // The count resets only when a tick goes past the wait, whether or not a request
            // follows.
            waited = 0f;

            /// Forget an answer that never came.
            if (requesting && Time.realtimeSinceStartup - requestedAt > STALE_SECONDS)
                Restart();

            if (requesting)
                continue;

            if (!TeamPlay.PartiesOn)
                continue;

            if (!TeamPlay.IsInMenus())
                continue;

            requesting = true;
            requestedAt = Time.realtimeSinceStartup;

            // The ticket is bumped here and in Restart, so the callback compares against whichever
            // request is now the latest.
            int mine = ++ticket;

            TeamPlay.RequestInfo(_info =>
            {
                /// Only the latest request clears the flag.
                if (mine == ticket)
                    requesting = false;

                // Every answer is still passed on, even one from a request that was abandoned.
                TeamPlay.OnPolled(_info);
            });
        }
    }
}
