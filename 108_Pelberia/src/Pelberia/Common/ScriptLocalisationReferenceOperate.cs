/*
 * Stores only public strings, which Unity serializes and lets be set per instance in the
 * inspector. The class has no methods, so other scripts read these fields directly, one field per
 * message.
 */
using UnityEngine;

namespace Pelberia.Common
{
    public class ScriptLocalisationReferenceOperate:MonoBehaviour
    {
        /// <summary>
        /// Shared button labels.
        /// </summary>
        public string Ok;
        public string Cancel;
        public string RetryCaps;
        public string QuitCaps;

        /// <summary>
        /// Strings for scenario import and for sharing, deleting and saving files.
        /// </summary>
        public string ScenarioImportFinished;
        public string ScenarioStepsPlaced;
        public string ShareFile1;
        public string ShareFile2;
        public string DeleteFile;
        public string GenericError;
        public string SaveChanges;
        public string FinishImportAndContinue;

        /// <summary>
        /// Strings for users joining and leaving, chat, support tickets, paging, media capture and
        /// loading, and file details.
        /// </summary>
        public string StepsPlaced;
        public string CombinedPrefixUser;
        public string UserHasJoined;
        public string UserHasLeft;
        public string UserHasStartedChat;
        public string UserHasClosedChat;
        public string OpenSupportTicket;
        public string CloseSupportSession;
        public string CancelCupportTicket;
        public string ChangeFile;
        public string Page;
        public string Of;
        public string CaptureImage;
        public string CaptureVideo;
        public string LoadImage;
        public string LoadVideo;
        public string NoDescription;
        public string NoThumbnail;
        public string AddThumbnail;
        public string Modified;
        public string FileSize;
        public string FileName;
        public string Loading;
        public string RestartApp;
        public string NoticeAfterRestart;

        /// <summary>
        /// Further dialog labels.
        /// </summary>
        public string Name;
        public string Accept;
        public string Decline;
        public string Yes;
    }
}
