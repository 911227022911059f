// Stand-in for the Unity engine (UnityEngine): Android Java bridge types; never reached on this platform.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject() { }
        public void CallStatic(string methodName, params object[] args) => throw new NotSupportedException("No Android runtime");
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new NotSupportedException("No Android runtime"); }
    }
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }
}
