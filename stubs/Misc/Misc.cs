// Stand-in for the Unity engine (AOT, TMPro, UnityEngine.AI): the attribute and the namespaces the scripts name.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}

namespace TMPro { }

namespace UnityEngine.AI { }
