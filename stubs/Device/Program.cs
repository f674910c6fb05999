// Stand-in for the Android device: starts the app as Android does, then takes the user's
// actions from standard input: a link is a tap on it, "resume" goes to the background and back.
using System;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.Controls;
using Scout.Studio.Mobile;
using Scout.Studio.Mobile.Platforms.Android;

var activity = new MainActivity();
Looper.MainLooper.Post(() =>
{
    new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
    activity.OnCreate(null);
});
new Thread(() =>
{
    while (Console.ReadLine() is { } line)
    {
        Looper.MainLooper.Post(() =>
        {
            if (line == "resume")
            {
                activity.OnStop();
                activity.OnRestart();
                return;
            }

            var webView = (Android.Webkit.WebView)((ContentPage)Application.Current!.Windows[0].Page!).Content.Handler!.PlatformView!;
            webView.LoadUrl(new Uri(new Uri(webView.Url!), line).ToString());
        });
    }

    Environment.Exit(0);
}) { IsBackground = true }.Start();
Looper.MainLooper.Loop();
