// Stand-in for the Unity engine: the phone's Java side. Each call is logged and answered with a plain default;
// a purchase is answered as not paid, never as paid; an app counts as installed once its store page was opened.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        static readonly System.Collections.Generic.HashSet<string> Installed = new System.Collections.Generic.HashSet<string>();
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        static T Answer<T>(string what)
        {
            Debug.Log("AndroidJava: " + what);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what) : default(T);
        }
        string Describe(string kind, string name, object[] args) => className + "." + kind + " " + name + "(" + string.Join(", ", args ?? new object[0]) + ")";

        public void Call(string methodName, params object[] args)
        {
            Answer<object>(Describe("Call", methodName, args));
            // The billing side answers a purchase as not paid: a store error code (1, cancelled) to its listeners.
            if (methodName == "launchPurchaseFlow")
                foreach (var g in EngineLoop.objects.ToArray())
                    if (g.activeInHierarchy) g.SendMessage("onUnexpectedErrorInStore", "1", SendMessageOptions.DontRequireReceiver);
            // An app counts as installed once the game has opened its store page (the user installs it there).
            if (methodName == "showApp") Installed.Add((string)args[0]);
            if (methodName == "isAppAvailable")
                EngineLoop.objects.Find(g => g.name == (string)args[0])?.SendMessage("onAppCheckedInstall", Installed.Contains((string)args[1]) ? "true" : "false");
        }
        public T Call<T>(string methodName, params object[] args) => Answer<T>(Describe("Call", methodName, args));
        public void CallStatic(string methodName, params object[] args) => Answer<object>(Describe("CallStatic", methodName, args));
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(Describe("CallStatic", methodName, args));
        public T Get<T>(string fieldName) => Answer<T>(Describe("Get", fieldName, null));
        public T GetStatic<T>(string fieldName) => Answer<T>(Describe("GetStatic", fieldName, null));
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
