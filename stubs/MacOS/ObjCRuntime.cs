// Stand-in for MonoMac.ObjCRuntime (the MonoMac / Xamarin.Mac bindings are not served on NuGet):
// selectors, classes and objc_msgSend, called straight on the Objective-C runtime of macOS.
using System.Runtime.InteropServices;

namespace MonoMac.ObjCRuntime
{
    public static class Selector
    {
        [DllImport(Messaging.LibObjC, EntryPoint = "sel_registerName")]
        private static extern IntPtr sel_registerName(string name);

        public static IntPtr GetHandle(string name) => sel_registerName(name);
    }

    public static class Class
    {
        [DllImport(Messaging.LibObjC, EntryPoint = "objc_getClass")]
        private static extern IntPtr objc_getClass(string name);

        public static IntPtr GetHandle(string name) => objc_getClass(name);
    }

    /// <summary>
    /// Only five objc_msgSend signatures exist here, each with at most one pointer argument;
    /// MonoMac's Messaging offers many more argument and return combinations.
    /// </summary>
    public static class Messaging
    {
        internal const string LibObjC = "/usr/lib/libobjc.dylib";

        [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
        public static extern IntPtr IntPtr_objc_msgSend(IntPtr receiver, IntPtr selector);

        [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
        public static extern IntPtr IntPtr_objc_msgSend_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

        [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
        public static extern void void_objc_msgSend(IntPtr receiver, IntPtr selector);

        [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
        public static extern void void_objc_msgSend_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

        [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
        public static extern bool bool_objc_msgSend(IntPtr receiver, IntPtr selector);
    }
}
