/*
 * Declares the Android launcher activity with the MAUI splash theme; the listed configuration
 * changes don't recreate the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Scout.Studio.Mobile
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
