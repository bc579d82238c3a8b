/*
 * Gives the game one Session object over the loaded ISession implementation, with the delegate
 * types that sign-in and channel calls answer through. A Result's code of 0 marks success.
 * DraveLioDK drives it: CreateSession, SignIn, ConnectToChannel, then SelectChannelConnectOption
 * when a channel account already belongs to another player.
 */
using System.Collections.Generic;
using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// The player's session with the platform. One instance, made on first use around the loaded
    /// ISession; each member logs and forwards.
    /// </summary>
    public class Session
    {
        public delegate void ChannelSignInDelegate(Result result);
        public delegate void SignInDelegate(Result result);
        /// <summary>
        /// On failure the list carries the options for a channel account already tied to another
        /// player. DraveLioDK picks the LoadChannelConnection entry and passes it to
        /// SelectChannelConnectOption.
        /// </summary>
        public delegate void ConnectToChannelDelegate(Result result, List<ChannelConnectOption> channelConnectOptionList);
        public delegate void SelectChannelConnectOptionDelegate(Result result);
        public delegate void DisconnectFromChannelDelegate(Result result);
        public delegate void IssueOTPDelegate(Result result, string otp, string expireTime);
        public delegate void RequestOTPInfoDelegate(Result result, string playerId, string expireTime);
        public delegate void CopyPlayerIdWithOTPDelegate(Result result, string playerId);

        private static Session instance;
        /// <summary>
        /// This reference is never null, because GetInstance only builds a Session once an
        /// implementation has loaded.
        /// </summary>
        private ISession session;

        /// <summary>
        /// The constructor is private, so GetInstance is the only way to get a Session.
        /// </summary>
        private Session(ISession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Null when no session implementation can be loaded.
        /// </summary>
        public static Session GetInstance()
        {
            if (instance == null)
            {
                ISession impl = ClassLoader.GetTargetClass("Session") as ISession;
                // When loading fails, no instance is cached, so a later GetInstance call tries
                // ClassLoader again.
                if (impl != null)
                {
                    instance = new Session(impl);
                }
            }
            return instance;
        }

        public bool CreateSession()
        {
            Log.Debug("[Session] CreateSession");
            // DraveLioDK treats a false return as failure and shows the retry popup.
            return session.CreateSession();
        }

        public void SignIn(SignInDelegate callback)
        {
            Log.Debug("[Session] SignIn");
            session.SignIn(callback);
        }

        public void ConnectToChannel(int channelCode, ConnectToChannelDelegate callback)
        {
            Log.Debug("[Session] ConnectToChannel: " + channelCode);
            session.ConnectToChannel(channelCode, callback);
        }

        public void SelectChannelConnectOption(ChannelConnectOption option, SelectChannelConnectOptionDelegate callback)
        {
            Log.Debug("[Session] SelectChannelConnectOption: " + option);
            session.SelectChannelConnectOption(option, callback);
        }

        public void DisconnectFromChannel(int channelCode, DisconnectFromChannelDelegate callback)
        {
            Log.Debug("[Session] DisconnectFromChannel: " + channelCode);
            session.DisconnectFromChannel(channelCode, callback);
        }

        /// <summary>
        /// These getters read straight from the implementation on each call and keep no copy here.
        /// </summary>
        public string GetPlayerID() { return session.GetPlayerId(); }
        public string GetRegion() { return session.GetRegion(); }
        public string GetCountryCode() { return session.GetCountryCode(); }
        /// <summary>
        /// DraveLioDK.IsChannelConnected reads a null id from this getter as not connected.
        /// </summary>
        public string GetChannelID(int channelCode) { return session.GetChannelId(channelCode); }
    }
}
