/*
 * Registers the app bundle as the default macOS handler for one URL scheme and receives the GetURL
 * Apple Events sent when such a URL is opened, passing each matching URL string to the injected
 * IUriHandler. EnsureCustomSchemeAssociation must run before any URL arrives, because it is what
 * installs this object as the event handler.
 */
using System;
using CoreServices;
using Foundation;
using ObjCRuntime;
using Pelberia.Client.Communication.Interfaces;

namespace Pelberia.Client.Communication.Services
{
    public class CustomAppSchemeServiceBase : NSObject, ICustomAppSchemeService
    {
        private readonly IUriHandler _uriHander;
        private readonly string _uriScheme;

        public CustomAppSchemeServiceBase(IUriHandler uriHandler, string uriScheme)
        {
            // An empty scheme would match every string as a prefix; it is rejected here along with
            // null, both as ArgumentNullException.
            if (String.IsNullOrEmpty(uriScheme))
            {
                throw new ArgumentNullException(nameof(uriScheme));
            }

            _uriHander = uriHandler ?? throw new ArgumentNullException(nameof(uriHandler));
            _uriScheme = uriScheme;
        }

        public void EnsureCustomSchemeAssociation()
        {
            LaunchServices.SetDefaultHandlerForUrlScheme(_uriScheme, NSBundle.MainBundle.BundleIdentifier);
            // The selector text must equal the Export name on HandleGetURLEvent, or the
            // Objective-C runtime cannot find the method to call.
            NSAppleEventManager.SharedAppleEventManager.SetEventHandler(this, new Selector("handleGetURLEvent:withReplyEvent:"),
                AEEventClass.Internet, AEEventID.GetUrl);
        }

        [Export("handleGetURLEvent:withReplyEvent:")]
        private void HandleGetURLEvent(NSAppleEventDescriptor evt, NSAppleEventDescriptor replyEvent)
        {
            // Apple Event descriptor lists are 1-based, so the loop runs from 1 through
            // NumberOfItems inclusive; strings starting with the scheme are forwarded and the rest
            // are skipped.
            for(int i = 1; i <= evt.NumberOfItems; i++)
            {
                NSAppleEventDescriptor descriptor = evt.DescriptorAtIndex(i);
                if (!String.IsNullOrEmpty(descriptor.StringValue) && descriptor.StringValue.StartsWith(_uriScheme, StringComparison.InvariantCulture))
                {
                    ProcessInitArguments(descriptor.StringValue);
                }
            }            
        }

        public bool ProcessInitArguments(string parameters)
        {
            // Always returns true; an exception thrown by the handler propagates to the caller.
            _uriHander.Handle(parameters);
            return true;
        }
    }
}
