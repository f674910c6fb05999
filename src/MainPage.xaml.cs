/*
 * Hosts a web view and, every two seconds, runs a script function to ask the loaded page whether a
 * user is logged in. When the page switches to logged in, it requests notification permission,
 * fetches a Firebase Cloud Messaging token and passes it back to the page through another script
 * call. One flag makes sure a token is sent once per login and is reset after logout. A second
 * flag makes a tick return at once while an earlier tick is still running. The web view's native
 * settings and download listener are applied when its handler attaches.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Android.Webkit;
using Scout.Studio.Mobile.Platforms.Android;
using Microsoft.Maui.ApplicationModel;
using Plugin.Firebase.CloudMessaging;


namespace Scout.Studio.Mobile
{
    /// <summary>
    /// Empty subclass of the base platform permission, passed to Permissions.RequestAsync for the
    /// notification prompt.
    /// </summary>
    public class PostNotifications : Permissions.BasePlatformPermission
    {
    }

    public partial class MainPage : ContentPage
    {
        private const int CheckLoginStatePeriodInSeconds = 2;
        private bool _isTimerTaskRunning;
        /// <summary>
        /// Starts true so the first logged-in tick sends a token; cleared after a send and set
        /// again when the page reports logged out.
        /// </summary>
        private bool _isLoggedInStateChanged = true;

        private System.Timers.Timer _loginCheckTimer;

        public MainPage()
        {
            InitializeComponent();
            // The timer repeats by default and raises Elapsed on a pool thread, not the UI thread.
            _loginCheckTimer = new System.Timers.Timer(TimeSpan.FromSeconds(CheckLoginStatePeriodInSeconds));
            _loginCheckTimer.Elapsed += OnLoginCheckTimerElapsed;
            _loginCheckTimer.Start();
        }

        public async void OnResume()
        {
            try
            {
                Console.WriteLine("OnResume");
                await Task.Yield();
                Console.WriteLine("OnResume finished");
            }
            catch
            {
                Console.WriteLine("OnResume crashed");
            }
        }

        private async void OnLoginCheckTimerElapsed(object? sender, ElapsedEventArgs e)
        {
            // Skips this tick while an earlier one is still waiting on the page or the token.
            if (_isTimerTaskRunning)
            {
                return;
            }

            _isTimerTaskRunning = true;

            // The web view may only be used on the main thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    var isLoggedInStateString = await ScoutWebPageWebView.EvaluateJavaScriptAsync("window.mobile.getLoggedInState()");
                    // A result that fails to parse, such as null, leaves false and counts as
                    // logged out, which sets the changed flag again.
                    bool.TryParse(isLoggedInStateString, out var isLoggedInState);
                    if (isLoggedInState && _isLoggedInStateChanged)
                    {
                        var fcmTokenString = await GetFcmTokenAsync();
                        Console.WriteLine("FCM token: " + (string.IsNullOrEmpty(fcmTokenString) ? "none" : "received"));
                        if (string.IsNullOrEmpty(fcmTokenString))
                        {
                            // Leaves the changed flag set so the next tick tries to get the token
                            // again.
                            return;
                        }

                        await ScoutWebPageWebView.EvaluateJavaScriptAsync($"window.mobile.onFcmTokenReceived('{fcmTokenString}')");
                        _isLoggedInStateChanged = false;
                    }
                    else if (!isLoggedInState)
                    {
                        _isLoggedInStateChanged = true;
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine("Error while GetFCM token " + exception.Message);
                }
                finally
                {
                    // Runs on every exit path, including the early return, so later ticks can run
                    // again.
                    _isTimerTaskRunning = false;
                }
            });
        }

        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            Console.WriteLine("OnHandlerChanged");
            // PlatformView is null until the handler attaches, so the settings apply only once a
            // native WebView exists.
            if (ScoutWebPageWebView?.Handler?.PlatformView is Android.Webkit.WebView webView)
            {
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.DomStorageEnabled = true;
                webView.Settings.SetSupportMultipleWindows(false);
                webView.Settings.AllowFileAccess = true;
                webView.SetDownloadListener(new ScoutDownLoadListener());
            }
        }

        private async Task Button_OnClicked(object sender, EventArgs e)
        {
            ScoutWebPageWebView.Reload();
            await Task.Yield();
        }

        private async Task<string> GetFcmTokenAsync()
        {
            try
            {
                var result = await Permissions.RequestAsync<PostNotifications>();
                if (result != PermissionStatus.Granted)
                {
                    // Null tells the caller that no token is available, and the caller tries again
                    // on the next tick.
                    return null;
                }

                await CrossFirebaseCloudMessaging.Current.CheckIfValidAsync();
                return await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
            }   
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                return null;
            }
        }
    }
}
