// Stand-in for the phone that Xamarin.Forms runs on (an Android phone; no Xamarin.Forms platform is
// served for this machine). It does a platform's part for any Xamarin.Forms app: it shows the
// visible page as text on standard output, answers alerts with their accept button, and takes the
// touch screen's gestures as commands on standard input, one a line:
//   tap      tap the page's button          menu     open the side menu
//   N        tap row N of the visible list  refresh  pull the visible list
//   back     the back button                sleep, resume   the app goes to the background, comes back
//   quit
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhonePlatform
{
    public static class Phone
    {
        public const double ScreenWidth = 360;
        public const double ScreenHeight = 640;

        static readonly MainThread _main = new MainThread();
        static Application _app;
        static Page _visiblePage;
        static string _lastScreen;
        static bool _quit;

        public static void Init()
        {
            Device.Info = new PhoneInfo();
            Device.PlatformServices = new PhoneServices(_main);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(_main, Page.AlertSignalName, (page, alert) => {
                Console.WriteLine("ALERT {0}: {1}", alert.Title, alert.Message);
                alert.SetResult(true);
            });
        }

        /// <summary>
        /// Runs the phone on this thread: loads the app, sends it Start, then shows its screen and
        /// takes commands until quit.
        /// </summary>
        public static void Run(Func<Application> loadApplication)
        {
            _main.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(_main);
            _app = loadApplication();
            _app.SendStart();

            var input = new Thread(() => {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string command = line.Trim();
                    _main.Post(() => Command(command));
                }
                _main.Post(Quit);
            }) { IsBackground = true };
            input.Start();

            while (!_quit)
            {
                try
                {
                    if (_main.TryTake(out Action action, 100))
                    {
                        action();
                    }
                    ShowScreen(false);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("UNHANDLED " + ex);
                }
            }
        }

        internal static void Quit() => _quit = true;

        static void Command(string command)
        {
            List<Page> pages = VisiblePages();
            var masterDetail = pages.OfType<MasterDetailPage>().FirstOrDefault();
            ListView list = Screen.Find<ListView>(pages.Last());
            int row;
            if (command == "tap")
            {
                Screen.Find<Button>(pages.Last())?.SendClicked();
            }
            else if (command == "menu" && masterDetail != null)
            {
                masterDetail.IsPresented = true;
            }
            else if (int.TryParse(command, out row) && list != null && row >= 1 && row <= Screen.Rows(list).Count)
            {
                list.NotifyRowTapped(row - 1, Screen.Rows(list)[row - 1]);
            }
            else if (command == "refresh" && list != null && list.IsPullToRefreshEnabled)
            {
                list.BeginRefresh();
            }
            else if (command == "back" && masterDetail != null && masterDetail.IsPresented)
            {
                masterDetail.IsPresented = false;
            }
            else if (command == "back")
            {
                _app.MainPage.SendBackButtonPressed();
            }
            else if (command == "sleep")
            {
                _app.SendSleep();
            }
            else if (command == "resume")
            {
                _app.SendResume();
            }
            else if (command == "quit")
            {
                Quit();
                return;
            }
            else
            {
                Console.WriteLine("nothing to do for '{0}' here", command);
            }
            ShowScreen(true);
        }

        /// <summary>
        /// The pages from the app's main page down to the one on screen: a side menu's master while
        /// it is presented, else its detail; a navigation page's current page.
        /// </summary>
        static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            Page page = _app.MainPage;
            while (page != null)
            {
                pages.Add(page);
                page = page is MasterDetailPage masterDetail ? (masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail)
                    : page is NavigationPage navigation ? navigation.CurrentPage
                    : null;
            }
            return pages;
        }

        /// <summary>
        /// A page that comes on screen is platform-enabled, laid out and told that it appears, and
        /// the page it replaces that it disappears. The screen is printed when it changes, and after
        /// each command.
        /// </summary>
        static void ShowScreen(bool always)
        {
            try
            {
                List<Page> pages = VisiblePages();
                Page page = pages.LastOrDefault();
                if (page != _visiblePage)
                {
                    _visiblePage?.SendDisappearing();
                    _visiblePage = page;
                    pages.ForEach(shown => shown.IsPlatformEnabled = true);
                    page?.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
                    page?.SendAppearing();
                }
                string screen = Screen.Render(page);
                if (always || screen != _lastScreen)
                {
                    _lastScreen = screen;
                    Console.WriteLine(screen);
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentOutOfRangeException)
            {
                // The app changed a list from another thread meanwhile: shown at the next turn.
            }
        }
    }
}
