// Stand-in for the Microsoft.AppCenter packages (AppCenter, Analytics, Crashes), which are not
// served. Nothing is sent anywhere: what the app hands over is printed, and, as with the real
// service, an event or error tracked before Start is not recorded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        internal static bool Started { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            Console.WriteLine($"AppCenter.Start({appSecret}; {string.Join(", ", services.Select(s => s.Name))})");
        }

        internal static string Describe(IDictionary<string, string> properties)
        {
            return properties == null ? "" : " {" + string.Join(", ", properties.Select(p => $"{p.Key}: {p.Value}")) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.Started)
            {
                Console.WriteLine($"Analytics.TrackEvent: {name}{AppCenter.Describe(properties)}");
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (AppCenter.Started)
            {
                Console.WriteLine($"Crashes.TrackError: {exception.GetType().Name}: {exception.Message}{AppCenter.Describe(properties)}");
            }
        }
    }
}
