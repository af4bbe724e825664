/*
 * Creates a COM object from a CLSID string via its registered type and casts it to T.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelberia.Editor.Avalonia.Win.Native;

public class ClsidCreator
{
    public static T CoCreateInstance<T>(string clsid)
    {
        return (T) Activator.CreateInstance(Type.GetTypeFromCLSID(Guid.Parse(clsid))!)!;
    }

    public const string TaskbarList = "56FDF344-FD6D-11d0-958A-006097C9A090";
}
