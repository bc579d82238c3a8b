/*
 * Turns the caller's typed delegates into generic CallbackManager handlers: each Set method wraps
 * one delegate in a closure, registers it with CallbackManager.AddHandler and returns the number
 * that call gives back. When a response message is later dispatched to the handler, the closure
 * logs it, reads the Result and any payload fields from the CallbackMessage, converts them into
 * profiles, lists, an enum value or textures, and then invokes the wrapped delegate. A null
 * delegate registers nothing and yields 0. The two image handlers also read the image file named
 * in the message from Unity's temporary cache directory.
 */
using System.Collections;
using System.Collections.Generic;
using DraveLio.Internal;

namespace DraveLio
{
    public class GameCenterCallback
    {
        /// <summary>
        /// The handler builds at most one profile; the delegate receives null for it when the
        /// message has no profile dictionary, while the Result is passed through either way.
        /// </summary>
        public int SetRequestMyProfileCallback (GameCenter.RequestMyProfileDelegate callback)
        {
            if (callback == null)
            {
                return 0;
            }

            CallbackManager.OnResponse handler = delegate(CallbackMessage message)
            {
                Log.Debug("[GameCenterCallback] RequestMyProfileCallback: " + message);
                Result result = message.GetResult ();

                // The lookup key must match the message's field name exactly as written; a missing
                // dictionary leaves the profile null.
                IDictionary gameCeterProfileDict = message.GetDictionary ("gameCeterProfile");
                GameCenterProfile gameCenterProfile = null;
                if (gameCeterProfileDict != null)
                {
                    string playerId = gameCeterProfileDict.GetString ("playerId");
                    string gameCenterId = gameCeterProfileDict.GetString ("gameCenterId");
                    string nickname = gameCeterProfileDict.GetString ("nickname");
                    gameCenterProfile = new GameCenterProfile (playerId, gameCenterId, nickname);
                }

                if (callback != null)
                {
                    callback (result, gameCenterProfile);
                }
            };

            return CallbackManager.AddHandler (handler);
        }

        public int SetRequestFriendsCallback (GameCenter.RequestFriendsDelegate callback)
        {
            if (callback == null)
            {
                return 0;
            }

            CallbackManager.OnResponse handler = delegate(CallbackMessage message)
            {
                Log.Debug("[GameCenterCallback] RequestFriendsCallback: " + message);
                Result result = message.GetResult ();

                // A list missing from the message stays null rather than becoming empty, so the
                // delegate receives null, which differs from an empty list that was sent.
                IList appFriendProfileListList = message.GetList ("appFriendProfileList");
                List<GameCenterProfile> appFriendProfileList = null;
                if (appFriendProfileListList != null)
                {
                    appFriendProfileList = new List<GameCenterProfile> ();
                    // The foreach casts each element to IDictionary, so an element of any other
                    // type throws InvalidCastException inside the handler; each dictionary yields
                    // one profile, in the original order.
                    foreach (IDictionary item in appFriendProfileListList)
                    {
                        string playerId = item.GetString ("playerId");
                        string gameCenterId = item.GetString ("gameCenterId");
                        string nickname = item.GetString ("nickname");
                        appFriendProfileList.Add (new GameCenterProfile (playerId, gameCenterId, nickname));
                    }
                }

                // Same conversion as the app-friend list, applied independently, so one list can
                // be null while the other is filled.
                IList nonAppFriendProfileListList = message.GetList ("nonAppFriendProfileList");
                List<GameCenterProfile> nonAppFriendProfileList = null;
                if (nonAppFriendProfileListList != null)
                {
                    nonAppFriendProfileList = new List<GameCenterProfile> ();
                    foreach (IDictionary item in nonAppFriendProfileListList)
                    {
                        string playerId = item.GetString ("playerId");
                        string gameCenterId = item.GetString ("gameCenterId");
                        string nickname = item.GetString ("nickname");
                        nonAppFriendProfileList.Add (new GameCenterProfile (playerId, gameCenterId, nickname));
                    }
                }

                if (callback != null)
                {
                    callback (result, appFriendProfileList, nonAppFriendProfileList);
                }
            };

            return CallbackManager.AddHandler (handler);
        }

