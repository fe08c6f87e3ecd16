// Stand-in for Xamarin.Essentials: the served package's netstandard build throws for these, whose
// work is the phone's. Preferences are kept in a file (the setting PREFERENCES_FILE, else one
// beside the program), so a later start sees them; the browser prints and records what it is asked
// to open; versions come from the app's assembly; the display is a portrait phone's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FilePath => Environment.GetEnvironmentVariable("PREFERENCES_FILE") ?? Path.Combine(AppContext.BaseDirectory, "preferences");

        static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
        }

        public static bool Get(string key, bool defaultValue)
        {
            return Read().TryGetValue(key, out var value) ? bool.Parse(value) : defaultValue;
        }

        public static void Set(string key, bool value)
        {
            var values = Read();
            values[key] = value.ToString();
            File.WriteAllLines(FilePath, values.Select(p => $"{p.Key}={p.Value}"));
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        static readonly List<string> _opened = new List<string>();

        public static IReadOnlyList<string> Opened => _opened;

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            _opened.Add(uri);
            Console.WriteLine($"Browser: {uri}");
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        static Version AppVersion => Xamarin.Forms.Application.Current.GetType().Assembly.GetName().Version;

        public static string CurrentVersion => AppVersion.ToString(3);

        public static string CurrentBuild => AppVersion.Revision.ToString();
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2160, 3, DisplayOrientation.Portrait);
    }
}
