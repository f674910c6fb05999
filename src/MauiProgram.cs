/*
 * Builds the MAUI app with App as root, Firebase setup and two bundled fonts. Firebase is
 * initialized from the Android activity's OnCreate lifecycle event, and its auth and cloud
 * messaging objects are registered as singletons.
 */
using Android.Content;
using Android.Gms.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;
using Plugin.Firebase.Auth;
using Plugin.Firebase.Bundled.Shared;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.Bundled.Platforms.Android;
using Scout.Studio.Mobile.Platforms.Android;

namespace Scout.Studio.Mobile;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder()
            .UseMauiApp<App>()
            .RegisterFirebaseServices(); 

        builder.ConfigureFonts(fonts =>
        {
            fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
        });

        return builder.Build();
    }

    /// <summary>
    /// Extension method so it chains onto the builder; an exception while registering is logged and
    /// the builder is still returned so the build goes on.
    /// </summary>
    private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder)
    {
        try
        {
            builder.ConfigureLifecycleEvents(events =>
                {
                    events.AddAndroid(android => android.OnCreate((activity, _) =>
                    {
                        // Runs at activity creation, after this method has returned, so its errors
                        // are outside the surrounding catch.
                        CrossFirebase.Initialize(activity, CreateCrossFirebaseSettings());
                    }));
                }); 
            
            builder.Services
                .AddSingleton<IFirebaseAuth>(_ => CrossFirebaseAuth.Current);
            builder.Services
                .AddSingleton<IFirebaseCloudMessaging>(_ => CrossFirebaseCloudMessaging.Current);
        }
        catch(Exception exception)
        {
            Console.WriteLine("Error while registering firebase services " + exception.Message);
        }
     
        return builder;
    }

    private static CrossFirebaseSettings CreateCrossFirebaseSettings()
    {
        return new CrossFirebaseSettings(false, true, true, false, false, false, false, false, false, null);
    }
}
