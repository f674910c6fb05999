/*
 * Creates a single MainPage, keeps it in a static property as the root page, and forwards the
 * app's resume event to it.
 */
namespace Scout.Studio.Mobile
{
    public partial class App : Application
    {
        public static MainPage MainPageInstance { get; private set; }

        public App()
        {
            InitializeComponent();
            MainPageInstance = new MainPage();
            MainPage = MainPageInstance;
        }

        protected override void OnResume()
        {
            base.OnResume();
            MainPageInstance?.OnResume();
        }
    }
}
