namespace DraveLio
{
    /// <summary>
    ///   IAppEvents implementation. Deep links and reward popups are not delivered
    ///   in the managed build; the delegate setters are retained for API parity.
    /// </summary>
    public class AppEventsManaged : IAppEvents
    {
        /// <summary>
        /// The delegate is dropped, so no deep-link or reward callback ever fires from this class.
        /// </summary>
        public void SetDeepLinkDelegate(AppEvents.DeepLinkDelegate callback)
        {
        }

        public void SetRewardDelegate(AppEvents.RewardDelegate callback)
        {
        }
    }
}
