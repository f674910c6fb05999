/*
 * End-to-end checks of the app: each test starts a Device, sends it taps or "resume" as input
 * lines and asserts on the lines that the app and the portal print.
 */
using Xunit;

namespace Scout.Studio.Mobile.Tests;

public class AppTests
{
    /// <summary>
    /// Used where a line must not appear or must appear only once: the test sleeps this long and
    /// then counts, instead of polling with WaitFor.
    /// </summary>
    private static readonly TimeSpan TwoTicks = TimeSpan.FromSeconds(4.5);

    [Fact]
    public void StartInitialisesFirebaseAndConfiguresTheWebViewBeforeThePortalPageLoads()
    {
        using var device = new Device();

        var lines = device.Lines.ToList();
        var firebase = Assert.Single(lines, line => line.StartsWith("Firebase initialised"));
        Assert.Contains("IsAuthEnabled = True, IsCloudMessagingEnabled = True", firebase);
        Assert.True(lines.IndexOf("OnHandlerChanged") < lines.IndexOf("portal: signed-out page loaded"));
    }

    [Fact]
    public void PushTokenReachesThePageOncePerSignIn()
    {
        using var device = new Device();
        Thread.Sleep(TwoTicks);
        Assert.Equal(0, device.Count("FCM token"));

        device.Send("/m/home.html");
        var token = device.WaitFor("portal: FCM token ");
        Thread.Sleep(TwoTicks);
        Assert.Equal(1, device.Count("FCM token: received"));
        Assert.Equal(1, device.Count("portal: FCM token "));

        // A page without window.mobile counts as signed out, and the check fails on nothing.
        device.Send("/m/missing.html");
        Thread.Sleep(TwoTicks);
        device.Send("/m/home.html");
        // WaitFor with a count of 2 returns the latest matching line, so this holds only if the
        // second sign-in delivers the same token as the first.
        Assert.Equal(token, device.WaitFor("portal: FCM token ", 2));
        Assert.Equal(0, device.Count("Error while GetFCM token"));
    }

    [Fact]
    public void DownloadOpensInAViewerAndOneWithNoViewerIsOnlyLogged()
    {
        using var device = new Device();

        device.Send("/m/report.csv");
        // 0x4000000 is ActivityFlags.ClearTop as the stub's Intent prints it, in lowercase hex
        // without leading zeros.
        Assert.Contains("act=android.intent.action.VIEW dat=https://portal.example:9067/m/report.csv typ=text/csv flg=0x4000000",
            device.WaitFor("Started activity"));
        device.Send("/m/archive.scout");
        device.WaitFor("ActivityNotFoundException");

        // Reaching the token after the failed viewer launch shows that the exception was only
        // logged and the app kept running.
        device.Send("/m/home.html");
        device.WaitFor("FCM token: received");
    }

    [Fact]
    public void ResumeReachesMainPageAndTheLoginCheckKeepsRunning()
    {
        using var device = new Device();

        device.Send("resume");
        device.WaitFor("OnResume finished");
        Assert.Contains("OnResume", device.Lines);

        device.Send("/m/home.html");
        device.WaitFor("FCM token: received");
    }
}
