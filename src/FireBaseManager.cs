/*
 * Sets up Firebase by checking and fixing its dependencies asynchronously. Only when they are
 * reported available does it take the default app, log an analytics event, register a
 * remote-config default and start a remote-config fetch. The fetch result comes back through a
 * task continuation into FetchComplete, which activates fetched values only when the last fetch
 * status is Success. The component survives scene loads, and the static dependency status stays
 * UnavailableOther until the check finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class FireBaseManager : MonoBehaviour
{
    /// <summary>
    /// Static so other code can read the outcome; the continuation in Start overwrites it with the
    /// checked result.
    /// </summary>
    public static Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    Firebase.FirebaseApp fbApp;

    // Start is called before the first frame update
    void Start()
    {
        // Keeps this object, and the Firebase setup started here, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
        // The catch only covers exceptions raised while starting the check, not anything thrown
        // later inside the continuation.
        try
        {
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    // Any status other than Available only logs, and Firebase is left
                    // uninitialized.
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError(
                      "Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        catch (Exception e)
        {
            Debug.LogError("DRAVAVAN## Unable to CheckAndFixDependenciesAsync : " + e.Message);
        }
    }

    #region Init Condition-Desktop

    private void InitializeFirebase()
    {
        try
        {
            fbApp = FirebaseApp.DefaultInstance;
            // Records an analytics event named InitFireBase with parameter Success set to 1.
            FirebaseAnalytics.LogEvent("InitFireBase", "Success", 1);
            AndroidLog("Firebase Initialized");
            // Defaults are registered before the fetch starts, so reads made while it is in
            // flight, or after it fails, still get a db_name value.
            GetRemoteConfig();
            FetchDataAsync();
        }
        catch (Exception e)
        {
            Debug.LogError("DRAVAVAN## Unable to InitializeFirebase : " + e.Message);
        }
    }
    #endregion Init Condition-Desktop

    /*Set Database Name*/
    public void GetRemoteConfig()
    {
        try
        {
            // db_name falls back to CommonDB.info until fetched values are activated.
            var defaults = new System.Collections.Generic.Dictionary<string, object>{
                { "db_name", "CommonDB.info" }
            };
            FirebaseRemoteConfig.SetDefaults(defaults);
        }
        catch (Exception e)
        {
            Debug.LogError("DRAVAVAN## Unable to GetRemoteConfig : " + e.Message);
        }
    }

    public Task FetchDataAsync()
    {
        try
        {
            Debug.Log("Fetching data...");
            // The two-hour TimeSpan is the cache expiration: values fetched less than two hours
            // ago are reused instead of fetched again.
            System.Threading.Tasks.Task fetchTask = FirebaseRemoteConfig.FetchAsync(
                new TimeSpan(2, 0, 0));
            // Returns the continuation, so waiting on the result also waits for FetchComplete; if
            // starting the fetch throws, the caller gets null instead of a task.
            return fetchTask.ContinueWith(FetchComplete);
        }
        catch (Exception e)
        {
            Debug.LogError("DRAVAVAN## Unable to FetchDataAsync : " + e.Message);
            return null;
        }
    }

    void FetchComplete(Task fetchTask)
    {
        try
        {
            // Canceled and faulted are checked first because a canceled or faulted task also
            // reports IsCompleted as true.
            if (fetchTask.IsCanceled)
            {
                Debug.Log("Fetch canceled.");
            }
            else if (fetchTask.IsFaulted)
            {
                Debug.Log("Fetch encountered an error.");
            }
            else if (fetchTask.IsCompleted)
            {
                Debug.Log("Fetch completed successfully!");
            }

            // The task state above is only logged; activation is decided by the config's own
            // LastFetchStatus.
            var info = FirebaseRemoteConfig.Info;
            switch (info.LastFetchStatus)
            {
                case LastFetchStatus.Success:
                    // Fetched values stay inactive until this call, so only a successful fetch
                    // changes what remote-config reads return.
                    FirebaseRemoteConfig.ActivateFetched();
                    Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                           info.FetchTime));
                    break;
                case LastFetchStatus.Failure:
                    // Failure reasons other than Error and Throttled log nothing.
                    switch (info.LastFetchFailureReason)
                    {
                        case FetchFailureReason.Error:
                            Debug.Log("Fetch failed for unknown reason");
                            break;
                        case FetchFailureReason.Throttled:
                            Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                            break;
                    }
                    break;
                case LastFetchStatus.Pending:
                    Debug.Log("Latest Fetch call still pending.");
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("DRAVAVAN## Unable to FetchComplete : " + e.Message);
        }
    }
    void AndroidLog(object message)
    {
        Debug.Log(message);
    }
}
