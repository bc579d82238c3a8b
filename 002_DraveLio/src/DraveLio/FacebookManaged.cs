/*
 * Stands in for every Facebook operation with a fixed failure. Each request-style method queues a
 * closure through ManagedSdk.Later that, when a callback is given, passes it the Result from
 * NotAvailable and null for any data argument. VERSION is a constant and AddPermissions has no
 * effect. No state is kept, so calls can come in any order and be repeated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraveLio
{
    /// <summary>
    ///   IFacebook implementation. Facebook login/share/friend flows are not
    ///   available; every operation reports a failure result so callers can
    ///   fall back gracefully.
    /// </summary>
    public class FacebookManaged : IFacebook
    {
        private static Result NotAvailable()
        {
            return ManagedSdk.Fail(196609, 0, "Facebook is not available");
        }

        public string VERSION
        {
            get { return "0.0.0.0000"; }
        }

        public void RequestMyProfile(Facebook.RequestMyProfileDelegate callback)
        {
            // The callback runs inside the closure given to ManagedSdk.Later, not directly in this
            // method. The null check is inside the closure, so a null callback makes the queued
            // work do nothing.
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable(), null);
            });
        }

        public void RequestFriends(Facebook.RequestFriendsDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable(), null);
            });
        }

        public void InviteFriends(string message, string title, Facebook.InviteFriendsDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable(), null);
            });
        }

        public void RequestInviters(Facebook.RequestInvitersDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable(), null);
            });
        }

        /// <summary>
        /// facebookIdList is never read. This callback takes only the Result, so there is no null
        /// data argument as in the request methods.
        /// </summary>
        public void DeleteInviters(List<string> facebookIdList, Facebook.DeleteInvitersDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable());
            });
        }

        public void PostPhoto(string message, Texture2D texture, Facebook.PostPhotoDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable());
            });
        }

        public void PostStatusUpdate(string message, string name, string picture, string link, string caption, string description, Facebook.PostStatusUpdateDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable());
            });
        }

        /// <summary>
        /// Like the other PostStatusUpdate overload, this ignores every content argument, extras
        /// included, and ends in the same failure callback.
        /// </summary>
        public void PostStatusUpdate(string name, string picture, string link, string caption, string description, Dictionary<string, string> extras, Facebook.PostStatusUpdateDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable());
            });
        }

        public void AddPermissions(List<string> permissions)
        {
        }

        public void RequestProfiles(List<string> profiles, Facebook.RequestProfilesDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable(), null);
            });
        }
    }
}
