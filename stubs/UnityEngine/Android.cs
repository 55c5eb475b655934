// Stand-in for the Unity engine: the phone's Java side. Each call is logged and answered with a plain default;
// no purchase is ever answered as paid.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        static T Answer<T>(string what)
        {
            Debug.Log("AndroidJava: " + what);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what) : default(T);
        }
        string Describe(string kind, string name, object[] args) => className + "." + kind + " " + name + "(" + string.Join(", ", args ?? new object[0]) + ")";

        public void Call(string methodName, params object[] args) => Answer<object>(Describe("Call", methodName, args));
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
