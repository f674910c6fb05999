// Stand-in for MAUI's Android layer and the Essentials calls the app makes.
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui
{
    public abstract class MauiApplication(IntPtr handle, JniHandleOwnership ownership)
        : Android.App.Application(handle, ownership), IPlatformApplication
    {
        public IServiceProvider Services { get; private set; } = null!;
        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Services = CreateMauiApp().Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
        }
    }

    public class MauiAppCompatActivity : Activity
    {
        private IWindow? _window;

        public override void OnCreate(Bundle? savedInstanceState)
        {
            ApplicationModel.Platform.CurrentActivity = this;
            var services = IPlatformApplication.Current!.Services;
            services.GetRequiredService<ILifecycleEventService>()
                .InvokeEvents<AndroidLifecycle.OnCreate>(nameof(AndroidLifecycle.OnCreate), onCreate => onCreate(this, savedInstanceState));
            _window = IPlatformApplication.Current.Application.CreateWindow(new ActivationState(new MauiContext(services)));
            ((Element)_window.Content!).Handler = new PageHandler();
        }

        public override void OnStop() => _window?.Stopped();

        public override void OnRestart()
        {
            ApplicationModel.Platform.CurrentActivity = this;
            _window?.Resumed();
        }
    }

    internal sealed class PageHandler() : ContentViewHandler(new PropertyMapper<IContentView, IContentViewHandler>
    {
        [nameof(IContentView.Content)] = (_, page) => ((Element)page.PresentedContent!).Handler = new StandInWebViewHandler(),
    })
    {
        protected override object CreatePlatformView() => new();
    }

    internal sealed class StandInWebViewHandler() : WebViewHandler(new PropertyMapper<IWebView, IWebViewHandler>
    {
        [nameof(IWebView.Source)] = (handler, view) => ((Android.Webkit.WebView)handler.PlatformView).LoadUrl(((UrlWebViewSource)view.Source).Url),
    }, new CommandMapper<IWebView, IWebViewHandler>
    {
        [nameof(IWebView.EvaluateJavaScriptAsync)] = (handler, _, request) => ((EvaluateJavaScriptAsyncRequest)request!)
            .SetResult(((Android.Webkit.WebView)handler.PlatformView).EvaluateJavascript(((EvaluateJavaScriptAsyncRequest)request).Script)),
    })
    {
        protected override object CreatePlatformView() => new Android.Webkit.WebView();
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public static class AndroidLifecycle
    {
        public delegate void OnCreate(Activity activity, Bundle? savedInstanceState);
    }

    public static class AndroidLifecycleExtensions
    {
        public static void AddAndroid(this ILifecycleBuilder builder, Action<ILifecycleBuilder> configure) => configure(builder);

        public static void OnCreate(this ILifecycleBuilder builder, AndroidLifecycle.OnCreate onCreate) =>
            builder.AddEvent(nameof(AndroidLifecycle.OnCreate), onCreate);
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        public static Activity? CurrentActivity { get; internal set; }
    }

    public static class MainThread
    {
        /// <summary>
        /// MAUI runs the function at once when already on the main thread; this stub always posts
        /// it to MainLooper's queue, so a call made from the main thread first waits for the
        /// actions queued ahead of it.
        /// </summary>
        public static async Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            var started = new TaskCompletionSource<Task>();
            Looper.MainLooper.Post(() => started.SetResult(funcTask()));
            await await started.Task;
        }
    }

    public enum PermissionStatus
    {
        Denied = 1,
        Granted = 3,
    }

    /// <summary>
    /// RequestAsync here never asks the user: any permission class that names an Android permission
    /// gets Denied at once, where MAUI would show Android's prompt.
    /// </summary>
    public static class Permissions
    {
        // Android grants at once a permission class that names no Android permission.
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePlatformPermission, new() =>
            Task.FromResult(new TPermission().RequiredPermissions.Length == 0 ? PermissionStatus.Granted : PermissionStatus.Denied);

        public class BasePlatformPermission
        {
            public virtual string[] RequiredPermissions => [];
        }
    }
}
