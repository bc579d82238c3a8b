using System;
using System.Collections.Generic;

namespace SWFA.Port.PcControls
{
    /// <summary>One rival as the detector sees it.</summary>
    public struct PcEnemy
    {
        public int Id;
        public float X, Z;

        public PcEnemy(int id, float x, float z)
        {
            Id = id;
            X = x;
            Z = z;
        }
    }

    /// <summary>
    /// Attack-move in the shape RTS players know (port/PC_CONTROLS.md, "Attack-move"):
    /// press A, click a ground point, and your units walk there fighting -- an enemy that
    /// comes within range on the way is attacked, and the walk resumes once it is gone.
    ///
    /// The detector only decides; the caller issues the orders it asks for.
    /// </summary>
    public sealed class PcAttackMove
    {
        public enum Phase
        {
            Idle,
            /// <summary>A is pressed; the next ground click is the destination.</summary>
            Armed,
            /// <summary>The walk to the destination.</summary>
            Moving,
            /// <summary>Attack orders on an enemy in range, until it is gone or out of leash.</summary>
            Engaging,
        }

        /// <summary>What the detector asks of the caller this call.</summary>
        public enum Order
        {
            None,
            /// <summary>A walk order to DestX/DestZ.</summary>
            MoveTo,
            /// <summary>An attack order on TargetId.</summary>
            Attack,
        }

        public Phase State { get; private set; }
        /// <summary>The destination of the move.</summary>
        public float DestX { get; private set; }
        public float DestZ { get; private set; }
        /// <summary>The enemy an Attack order is on; -1 otherwise.</summary>
        public int TargetId { get; private set; }
        /// <summary>How many times an enemy was taken on during a move.</summary>
        public int Engagements { get; private set; }
        /// <summary>Acquisition range (world units).</summary>
        public float AcquireRange = 4f;
        /// <summary>Drop the target (and resume) beyond this.</summary>
        public float LeashRange = 6f;
        /// <summary>Destination arrival radius.</summary>
        public float ArriveRadius = 1.2f;
        /// <summary>The rate limit on every issued order.</summary>
        public float CommandInterval = 0.4f;
        /// <summary>How long the walk may make no progress before the move is issued again.</summary>
        public float StuckSeconds = 1.5f;

        float progressTime;
        float progressDistance;
        /// <summary>
        /// Starts far in the past so the first order is never held back by CommandInterval.
        /// </summary>
        float lastCommand = -1000f;

        public PcAttackMove ()
        {
            TargetId = -1;
        }

        public bool Active { get { return State != Phase.Idle; } }

        /// <summary>The attack-move key: arms the mode from any state.</summary>
        public void Arm ()
        {
            State = Phase.Armed;
            TargetId = -1;
        }

        public void Cancel ()
        {
            State = Phase.Idle;
            TargetId = -1;
        }

        /// <summary>The ground click while armed: returns the order to issue now.</summary>
        public Order Start (float now, int enemyNearCursor, float x, float z)
        {
            // Even a plain attack counts toward the rate limit, so the next order waits
            // CommandInterval.
            lastCommand = now;
            if (enemyNearCursor >= 0)
            {
                // Clicked straight onto an enemy: a plain attack on that unit.
                State = Phase.Idle;
                TargetId = enemyNearCursor;
                return Order.Attack;
            }
            State = Phase.Moving;
            DestX = x;
            DestZ = z;
            TargetId = -1;
            progressTime = now;
            // Any first distance counts as progress, so the stuck timer starts from the first real
            // reading.
            progressDistance = float.MaxValue;
            return Order.MoveTo;
        }

        /// <summary>One frame with an enemy list (<paramref name="enemies"/> may be null).</summary>
        public Order Tick (float now, float leaderX, float leaderZ, IList<PcEnemy> enemies)
        {
            if (State == Phase.Moving)
            {
                float homeDist = Distance (leaderX, leaderZ, DestX, DestZ);
                // Arrival is checked before enemies, so a unit at the destination stops rather
                // than chasing.
                if (homeDist <= ArriveRadius)
                {
                    State = Phase.Idle;
                    return Order.None;
                }
                int near = Nearest (enemies, leaderX, leaderZ, AcquireRange);
                if (near >= 0)
                {
                    // While rate-limited the state stays Moving and the same enemy is looked for
                    // again next frame.
                    if (now - lastCommand < CommandInterval)
                        return Order.None;
                    State = Phase.Engaging;
                    TargetId = near;
                    lastCommand = now;
                    Engagements++;
                    return Order.Attack;
                }
                // Stuck = the walk stopped making progress. Re-issuing is cheap and is
                // never wrong: the order is the latest point, not a promise to arrive.
                if (homeDist < progressDistance - 0.3f)
                {
                    progressDistance = homeDist;
                    progressTime = now;
                }
                else if (now - progressTime >= StuckSeconds && now - lastCommand >= CommandInterval)
                {
                    progressTime = now;
                    lastCommand = now;
                    return Order.MoveTo;
                }
                return Order.None;
            }
            if (State == Phase.Engaging)
            {
                bool alive = false;
                if (enemies != null)
                    foreach (PcEnemy e in enemies)
                        if (e.Id == TargetId && Distance (leaderX, leaderZ, e.X, e.Z) <= LeashRange)
                        {
                            alive = true;
                            break;
                        }
                if (alive)
                    return Order.None;
                // The target fell out of the list or out of leash: once the interval has
                // passed, take on the next enemy in range or resume the walk.
                if (now - lastCommand < CommandInterval)
                    return Order.None;
                lastCommand = now;
                int next = Nearest (enemies, leaderX, leaderZ, AcquireRange);
                if (next >= 0)
                {
                    TargetId = next;
                    Engagements++;
                    return Order.Attack;
                }
                State = Phase.Moving;
                TargetId = -1;
                progressTime = now;
                // The walk resumes with a fresh progress baseline so time spent fighting does not
                // count as stuck.
                progressDistance = float.MaxValue;
                return Order.MoveTo;
            }
            return Order.None;
        }

        /// <summary>The nearest enemy to a point within range, or -1 (ties keep the last).</summary>
        public static int Nearest (IList<PcEnemy> enemies, float x, float z, float range)
        {
            int best = -1;
            // Starting at range with <= keeps an enemy exactly at the range, and equal distances
            // let a later one win.
            float bestDistance = range;
            if (enemies != null)
                foreach (PcEnemy e in enemies)
                {
                    float d = Distance (x, z, e.X, e.Z);
                    if (d <= bestDistance)
                    {
                        best = e.Id;
                        bestDistance = d;
                    }
                }
            return best;
        }

        static float Distance (float ax, float az, float bx, float bz)
        {
            float dx = ax - bx, dz = az - bz;
            return (float)Math.Sqrt (dx * dx + dz * dz);
        }
    }
}
