// Stands in for Android.Runtime.GeneratedEnumAttribute (Mono.Android).
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
