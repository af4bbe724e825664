// Stand-in for MonoMac.Foundation (the MonoMac / Xamarin.Mac bindings are not served on NuGet):
// NSObject over a native handle, NSString and NSBundle, through the Objective-C runtime of macOS.
using System.Runtime.InteropServices;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
    public class NSObject
    {
        public NSObject(IntPtr handle) => Handle = handle;

        public IntPtr Handle { get; }

        /// <summary>The object's -description.</summary>
        public override string ToString()
            => NSString.ToManaged(Messaging.IntPtr_objc_msgSend(Handle, Selector.GetHandle("description")));
    }

    public class NSString : NSObject
    {
        public NSString(string value)
            : base(Create(value))
        {
        }

        private static IntPtr Create(string value)
        {
            var utf8 = Marshal.StringToCoTaskMemUTF8(value);
            try
            {
                return Messaging.IntPtr_objc_msgSend_IntPtr(Class.GetHandle("NSString"), Selector.GetHandle("stringWithUTF8String:"), utf8);
            }
            finally
            {
                Marshal.FreeCoTaskMem(utf8);
            }
        }

        internal static string ToManaged(IntPtr nsString)
            => nsString == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(Messaging.IntPtr_objc_msgSend(nsString, Selector.GetHandle("UTF8String")));
    }

    public class NSBundle : NSObject
    {
        private NSBundle(IntPtr handle) : base(handle)
        {
        }

        /// <summary>[NSBundle bundleWithPath:]; null when there is no bundle at the path.</summary>
        public static NSBundle FromPath(string path)
        {
            var handle = Messaging.IntPtr_objc_msgSend_IntPtr(Class.GetHandle("NSBundle"), Selector.GetHandle("bundleWithPath:"), new NSString(path).Handle);
            return handle == IntPtr.Zero ? null : new NSBundle(handle);
        }

        /// <summary>-objectForInfoDictionaryKey:; null when the key is missing.</summary>
        public NSObject ObjectForInfoDictionary(string key)
        {
            var handle = Messaging.IntPtr_objc_msgSend_IntPtr(Handle, Selector.GetHandle("objectForInfoDictionaryKey:"), new NSString(key).Handle);
            return handle == IntPtr.Zero ? null : new NSObject(handle);
        }

        /// <summary>-load: loads the bundle's code.</summary>
        public bool Load() => Messaging.bool_objc_msgSend(Handle, Selector.GetHandle("load"));
    }
}
