// Stand-in for Il2CppInterop: without an IL2CPP runtime, a type is its managed type and a delegate
// is converted by binding the same method to the type asked for.
using System;

namespace Il2CppInterop.Runtime
{
    public static class Il2CppType
    {
        public static Type Of<T>() => typeof(T);
    }

    public static class DelegateSupport
    {
        public static T ConvertDelegate<T>(Delegate @delegate) where T : Delegate
            => (T)Delegate.CreateDelegate(typeof(T), @delegate.Target, @delegate.Method);
    }
}
