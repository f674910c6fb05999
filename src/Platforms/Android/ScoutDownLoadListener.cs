/*
 * Handles web view downloads by passing the URL and mime type to whichever app can view them,
 * through an Android view intent started from the current activity.
 */
using Android.Content;
using Android.Net;
using Android.Webkit;
using Microsoft.Maui.ApplicationModel;

namespace Scout.Studio.Mobile.Platforms.Android;

internal sealed class ScoutDownLoadListener : Java.Lang.Object, IDownloadListener
{
    public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
    {
        // Without a current activity the download is ignored.
        if (Platform.CurrentActivity == null)
        {
            return;
        }

        try
        {
            var uri = global::Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, mimetype);
            intent.SetFlags(ActivityFlags.ClearTop);
            Platform.CurrentActivity.StartActivity(intent);
        }
        catch (Exception exception)
        {
            // Failures, such as no app able to open the type, are logged and the download is
            // dropped.
            Console.WriteLine(exception);
        }
    }
}
