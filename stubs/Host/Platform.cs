/*
 * Stand-in for the phone platform (no Android or iOS exists here): Xamarin.Forms platform
 * services, the app's storage, Firebase, launch and billing services, and a small web server for
 * the media in the data folder. Opened URIs, launched files and dialogs are recorded and printed;
 * a dialog waits for Answer. Settings: STORYSAVER_HOME (app properties and the Pictures folder,
 * default ~/.storysaver) and STORYSAVER_SERVER_URL (where media is served, default
 * http://localhost:5087/).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using InstaStoriesXamarin;
using InstaStoriesXamarin.Classes;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StorySaverHost
{
    public static class Host
    {
        private static bool isPlatformReady;
        private static Page shownPage;
        private static Action<string> pendingDialog;

        public static readonly List<Uri> OpenedUris = new List<Uri>();
        public static readonly List<string> LaunchedFiles = new List<string>();
        public static readonly List<string> Dialogs = new List<string>();

        public static string HomeFolder => Environment.GetEnvironmentVariable("STORYSAVER_HOME")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".storysaver");

        public static string PicturesFolder => Path.Combine(HomeFolder, "Pictures");

        public static string ServerUrl => InstaSharper.API.InstaApi.ServerUrl;

        public static NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;

        public static Page CurrentPage => Navigation.CurrentPage;

        /// <summary>Creates the app as the platform would and starts it.</summary>
        public static App Start()
        {
            if (!isPlatformReady)
            {
                Device.PlatformServices = new PlatformServices();
                Device.Info = new HostDeviceInfo();
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile());
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Host), Page.AlertSignalName, (page, args) =>
                    ShowDialog(args.Title + ": " + args.Message, answer => args.SetResult(answer == args.Accept), args.Accept, args.Cancel));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Host), Page.ActionSheetSignalName, (page, args) =>
                    ShowDialog(args.Title, answer => args.SetResult(answer), args.Buttons.Concat(new[] { args.Cancel }).ToArray()));
                App.StorageService = new PicturesStorage();
                App.FirebaseService = new FirebaseLog();
                App.BillingService = new UnpaidBilling();
                MediaServer.Start();
                System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.ConsoleTraceListener());
                isPlatformReady = true;
            }

            var app = new App();
            shownPage = null;
            Navigation.Platform = new NativeSizes();
            ShowOnScreen(Navigation);
            Navigation.Pushed += (s, e) => ShowCurrentPage();
            Navigation.Popped += (s, e) => ShowCurrentPage();
            Navigation.PoppedToRoot += (s, e) => ShowCurrentPage();
            app.SendStart();
            ShowCurrentPage();
            return app;
        }

        /// <summary>Answers the dialog that is waiting with one of its buttons.</summary>
        public static void Answer(string button)
        {
            var answer = pendingDialog;
            pendingDialog = null;
            answer?.Invoke(button);
        }

        internal static void Print(string line) => Console.WriteLine(line);

        private static void ShowDialog(string text, Action<string> answer, params string[] buttons)
        {
            string dialog = text + " [" + string.Join(" | ", buttons.Where(b => b != null)) + "]";
            Dialogs.Add(dialog);
            Print("dialog: " + dialog);
            pendingDialog = answer;
        }

        /// <summary>Marks a page as shown by the platform, as a renderer would; until then its dialogs wait.</summary>
        private static void ShowOnScreen(Page page) =>
            typeof(VisualElement).GetProperty("IsPlatformEnabled").SetValue(page, true);

        private static void ShowCurrentPage()
        {
            if (shownPage == CurrentPage)
            {
                return;
            }

            shownPage?.SendDisappearing();
            shownPage = CurrentPage;
            ShowOnScreen(shownPage);
            Print("page: " + shownPage.GetType().Name);
            shownPage.SendAppearing();
        }
    }

    internal class PlatformServices : IPlatformServices
    {
        /// <summary>
        /// Together with BeginInvokeOnMainThread below, every call runs at once on the caller's
        /// thread, whereas Android and iOS queue the action to the UI thread and return before it
        /// runs.
        /// </summary>
        public bool IsInvokeRequired => false;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => "Host";

        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new TimerTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new CacheFolder();

        /// <summary>
        /// Only recorded and printed here; a real platform hands the URI to the browser or the app
        /// that handles it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Host.OpenedUris.Add(uri);
            Host.Print("open: " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }, null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures as 0 by 0 here, where platform renderers measure their native
        /// controls, so layout sizes come only from explicit requests.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));
    }

    /// <summary>The app's own storage (the image cache), in the home folder's cache folder.</summary>
    internal class CacheFolder : IIsolatedStorageFile
    {
        private static string Full(string path) => Path.Combine(Host.HomeFolder, "cache", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Full(path)));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    internal class TimerTicker : Ticker
    {
        private Timer timer;

        protected override void EnableTimer() =>
            timer = new Timer(_ => SendSignals(), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    internal class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    internal class NativeSizes : IPlatform
    {
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));
    }

    internal class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in a JSON file in the home folder.</summary>
    internal class PropertiesFile : IDeserializer
    {
        private static string FilePath => Path.Combine(Host.HomeFolder, "properties.json");

        /// <summary>
        /// Values come back with JSON's types, for example whole numbers as long, where the Forms
        /// deserializer restores the type that was saved. UserSettingsViewModel converts them with
        /// Convert.ChangeType.
        /// </summary>
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(
            File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                : new Dictionary<string, object>());

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Host.HomeFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>Saves pictures into the Pictures folder; opening one hands it to the launcher.</summary>
    internal class PicturesStorage : IStorageService
    {
        private readonly ILaunchHelper launcher = new FileLauncher();

        public async Task<bool> SavePictureAsync(Stream stream, string fileName)
        {
            Directory.CreateDirectory(Host.PicturesFolder);
            using (var file = File.Create(Path.Combine(Host.PicturesFolder, fileName)))
            {
                await stream.CopyToAsync(file);
            }

            return true;
        }

        public bool OpenPicture(string fileName)
        {
            string path = Path.Combine(Host.PicturesFolder, fileName);
            if (!File.Exists(path))
            {
                return false;
            }

            launcher.LaunchFile(path);
            return true;
        }
    }

    internal class FileLauncher : ILaunchHelper
    {
        public void LaunchFile(string filePath)
        {
            Host.LaunchedFiles.Add(filePath);
            Host.Print("launch: " + filePath);
        }
    }

    internal class FirebaseLog : IFirebaseService
    {
        public void LogEvent(string category, string action) => Host.Print("event: " + category + " " + action);

        public void LogException(string stackTrace) => Host.Print("exception: " + stackTrace);
    }

    /// <summary>Billing stand-in (no store here): nothing is owned and every purchase is refused.</summary>
    internal class UnpaidBilling : IBillingService
    {
        public bool IsPurchased(string productId) => false;

        /// <summary>
        /// Nothing is charged or shown: every product reports not owned and every purchase returns
        /// false, so purchase offers can never complete here.
        /// </summary>
        public Task<bool> PurchaseAsync(string productId)
        {
            Host.Print("purchase refused: " + productId);
            return Task.FromResult(false);
        }
    }

    /// <summary>Serves the data folder's media at STORYSAVER_SERVER_URL, as the photo servers would.</summary>
    internal static class MediaServer
    {
        public static void Start()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(Host.ServerUrl);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    string path = Path.Combine(AppContext.BaseDirectory, "data", context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (File.Exists(path))
                    {
                        byte[] bytes = File.ReadAllBytes(path);
                        context.Response.ContentLength64 = bytes.Length;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }

                    context.Response.Close();
                }
            });
        }
    }
}
