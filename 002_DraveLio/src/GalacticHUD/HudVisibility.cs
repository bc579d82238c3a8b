namespace GalacticHUD {
    /// <summary>
    /// Values of a HUD part's Visibility setting: 0 shown, 1 transparent, 2 hidden.
    /// </summary>
    public static class HudVisibility {
        public const int Default = 0;
        public const int Hidden = 2;
    }

    /// <summary>
    /// The same Visibility values as the energy ring reads them.
    /// </summary>
    public static class Vis {
        public const int Always = 0;
        public const int Faded = 1;
    }
}
