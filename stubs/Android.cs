// Stand-in for the Android types the app names: activities, intents, the UI thread (Looper).
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Java.Lang
{
    public class Object;
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener;
}

namespace Android.OS
{
    public class Bundle;

    /// <summary>
    /// Android's own Looper is no SynchronizationContext and takes posts only through a Handler;
    /// this stub queues actions itself and serves as its own synchronization context.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new();

        public static Looper MainLooper { get; } = new();

        public void Post(Action action) => _queue.Add(action);

        public override void Post(SendOrPostCallback d, object? state) => Post(() => d(state));

        /// <summary>
        /// Android's Looper.loop is static and runs the calling thread's looper; here it drains
        /// MainLooper's queue on whichever thread calls it, one action at a time.
        /// </summary>
        public void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                action();
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.Net
{
    public sealed class Uri(string uriString)
    {
        public static Uri Parse(string uriString) => new(uriString);

        public override string ToString() => uriString;
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
    }

    public class Intent(string action)
    {
        public const string ActionView = "android.intent.action.VIEW";

        public string? Type { get; private set; }
        private Android.Net.Uri? _data;
        private ActivityFlags _flags;

        public void SetDataAndType(Android.Net.Uri data, string type) => (_data, Type) = (data, type);

        public void SetFlags(ActivityFlags flags) => _flags = flags;

        public override string ToString() => $"Intent {{ act={action} dat={_data} typ={Type} flg=0x{(int)_flags:x} }}";
    }

    public class ActivityNotFoundException(string message) : Exception(message);
}

namespace Android.App
{
    public sealed class ApplicationAttribute : Attribute;

    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application(IntPtr handle, JniHandleOwnership ownership) : Java.Lang.Object
    {
        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Java.Lang.Object
    {
        // The viewer apps on the stand-in device, by MIME type.
        private static readonly string[] ViewerTypes = ["text/", "image/", "application/pdf"];

        public virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnRestart()
        {
        }

        public void StartActivity(Intent intent)
        {
            if (!ViewerTypes.Any(type => intent.Type?.StartsWith(type) == true))
            {
                throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            }

            Console.WriteLine($"Started activity: {intent}");
        }
    }
}
