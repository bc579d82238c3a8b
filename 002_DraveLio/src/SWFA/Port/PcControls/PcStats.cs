using System.Collections.Generic;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// The device's own playtest-facing counters (port/PC_CONTROLS.md, "Diagnostics for playtest
    /// reports"). Plain int fields, one per kind of player action.
    /// </summary>
    public sealed class PcStats
    {
        /// <summary>
        /// Fields are counted by their callers; nothing here resets or bounds them.
        /// </summary>
        public int CardStarts, CardDeploys, CardReserves, CardRefused, CardCancels;
        public int AbilityAims, AbilityReleases, AbilityInstant, AbilityCancels;
        public int Moves, MoveRepeats, Attacks, Dashes, LockToggles;
        public int PanFrames, DragPans, Zooms, Emotes;
        public int CancelKeyConsumed, RightClickCancels;
        public int Stops, AttackMoves, AttackMoveAttacks, AttackMoveEngages, AttackMoveCancels;
        /// <summary>Free-form notes for the report, in order.</summary>
        public readonly List<string> Notes = new List<string> ();
    }
}
