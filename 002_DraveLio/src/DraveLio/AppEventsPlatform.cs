namespace DraveLio
{
    /// <summary>
    ///   Platform IAppEvents implementation. The delegate setters do nothing.
    /// </summary>
    public class AppEventsPlatform : IAppEvents
    {
        /// <summary>
        /// Neither setter keeps its delegate, so nothing is ever called back.
        /// </summary>
        public void SetDeepLinkDelegate(AppEvents.DeepLinkDelegate callback)
        {
        }

        public void SetRewardDelegate(AppEvents.RewardDelegate callback)
        {
        }
    }
}