        /// <summary>
        /// Only the Result is forwarded; this handler reads no further payload from the message.
        /// </summary>
        public int SetAuthenticateCallback (GameCenter.AuthenticateDelegate callback)
        {
            if (callback == null)
            {
                return 0;
            }

            CallbackManager.OnResponse handler = delegate(CallbackMessage message)
            {
                Log.Debug("[GameCenterCallback] AuthenticateCallback: " + message);
                Result result = message.GetResult ();

                if (callback != null)
                {
                    callback (result);
                }
            };

            return CallbackManager.AddHandler (handler);
        }

        public int SetObserveAuthStatusCallback (GameCenter.ObserveAuthStatusDelegate callback)
        {
            if (callback == null)
            {
                return 0;
            }

            CallbackManager.OnResponse handler = delegate(CallbackMessage message)
            {
                Log.Debug("[GameCenterCallback] ObserveAuthStatusCallback: " + message);
                // The integer is cast to the enum without a range check, so a value outside
                // GameCenterAuthStatus still reaches the delegate as that raw number.
                GameCenterAuthStatus authStatus = (GameCenterAuthStatus)message.GetInt ("authStatus");

                if (callback != null)
                {
                    callback (authStatus);
                }
            };

            return CallbackManager.AddHandler (handler);
        }

        public int SetLoadProfileImageCallback (GameCenterProfile.LoadProfileImageDelegate callback)
        {
            if (callback == null)
            {
                return 0;
            }

            CallbackManager.OnResponse handler = delegate(CallbackMessage message)
            {
                Log.Debug("[GameCenterCallback] LoadProfileImageCallback: " + message);
                Result result = message.GetResult ();

                // load texture from file
                string imageFileName = message.GetString ("imageFileName");
                // Width and height only size the new texture before decoding; LoadImage then
                // resizes it to the decoded image, so a message saying 1x1 with a 64x64 PNG file
                // still yields a 64x64 texture.
                int imageWidth = message.GetInt ("imageWidth");
                int imageHeight = message.GetInt ("imageHeight");

                UnityEngine.Texture2D profileImage = null;

                if (imageFileName != null)
                {
                    // The file is looked up by name under Application.temporaryCachePath, so a
                    // name "a.png" becomes that path plus "/a.png"; a missing name or missing file
                    // leaves the image null, but the delegate is still called with the Result.
                    string path = UnityEngine.Application.temporaryCachePath + "/" + imageFileName;

                    if (System.IO.File.Exists (path))
                    {
                        byte[] fileData = System.IO.File.ReadAllBytes (path);
                        profileImage = new UnityEngine.Texture2D (imageWidth, imageHeight);
                        // LoadImage's return value only decides the log line; when decoding fails,
                        // the created texture is still handed to the delegate.
                        if (UnityEngine.ImageConversion.LoadImage (profileImage, fileData))
                        {
                            Log.Debug("Texture load success!");
                        }
                    }
                }

                if (callback != null)
                {
                    callback (result, profileImage);
                }
            };

            return CallbackManager.AddHandler (handler);
        }

        public int SetLoadProfileThumbnailImageCallback (GameCenterProfile.LoadProfileThumbnailImageDelegate callback)
        {
            if (callback == null)
            {
                return 0;
            }

            CallbackManager.OnResponse handler = delegate(CallbackMessage message)
            {
                Log.Debug("[GameCenterCallback] LoadProfileThumbnailImageCallback: " + message);
                // Same steps as the full-size image handler, differing only in the delegate type
                // it invokes.
                Result result = message.GetResult ();

                // load texture from file
                string imageFileName = message.GetString ("imageFileName");
                int imageWidth = message.GetInt ("imageWidth");
                int imageHeight = message.GetInt ("imageHeight");

                UnityEngine.Texture2D profileThumbnailImage = null;

                if (imageFileName != null)
                {
                    string path = UnityEngine.Application.temporaryCachePath + "/" + imageFileName;

                    if (System.IO.File.Exists (path))
                    {
                        byte[] fileData = System.IO.File.ReadAllBytes (path);
                        profileThumbnailImage = new UnityEngine.Texture2D (imageWidth, imageHeight);
                        if (UnityEngine.ImageConversion.LoadImage (profileThumbnailImage, fileData))
                        {
                            Log.Debug("Texture load success!");
                        }
                    }
                }

                if (callback != null)
                {
                    callback (result, profileThumbnailImage);
                }
            };

            return CallbackManager.AddHandler (handler);
        }
    }
}
