// Stand-in for the Unity engine: AndroidJavaClass/AndroidJavaObject (the phone's Java side,
// answered by Host.JavaHandler) and AOT.MonoPInvokeCallbackAttribute.
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) : this(className)
        {
            Host.Java(className, "<init>", args);
        }
        internal AndroidJavaObject(string className)
        {
            if (Host.JavaHandler == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            this.className = className;
        }

        static T Convert<T>(object result, string owner)
        {
            if (result == null)
                return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(owner) : default;
            if (result is T t) return t;
            if (typeof(T) == typeof(string)) return (T)(object)result.ToString();
            return (T)System.Convert.ChangeType(result, typeof(T));
        }
        public void Call(string methodName, params object[] args) => Host.Java(className, methodName, args);
        public T Call<T>(string methodName, params object[] args) => Convert<T>(Host.Java(className, methodName, args), className + "." + methodName);
        public void CallStatic(string methodName, params object[] args) => Host.Java(className, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Convert<T>(Host.Java(className, methodName, args), className + "." + methodName);
        public T Get<T>(string fieldName) => Convert<T>(Host.Java(className, fieldName, new object[0]), className + "." + fieldName);
        public T GetStatic<T>(string fieldName) => Convert<T>(Host.Java(className, fieldName, new object[0]), className + "." + fieldName);
        /// <summary>
        /// Does nothing in this stub, whereas Unity's Dispose releases the reference to the Java
        /// object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
