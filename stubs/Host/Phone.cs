// Stand-in for the phone platform (Xamarin.Forms on Android), which cannot run here. It does for
// Xamarin.Forms what a platform does and no more: it runs the main thread's queue, timers and the
// animation ticker, sizes text and native views, and shows pages: each shown page, popup and slide
// menu is marked IsPlatformEnabled with all its elements (and those added later), laid out to the
// display's size so that canvases paint, and sent Appearing and Disappearing as it comes and goes.
// Alerts are printed and answered as a person pressing their button would.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Permissions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SlideOverKit;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CALBEVIO.Host
{
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// The display in device-independent units: 1080 x 2160 pixels at a density of 3.
        /// </summary>
        public static readonly Rectangle Display = new Rectangle(0, 0, 360, 720);

        static readonly MainLoop Loop = new MainLoop();
        readonly HashSet<Element> _shown = new HashSet<Element>();
        readonly SynchronizationContext _previousContext = SynchronizationContext.Current;

        public App App { get; private set; }

        public Page Page => App.MainPage;

        public List<string> Alerts { get; } = new List<string>();

        /// <summary>
        /// A new device whose preferences are kept in preferencesFile (by default the file beside
        /// the program); the calling thread becomes its main thread.
        /// </summary>
        public Phone(string preferencesFile = null)
        {
            if (preferencesFile != null)
            {
                Environment.SetEnvironmentVariable("PREFERENCES_FILE", preferencesFile);
            }
            Loop.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Loop);
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            CrossPermissions.Current = new Permissions();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            PopupNavigation.Instance.Pushed += OnPopupPushed;
            PopupNavigation.Instance.Popped += OnPopupPopped;
        }

        public void Start()
        {
            App = new App();
            App.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    App.MainPage?.SendDisappearing();
                }
            };
            App.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(App.MainPage);
                }
            };
            App.SendStart();
            Show(App.MainPage);
        }

        public void Stop()
        {
            App.SendSleep();
        }

        /// <summary>
        /// Runs the main thread's work for the given time.
        /// </summary>
        public void Pump(int milliseconds)
        {
            Loop.RunUntil(() => false, milliseconds);
        }

        /// <summary>
        /// Runs the main thread's work until the condition holds; false if it did not in time.
        /// </summary>
        public bool WaitUntil(Func<bool> condition, int milliseconds = 5000)
        {
            return Loop.RunUntil(condition, milliseconds);
        }

        /// <summary>
        /// The texts that an element shows, its hidden parts left out.
        /// </summary>
        public static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            var text = TextOf(element);
            if (!string.IsNullOrEmpty(text))
            {
                yield return text;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var childText in Texts(child))
                {
                    yield return childText;
                }
            }
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            PopupNavigation.Instance.Pushed -= OnPopupPushed;
            PopupNavigation.Instance.Popped -= OnPopupPopped;
            SynchronizationContext.SetSynchronizationContext(_previousContext);
        }

        static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text;
                case Button button:
                    return button.Text;
                case Entry entry:
                    return string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                default:
                    return null;
            }
        }

        void Show(VisualElement element)
        {
            if (_shown.Add(element))
            {
                element.DescendantAdded += (s, e) => Enable(e.Element);
                if (element is MenuContainerPage container && container.SlideMenu != null)
                {
                    container.SlideMenu.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(SlideMenuView.IsShown) && container.SlideMenu.IsShown)
                        {
                            Show(container.SlideMenu);
                        }
                    };
                }
            }
            Enable(element);
            element.Layout(Display);
            (element as Page)?.SendAppearing();
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Enable(child);
            }
        }

        void OnPopupPushed(object sender, PopupPage page)
        {
            Show(page);
        }

        void OnPopupPopped(object sender, PopupPage page)
        {
            page.SendDisappearing();
        }

        void OnAlert(Page page, AlertArguments arguments)
        {
            Alerts.Add($"{arguments.Title}: {arguments.Message}");
            Console.WriteLine($"Alert: {arguments.Title}: {arguments.Message} [{arguments.Accept ?? arguments.Cancel}]");
            // Android shows a dialog and waits for a press; here the result is set at once, true
            // whenever an Accept button is given, so a two-button alert always returns true and a
            // one-button alert false.
            arguments.SetResult(arguments.Accept != null);
        }

        /// <summary>
        /// The main thread's queue, which runs while a test or the program pumps it.
        /// </summary>
        class MainLoop : SynchronizationContext
        {
            readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

            public Thread Thread { get; set; }

            public override void Post(SendOrPostCallback d, object state)
            {
                _queue.Add(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == Thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { d(s); done.Set(); }, state);
                    done.Wait();
                }
            }

            /// <summary>
            /// Unlike a device's main thread, whose looper runs all the time, posted work runs only
            /// inside this loop, one action per pass, with waits of at most 10 ms so the condition
            /// and deadline are rechecked.
            /// </summary>
            public bool RunUntil(Func<bool> condition, int milliseconds)
            {
                var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
                while (!condition())
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        return false;
                    }
                    if (_queue.TryTake(out var action, left < TimeSpan.FromMilliseconds(10) ? left : TimeSpan.FromMilliseconds(10)))
                    {
                        action();
                    }
                }
                return true;
            }
        }

        class PhoneTicker : Ticker
        {
            Timer _timer;

            protected override void EnableTimer()
            {
                _timer = new Timer(_ => Loop.Post(__ => SendSignals(-1), null), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // The Android platform supplies system styles such as Device.Styles.BodyStyle;
                // this dictionary is empty, so those keys find nothing.
                return new ResourceDictionary();
            }
        }

        class PlatformServices : IPlatformServices
        {
            static readonly HashSet<Timer> Timers = new HashSet<Timer>();

            public bool IsInvokeRequired => Thread.CurrentThread != Loop.Thread;

            /// <summary>
            /// Fixed to Light, whereas Android reports the device's light or dark setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action)
            {
                Loop.Post(_ => action(), null);
            }

            public Ticker CreateTicker()
            {
                return new PhoneTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    default: return 16;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                // Android fetches the uri over HTTP; here every request throws, so images from a
                // web address do not load.
                throw new NotSupportedException("The stand-in phone has no network.");
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                throw new NotSupportedException("The stand-in phone has no isolated storage.");
            }

            public void OpenUriAction(Uri uri)
            {
                // Android opens the uri in another app; here it is only printed.
                Console.WriteLine($"Open: {uri}");
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Loop.Post(__ =>
                {
                    if (callback())
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        lock (Timers) Timers.Remove(timer);
                        timer.Dispose();
                    }
                }, null));
                lock (Timers) Timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication()
            {
            }

            /// <summary>
            /// Text takes 8 units a character on lines 20 high; any other native view is 40 square.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = TextOf(view);
                if (text == null)
                {
                    return new SizeRequest(new Size(40, 40));
                }
                // Android measures the native view; here a 60-character label under a 360 width is
                // 360 wide and ceil(480 / 360) = 2 lines, so 40 high.
                var width = Math.Min(8.0 * text.Length, widthConstraint);
                var lines = Math.Max(1, Math.Ceiling(8.0 * text.Length / Math.Max(1, width)));
                return new SizeRequest(new Size(width, 20 * lines));
            }
        }
    }
}
