/*
 * Holds one game world's push consent, set only in the constructor and read through getters.
 * Push.GetWorldsAllowPushNotificationDelegate delivers a list of these.
 */
namespace DraveLio
{
    /// <summary>
    /// Push consent of one game world: the world id and its three settings.
    /// </summary>
    public class WorldAllowPushNotification
    {
        private string world;
        private AllowPushNotification notice;
        private AllowPushNotification game;
        private AllowPushNotification nightNotice;

        public string World { get { return world; } }
        public AllowPushNotification Notice { get { return notice; } }
        public AllowPushNotification Game { get { return game; } }
        public AllowPushNotification NightNotice { get { return nightNotice; } }

        /// <summary>
        /// Values are stored exactly as given, with no check on world being null or empty.
        /// </summary>
        public WorldAllowPushNotification(string world, AllowPushNotification notice, AllowPushNotification game, AllowPushNotification nightNotice)
        {
            this.world = world;
            this.notice = notice;
            this.game = game;
            this.nightNotice = nightNotice;
        }
    }
}
