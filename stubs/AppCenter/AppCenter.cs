/*
 * Stand-in for the App Center Analytics and Crashes packages (a reporting service, not rebuilt):
 * events and errors are written to the trace output instead of being sent anywhere.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Trace.WriteLine($"analytics: {name} {Format(properties)}");

        internal static string Format(IDictionary<string, string> properties) =>
            properties == null ? "" : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Trace.WriteLine($"crashes: {exception} {Analytics.Analytics.Format(properties)}");
    }
}
