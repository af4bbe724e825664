/*
 * Defines the Avalonia-based login dialog that the Mac login flow uses, adding one static hook
 * that only writes a console line.
 */
using System;

namespace Pelberia.Security.IdentityServer.Mac;

public class IdentityLoginDialogMac : IdentityLoginDialogMacBaseAvWnd, ILoginModalBrowserDialog
{
    public static void InitBeforeMonoMacApplicationInit()
    {
        Console.WriteLine("IdentityLoginDialogMac+InitBeforeMonoMacApplicationInit now we can safelly call AppKit.NSApplication.Init() and use identitylogin dialog on mac ...");
    }
}
