// Stand-in for the Firebase SDK (Firebase, Firebase.Analytics, Firebase.RemoteConfig): dependencies are available,
// analytics events are logged, remote config answers the defaults the code set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp : IDisposable
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
        public void Dispose() { }
    }
}

namespace Firebase.Analytics
{
    public class Parameter : IDisposable
    {
        readonly string text;
        public Parameter(string parameterName, string parameterValue) { text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, double parameterValue) { text = parameterName + "=" + parameterValue; }
        public override string ToString() => text;
        public void Dispose() { }
    }

    public static class FirebaseAnalytics
    {
        public static string EventEcommercePurchase => "ecommerce_purchase";
        public static string ParameterCurrency => "currency";
        public static string ParameterOrigin => "origin";
        public static string ParameterValue => "value";

        public static void LogEvent(string name, string parameterName, int parameterValue) => Log(name, parameterName + "=" + parameterValue);
        public static void LogEvent(string name, string parameterName, double parameterValue) => Log(name, parameterName + "=" + parameterValue);
        public static void LogEvent(string name, string parameterName, string parameterValue) => Log(name, parameterName + "=" + parameterValue);
        public static void LogEvent(string name, params Parameter[] parameters) => Log(name, string.Join(", ", parameters.Select(p => p.ToString())));

        static void Log(string name, string parameters) => Debug.Log("Firebase event " + name + ": " + parameters);
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public enum FetchFailureReason { Error, Throttled }

    public struct ConfigValue
    {
        /// <summary>
        /// Only StringValue exists here, whereas the SDK's ConfigValue also gives the value as a
        /// bool, a long and a double.
        /// </summary>
        public string StringValue { get; internal set; }
    }

    public struct ConfigInfo
    {
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        // Replaced whole on SetDefaults: the game sets them from a task continuation off the main thread.
        static Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static ConfigInfo Info { get; private set; } = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

        public static void SetDefaults(IDictionary<string, object> values) => defaults = new Dictionary<string, object>(values);

        public static ConfigValue GetValue(string key) =>
            new ConfigValue { StringValue = defaults.TryGetValue(key, out object v) ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : "" };

        // Nothing is fetched: the fetch succeeds at once with no values, so the defaults stay in force.
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // cacheExpiration is ignored here, whereas the SDK skips the fetch while its cached
            // values are younger than that span.
            Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success, FetchTime = DateTime.Now };
            return Task.FromResult(true);
        }

        public static bool ActivateFetched() => false;
    }
}
