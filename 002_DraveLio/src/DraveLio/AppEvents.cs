using System.Collections.Generic;

namespace DraveLio
{
    /// <summary>
    /// The answers of IAppEvents: a deep link opened the app, or a reward was granted from
    /// outside the game.
    /// </summary>
    public class AppEvents
    {
        public delegate void DeepLinkDelegate(string deepLink);
        public delegate void RewardDelegate(Dictionary<string, object> reward);
    }
}
