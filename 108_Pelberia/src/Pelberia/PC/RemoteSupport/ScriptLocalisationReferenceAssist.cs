/*
 * Holds only public strings that Unity serializes for setting in the inspector. PrintCostumerName
 * passes NoActiveBackend and DetectingBackend to GetLocalizedText, so those two fields serve as
 * localization keys there. The other fields cover dialogs for sessions, licenses, video requests
 * and file sharing.
 */
using UnityEngine;

namespace Pelberia.PC.RemoteSupport
{
    public class ScriptLocalisationReferenceAssist:MonoBehaviour
    {
        public string Ok;
        public string Cancel;
        public string None;
        public string ExitSpace;
        public string ExitSession;
        public string CantLoadAnotherSpace;
        public string CantLoadAnotherSession;
        public string LastUserLeft;
        public string ConfirmChangeLicense;
        public string VideoREquestDeclined;
        public string UserAlreadyInCall1;
        public string UserAlreadyInCall2;
        public string OpenExternalBrowser;
        public string NoLicense;
        public string InvalidLicense;
        public string NoActiveBackend;
        public string DetectingBackend;
        public string VideoDataTimeout;
        public string VideoRequestDeclined;
        public string VideoRequestTimeout;
        public string VideoRequestError;
        public string UserNameEmpty;
        public string LicenseKeyEmpty;
        public string ShareFileAccept;
        public string ShareFileDecline;
        public string ShareFileFail;
    }
}
