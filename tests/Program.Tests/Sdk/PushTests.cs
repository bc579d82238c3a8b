/*
 * Sets the three push switches through DraveLioDK and reads them back three ways. These are the
 * JSON kept under a global key, the Push module's properties and the asynchronous
 * GetAllowPushNotification callback.
 */
using System;
using System.IO;
using DraveLio;
using UnityEngine;
using Xunit;

namespace Program.Tests.Sdk {
// The player's push consent from the settings (GalacticDisplay.SettingsController): DraveLioDK keeps it on the device
// and hands it to the SDK's push module.
[Collection("Game")]
public class PushTests : IDisposable {
    readonly string persistent = LocalServer.UseFolders();

    public void Dispose() { try { Directory.Delete(persistent, true); } catch (Exception) { } }

    [Fact]
    public void TheConsentIsKeptOnTheDeviceAndGivenToThePushModule() {
        // The arguments are in the order notice, game, night, as the assertions below read them.
        DraveLioDK.SetAllowPushNotification(true, false, true);

        var kept = JsonUtility.FromJson<LocalNotificationManager>(DraveLioDK.GetGlobalString("DraveLioDK.LocalNotification"));
        Assert.Equal((true, false, true), (kept.IsNoticeEnabled, kept.IsGameEnabled, kept.IsNightNoticeEnabled));
        Assert.Equal((true, false, true), (DraveLioDK.Push.IsNoticeEnabled, DraveLioDK.Push.IsGameEnabled, DraveLioDK.Push.IsNightNoticeEnabled));
        (AllowPushNotification, AllowPushNotification, AllowPushNotification)? told = null;
        // The callback arrives while Until steps the player loop; true maps to On and false to
        // Off.
        DraveLio.Push.GetAllowPushNotification((r, notice, game, night) => told = (notice, game, night));
        Assert.True(LocalServer.Until(() => told != null));
        Assert.Equal((AllowPushNotification.On, AllowPushNotification.Off, AllowPushNotification.On), told.Value);
    }
}
}
