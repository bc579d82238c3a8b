namespace DraveLio
{
    /// <summary>
    /// One choice offered when a channel account is already tied to another player: what to do
    /// with the two (ChannelConnectOptionType) and the player id it concerns.
    /// </summary>
    public class ChannelConnectOption
    {
        private ChannelConnectOptionType type;
        private string playerId;

        public ChannelConnectOptionType Type { get { return type; } }
        public string PlayerID { get { return playerId; } }

        public ChannelConnectOption(ChannelConnectOptionType type, string playerId)
        {
            this.type = type;
            this.playerId = playerId;
        }

        public override string ToString()
        {
            return "[ChannelConnectOption] type(" + type + "), playerId(" + playerId + ")";
        }
    }
}
