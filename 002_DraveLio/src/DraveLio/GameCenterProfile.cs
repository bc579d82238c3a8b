/*
 * Read-only profile record built by the callback handlers from playerId, gameCenterId and
 * nickname; its two load methods ask the current game center implementation for the images, and
 * results arrive only through the passed delegate.
 */
namespace DraveLio
{
    public class GameCenterProfile
    {
        private string playerId;
        private string gameCenterId;
        private string nickname;
        private UnityEngine.Texture2D profileImage;
        private UnityEngine.Texture2D profileThumbnailImage;

        public string PlayerID { get { return playerId; } }
        public string GameCenterID { get { return gameCenterId; } }
        public string Nickname { get { return nickname; } }

        public GameCenterProfile (string playerId, string gameCenterId, string nickname)
        {
            this.playerId = playerId;
            this.gameCenterId = gameCenterId;
            this.nickname = nickname;
        }

        public override string ToString()
        {
            return "[GameCenterProfile] PlayerId(" + playerId + "), GameCenterId(" + gameCenterId + "), nickname(" + nickname + ")";
        }

        public delegate void LoadProfileImageDelegate (Result result, UnityEngine.Texture2D profileImage);
        public void LoadProfileImage(LoadProfileImageDelegate callback)
        {
            Log.Debug("[GameCenterProfile] LoadProfileImage");
            // Passes gameCenterId, not playerId, as the lookup key; the loaded texture is handed
            // to the callback and not kept on this profile.
            GameCenter.GameCenterImpl.LoadProfileImage (gameCenterId, callback);
        }

        public delegate void LoadProfileThumbnailImageDelegate (Result result, UnityEngine.Texture2D profileThumbnailImage);
        public void LoadProfileThumbnailImage(LoadProfileThumbnailImageDelegate callback)
        {
            Log.Debug("[GameCenterProfile] LoadProfileThumbnailImage");
            // Same routing as LoadProfileImage, through the implementation's thumbnail method.
            GameCenter.GameCenterImpl.LoadProfileThumbnailImage (gameCenterId, callback);
        }
    }
}
