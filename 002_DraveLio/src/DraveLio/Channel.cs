namespace DraveLio
{
    /// <summary>
    /// The channels a player can be signed in with, as the game's ChannelEnum. Gpm is Google Play
    /// (games) sign-in.
    /// </summary>
    public class Channel
    {
        public const ChannelEnum GUEST = ChannelEnum.Guest;
        public const ChannelEnum Gpm = ChannelEnum.Google;
    }
}
