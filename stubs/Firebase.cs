// Stand-in for Plugin.Firebase (a sign-in and push service that can't be had here): initialisation
// with the plugin's settings, and this install's cloud messaging registration token.
using Android.App;
using Plugin.Firebase.Bundled.Shared;

namespace Plugin.Firebase.Bundled.Shared
{
    public sealed record CrossFirebaseSettings(bool IsAnalyticsEnabled, bool IsAuthEnabled, bool IsCloudMessagingEnabled,
        bool IsCrashlyticsEnabled, bool IsDynamicLinksEnabled, bool IsFirestoreEnabled, bool IsFunctionsEnabled,
        bool IsRemoteConfigEnabled, bool IsStorageEnabled, string? GoogleRequestIdToken);
}

namespace Plugin.Firebase.Bundled.Platforms.Android
{
    public static class CrossFirebase
    {
        internal static CrossFirebaseSettings? Settings { get; private set; }

        public static void Initialize(Activity activity, CrossFirebaseSettings settings)
        {
            Settings = settings;
            Console.WriteLine($"Firebase initialised: {settings}");
        }
    }
}

namespace Plugin.Firebase.Auth
{
    public interface IFirebaseAuth
    {
    }

    public static class CrossFirebaseAuth
    {
        public static IFirebaseAuth Current { get; } = new FirebaseAuth();

        private sealed class FirebaseAuth : IFirebaseAuth
        {
        }
    }
}

namespace Plugin.Firebase.CloudMessaging
{
    public interface IFirebaseCloudMessaging
    {
        Task CheckIfValidAsync();
        Task<string> GetTokenAsync();
    }

    public static class CrossFirebaseCloudMessaging
    {
        public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessaging();

        private sealed class FirebaseCloudMessaging : IFirebaseCloudMessaging
        {
            /// <summary>
            /// Unlike a real registration token issued by Firebase Cloud Messaging, this is a
            /// random value made once per process, so every GetTokenAsync call in that process
            /// gives the same string.
            /// </summary>
            private readonly string _token = Guid.NewGuid().ToString("N");

            public Task CheckIfValidAsync() =>
                Bundled.Platforms.Android.CrossFirebase.Settings?.IsCloudMessagingEnabled == true
                    ? Task.CompletedTask
                    : Task.FromException(new InvalidOperationException("Firebase Cloud Messaging is not initialised"));

            public Task<string> GetTokenAsync() => Task.FromResult(_token);
        }
    }
}
