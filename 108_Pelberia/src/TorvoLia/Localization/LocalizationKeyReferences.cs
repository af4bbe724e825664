/*
 * Turns each member of the nested Keys enum into the string key it stands for, using a static
 * dictionary built once when the class is first used. Callers pass a Keys value to GetKey, which
 * indexes KeyReferenceMap and returns the stored string; it computes nothing else. The enum gives
 * compile-time names, and the dictionary supplies the exact string. For most members that string
 * equals the member name, but for two it has a space where the name has its last underscore. The
 * code depends on one rule: the enum and the dictionary stay in step, because a member with no
 * entry makes GetKey throw.
 */
using System.Collections.Generic;


namespace TorvoLia.Localization
{
    /// <summary>
    /// Has only static members, so an instance is never needed; the implicit public constructor
    /// still lets one be created, but an instance carries no state.
    /// </summary>
    public class LocalizationKeyReferences
    {


        /// <summary>
        /// The collection initializer calls Add once per entry while the type is initialized. A
        /// duplicate enum key among the entries would make Add throw ArgumentException, which
        /// surfaces as a TypeInitializationException on first use of the class. The field is
        /// public, static and not readonly, so code elsewhere can add, remove or replace entries,
        /// or assign a whole new dictionary, and every later GetKey call sees that change.
        /// Dictionary is not synchronized, so writes made alongside reads from other threads need
        /// outside locking.
        /// </summary>
        public static Dictionary<Keys, string> KeyReferenceMap = new()
        {
            {Keys.Settings_ClearingCache, "Settings_ClearingCache"},



            { Keys.Generic_Operator, "Generic_Operator"},

            { Keys.Generic_Space, "Generic_Space"},

            { Keys.Generic_Name, "Generic_Name"},

            { Keys.Generic_Settings, "Generic_Settings"},

            { Keys.Generic_User, "Generic_User"},

            { Keys.Generic_Legal, "Generic_Legal"},

            { Keys.Generic_Filter, "Generic_Filter"},

            { Keys.Generic_LastModified, "Generic_LastModified"},

            { Keys.Generic_Size, "Generic_Size"},

            { Keys.Generic_Title, "Generic_Title"},

            { Keys.Generic_Type, "Generic_Type"},

            { Keys.Generic_Cancel, "Generic_Cancel"},

            { Keys.Generic_Ok, "Generic_Ok"},

            { Keys.Generic_None, "Generic_None"},

            { Keys.Generic_Uploading, "Generic_Uploading"},

            { Keys.Generic_Retry, "Generic_Retry"},

            { Keys.Generic_Quit, "Generic_Quit"},

            { Keys.Generic_Model, "Generic_Model"},

            { Keys.Generic_Image, "Generic_Image"},

            { Keys.Generic_Pdf, "Generic_Pdf"},

            { Keys.Generic_Video, "Generic_Video"},

            { Keys.Generic_Loading, "Generic_Loading"},

            { Keys.Generic_QuitCaps, "Generic_QuitCaps"},

            { Keys.Generic_RetryCaps, "Generic_RetryCaps"},

            { Keys.Generic_Of, "Generic_Of"},

            { Keys.Generic_Page, "Generic_Page"},

            { Keys.Generic_Modified, "Generic_Modified"},

            { Keys.Generic_FileSize, "Generic_FileSize"},

            { Keys.Generic_Filename, "Generic_Filename"},




            { Keys.AssistMenu_PickASpace, "AssistMenu_PickASpace"},

            { Keys.AssistMenu_NoSpaceLoaded, "AssistMenu_NoSpaceLoaded"},

            { Keys.AssistMenu_InfoText, "AssistMenu_InfoText"},

            { Keys.AssistMenu_CurrentUserName, "AssistMenu_CurrentUserName"},

            { Keys.AssistMenu_EnterUserNamePlaceholder, "AssistMenu_EnterUserNamePlaceholder"},

            { Keys.AssistMenu_CurrentLicenseKey, "AssistMenu_CurrentLicenseKey"},

            { Keys.AssistMenu_EnterLicenseKeyPlaceholder, "AssistMenu_EnterLicenseKeyPlaceholder"},

            { Keys.AssistMenu_NoActiveBackend, "AssistMenu_NoActiveBackend"},

            { Keys.AssistMenu_DetectingBackend, "AssistMenu_DetectingBackend"},

            { Keys.AssistMenu_ChangeName, "AssistMenu_ChangeName"},

            { Keys.AssistMenu_ChangeLicense, "AssistMenu_ChangeLicense"},

            { Keys.AssistMenu_PricavyPolicy, "AssistMenu_PricavyPolicy"},

            { Keys.AssistMenu_UnityPrivacyPolicy, "AssistMenu_UnityPrivacyPolicy"},

            { Keys.AssistMenu_AssistRequests, "AssistMenu_AssistRequests"},

            { Keys.AssistMenu_OpenSpace, "AssistMenu_OpenSpace"},

            { Keys.AssistMenu_Settigns, "AssistMenu_Settigns"},

            { Keys.AssistMenu_Exit, "AssistMenu_Exit"},

            { Keys.AssistMenu_SpawnLead, "AssistMenu_SpawnLead"},

            { Keys.AssistMenu_ChatButton, "AssistMenu_ChatButton"},

            { Keys.AssistMenu_AddBeacon, "AssistMenu_AddBeacon"},

            { Keys.AssistMenu_AddArrow, "AssistMenu_AddArrow"},

            { Keys.AssistMenu_AddCircle, "AssistMenu_AddCircle"},

            { Keys.AssistMenu_SelectUser, "AssistMenu_SelectUser"},

            { Keys.AssistMenu_ShareMedia, "AssistMenu_ShareMedia"},

            { Keys.AssistMenu_SearchTagInputPlaceholder, "AssistMenu_SearchTagInputPlaceholder"},

            { Keys.AssistMenu_Media, "AssistMenu_Media"},

            { Keys.AssistMenu_UserNameEmpty, "AssistMenu_UserNameEmpty"},

            { Keys.AssistMenu_LicenseKeyEmpty, "AssistMenu_LicenseKeyEmpty"},

            { Keys.AssistMenu_Clear, "AssistMenu_Clear"},

            { Keys.AssistMenu_ResetViewButton, "AssistMenu_ResetViewButton"},




            { Keys.AssistPopup_LastUserHasLeft, "AssistPopup_LastUserHasLeft"},

            { Keys.AssistPopup_CantJoinAnotherSession, "AssistPopup_CantJoinAnotherSession"},

            { Keys.AssistPopup_CantLoadAnotherSpace, "AssistPopup_CantLoadAnotherSpace"},

            { Keys.AssistPopup_ExitSession, "AssistPopup_ExitSession"},

            { Keys.AssistPopup_ExitSpace, "AssistPopup_ExitSpace"},

            { Keys.AssistPopup_ConfirmChangeLicense, "AssistPopup_ConfirmChangeLicense"},

            { Keys.AssistPopup_UserAlreadyInCall2, "AssistPopup_UserAlreadyInCall2"},

            { Keys.AssistPopup_UserAlreadyInCall1, "AssistPopup_UserAlreadyInCall1"},

            { Keys.AssistPopup_VideoRequestDeclined, "AssistPopup_VideoRequestDeclined"},

            { Keys.AssistPopup_VideoRequestError, "AssistPopup_VideoRequestError"},

            { Keys.AssistPopup_VideoConnectionFailed, "AssistPopup_VideoConnectionFailed"},

            { Keys.AssistPopup_VideoClientError, "AssistPopup_VideoClientError"},

            { Keys.AssistPopup_VideoDataTimeout, "AssistPopup_VideoDataTimeout"},

            { Keys.AssistPopup_OpenExternalBrowser, "AssistPopup_OpenExternalBrowser"},

            { Keys.AssistPopup_NoLicense, "AssistPopup_NoLicense"},

            { Keys.AssistPopup_InvalidLicense, "AssistPopup_InvalidLicense"},

            { Keys.AssistPopup_VideoRequestTimeout, "AssistPopup_VideoRequestTimeout"},

            { Keys.AssistPopup_ShareFileAccept, "AssistPopup_ShareFileAccept"},

            { Keys.AssistPopup_ShareFileDecline, "AssistPopup_ShareFileDecline"},

            { Keys.AssistPopup_ShareFileFail, "AssistPopup_ShareFileFail"},

            { Keys.AssistPopup_AnchorSystemIsAligning, "AssistPopup_AnchorSystemIsAligning"},

            { Keys.AssistPopup_AnchorSystemDoneAligning, "AssistPopup_AnchorSystemDoneAligning"},



            { Keys.OperateMenu_Onboarding_EnterPin_Description, "OperateMenu_Onboarding_EnterPin_Description"},

            { Keys.OperateMenu_Onboarding_EnterPin_Header, "OperateMenu_Onboarding_EnterPin_Header"},

            { Keys.OperateMenu_Onboarding_StartAuthor_btnEditSpace, "OperateMenu_Onboarding_StartAuthor_btnEditSpace"},

            { Keys.OperateMenu_Onboarding_StartAuthor_btnNewSpace, "OperateMenu_Onboarding_StartAuthor_btnNewSpace"},

            { Keys.OperateMenu_Onboarding_StartAuthor_Header, "OperateMenu_Onboarding_StartAuthor_Header"},

            { Keys.OperateMenu_Onboarding_SelectContent_Header, "OperateMenu_Onboarding_SelectContent_Header"},

            { Keys.OperateMenu_Onboarding_NewSpace_Header, "OperateMenu_Onboarding_NewSpace_Header"},

            { Keys.OperateMenu_Onboarding_NewSpace_Description, "OperateMenu_Onboarding_NewSpace_Description"},

            { Keys.OperateMenu_Onboarding_RoomScan_Description, "OperateMenu_Onboarding_RoomScan_Description"},

            { Keys.OperateMenu_Onboarding_RoomScan_Header, "OperateMenu_Onboarding_RoomScan_Header"},

            { Keys.OperateMenu_Onboarding_AdjustScan_Description, "OperateMenu_Onboarding_AdjustScan_Description"},

            { Keys.OperateMenu_Onboarding_AdjustScan_Header, "OperateMenu_Onboarding_AdjustScan_Header"},

            { Keys.OperateMenu_Onboarding_UploadScan_Description, "OperateMenu_Onboarding_UploadScan_Description"},

            { Keys.OperateMenu_Onboarding_UploadScan_Header, "OperateMenu_Onboarding_UploadScan_Header"},

            { Keys.OperateMenu_Onboarding_PrepareRoom_Description, "OperateMenu_Onboarding_PrepareRoom_Description"},

            { Keys.OperateMenu_Onboarding_PrepareRoom_Header, "OperateMenu_Onboarding_PrepareRoom_Header"},

            { Keys.OperateMenu_Onboarding_EnterLicense_Description, "OperateMenu_Onboarding_EnterLicense_Description"},

            { Keys.OperateMenu_Onboarding_EnterLicense_Header, "OperateMenu_Onboarding_EnterLicense_Header"},

            { Keys.OperateMenu_Onboarding_EnterUsername_Description, "OperateMenu_Onboarding_EnterUsername_Description"},

            { Keys.OperateMenu_Onboarding_EnterUsername_Header, "OperateMenu_Onboarding_EnterUsername_Header"},

            { Keys.OperateMenu_Onboarding_ClearCache_Description, "OperateMenu_Onboarding_ClearCache_Description"},

            { Keys.OperateMenu_Onboarding_ClearCache_Header, "OperateMenu_Onboarding_ClearCache_Header"},

            { Keys.OperateMenu_Onboarding_LoadingSpinner_Description, "OperateMenu_Onboarding_LoadingSpinner_Description"},

            { Keys.OperateMenu_Onboarding_LoadingSpinner_Header, "OperateMenu_Onboarding_LoadingSpinner_Header"},

            { Keys.OperateMenu_Onboarding_AlignMenu_Description, "OperateMenu_Onboarding_AlignMenu_Description"},

            { Keys.OperateMenu_Onboarding_AlignMenu_Header, "OperateMenu_Onboarding_AlignMenu_Header"},

            { Keys.OperateMenu_Onboarding_Settings_TechnologiesPolicy, "OperateMenu_Onboarding_Settings_TechnologiesPolicy"},

            { Keys.OperateMenu_Onboarding_Settings_PrivacyPolicy, "OperateMenu_Onboarding_Settings_PrivacyPolicy"},

            { Keys.OperateMenu_Onboarding_Settings_Header, "OperateMenu_Onboarding_Settings_Header"},

            { Keys.OperateMenu_Onboarding_Login_btnSettings, "OperateMenu_Onboarding_Login_btnSettings"},

            { Keys.OperateMenu_Onboarding_Login_btnLoginAuthor, "OperateMenu_Onboarding_Login_btnLoginAuthor"},

            { Keys.OperateMenu_Onboarding_Login_btnLoginViewer, "OperateMenu_Onboarding_Login_btnLoginViewer"},

            { Keys.OperateMenu_Onboarding_Login_Header, "OperateMenu_Onboarding_Login_Header"},

            { Keys.OperateMenu_Onboarding_Settings_btnCahngeUserName, "OperateMenu_Onboarding_Settings_btnCahngeUserName"},

            { Keys.OperateMenu_Onboarding_Settings_btnCahngeLicense, "OperateMenu_Onboarding_Settings_btnCahngeLicense"},



            { Keys.OperateMenu_Space_AuthorMain_btnSaveQuit, "OperateMenu_Space_AuthorMain_btnSaveQuit"},

            { Keys.OperateMenu_Space_AuthorMain_btnScenario, "OperateMenu_Space_AuthorMain_btnScenario"},

            { Keys.OperateMenu_Space_AuthorMain_btnPlaceStatic, "OperateMenu_Space_AuthorMain_btnPlaceStatic"},

            { Keys.OperateMenu_Space_AuthorMain_Header, "OperateMenu_Space_AuthorMain_Header"},

            { Keys.OperateMenu_Space_SavingChanges_Description, "OperateMenu_Space_SavingChanges_Description"},

            { Keys.OperateMenu_Space_SavingChanges_Header, "OperateMenu_Space_SavingChanges_Header"},

            { Keys.OperateMenu_Space_ViewerMain_btnExit, "OperateMenu_Space_ViewerMain_btnExit"},

            { Keys.OperateMenu_Space_ViewerMain_btnLoadIoT, "OperateMenu_Space_ViewerMain_btnLoadIoT"},

            { Keys.OperateMenu_Space_ViewerMain_btnLoadScenario, "OperateMenu_Space_ViewerMain_btnLoadScenario"},

            { Keys.OperateMenu_Space_ViewerMain_Header, "OperateMenu_Space_ViewerMain_Header"},

            { Keys.OperateMenu_Space_ViewerSelectIoT_Header, "OperateMenu_Space_ViewerSelectIoT_Header"},

            { Keys.OperateMenu_Space_ViewerIoT_btnCloseIoT, "OperateMenu_Space_ViewerIoT_btnCloseIoT"},

            { Keys.OperateMenu_Space_ViewerIoT_Header, "OperateMenu_Space_ViewerIoT_Header"},

            { Keys.OperateMenu_Space_ContentMain_btnPlaceNew, "OperateMenu_Space_ContentMain_btnPlaceNew"},

            { Keys.OperateMenu_Space_ContentMain_Header, "OperateMenu_Space_ContentMain_Header"},

            { Keys.OperateMenu_Space_PlaceStatic_Header, "OperateMenu_Space_PlaceStatic_Header"},

            { Keys.OperateMenu_Space_IotMain_btnEditExisting, "OperateMenu_Space_IotMain_btnEditExisting"},

            { Keys.OperateMenu_Space_IotMain_btnCreateNew, "OperateMenu_Space_IotMain_btnCreateNew"},

            { Keys.OperateMenu_Space_IotMain_Header, "OperateMenu_Space_IotMain_Header"},

            { Keys.OperateMenu_Space_CreateIot_Description, "OperateMenu_Space_CreateIot_Description"},

            { Keys.OperateMenu_Space_CreateIot_Header, "OperateMenu_Space_CreateIot_Header"},

            { Keys.OperateMenu_Space_SelectIot_Header, "OperateMenu_Space_SelectIot_Header"},

            { Keys.OperateMenu_Space_EditIotMenu_btnSave, "OperateMenu_Space_EditIotMenu_btnSave"},

            { Keys.OperateMenu_Space_EditIotMenu_btnAddView, "OperateMenu_Space_EditIotMenu_btnAddView"},

            { Keys.OperateMenu_Space_EditIotMenu_Header, "OperateMenu_Space_EditIotMenu_Header"},


            { Keys.OperateMenu_Scenario_ChooseScenario_Header, "OperateMenu_Scenario_ChooseScenario_Header"},

            { Keys.OperateMenu_Scenario_Loading_Description, "OperateMenu_Scenario_Loading_Description"},

            { Keys.OperateMenu_Scenario_Loading_Header, "OperateMenu_Scenario_Loading_Header"},

            { Keys.OperateMenu_Scenario_ViewerScenario_btbCloseScenario, "OperateMenu_Scenario_ViewerScenario_btbCloseScenario"},

            { Keys.OperateMenu_Scenario_ViewerScenario_Header, "OperateMenu_Scenario_ViewerScenario_Header"},

            { Keys.OperateMenu_Scenario_AuthorMain_btnImport, "OperateMenu_Scenario_AuthorMain_btnImport"},

            { Keys.OperateMenu_Scenario_AuthorMain_btnEdit, "OperateMenu_Scenario_AuthorMain_btnEdit"},

            { Keys.OperateMenu_Scenario_AuthorMain_btnCreate, "OperateMenu_Scenario_AuthorMain_btnCreate"},

            { Keys.OperateMenu_Scenario_AuthorMain_Header, "OperateMenu_Scenario_AuthorMain_Header"},

            { Keys.OperateMenu_Scenario_CreateNew_Description, "OperateMenu_Scenario_CreateNew_Description"},

            { Keys.OperateMenu_Scenario_CreateNew_Header, "OperateMenu_Scenario_CreateNew_Header"},

            { Keys.OperateMenu_Scenario_Load_Header, "OperateMenu_Scenario_Load_Header"},

            { Keys.OperateMenu_Scenario_EditMenu_btnSave, "OperateMenu_Scenario_EditMenu_btnSave"},

            { Keys.OperateMenu_Scenario_EditMenu_btnEditDescription, "OperateMenu_Scenario_EditMenu_btnEditDescription"},

            { Keys.OperateMenu_Scenario_EditMenu_btnPlaceStep, "OperateMenu_Scenario_EditMenu_btnPlaceStep"},

            { Keys.OperateMenu_Scenario_EditMenu_Header, "OperateMenu_Scenario_EditMenu_Header"},

            { Keys.OperateMenu_Scenario_PlaceContent_Header, "OperateMenu_Scenario_PlaceContent_Header"},

            { Keys.OperateMenu_Scenario_SelectImportFrom_Header, "OperateMenu_Scenario_SelectImportFrom_Header"},

            { Keys.OperateMenu_Scenario_SelectImportScenario, "OperateMenu_Scenario_SelectImportScenario"},

            { Keys.OperateMenu_Scenario_NameNewScenario_Description, "OperateMenu_Scenario_NameNewScenario_Description"},

            { Keys.OperateMenu_Scenario_NameNewScenario_Header, "OperateMenu_Scenario_NameNewScenario_Header"},

            { Keys.OperateMenu_Scenario_PlaceSteps_Header, "OperateMenu_Scenario_PlaceSteps_Header"},

            { Keys.OperateMenu_Scenario_StepsPlaced, "OperateMenu_Scenario_StepsPlaced"},

            { Keys.OperateMenu_Scenario_ImportFinished, "OperateMenu_Scenario_ImportFinished"},



            { Keys.OperateMenu_MediaCapture_TapToTakeImage, "OperateMenu_MediaCapture_TapToTakeImage"},

            { Keys.OperateMenu_MediaCapture_TapToTakeVideo, "OperateMenu_MediaCapture_TapToTakeVideo"},

            { Keys.OperateMenu_MediaCapture_TapToStopVideo, "OperateMenu_MediaCapture_TapToStopVideo"},

            { Keys.OperateMenu_MediaCapture_btnSave, "OperateMenu_MediaCapture_btnSave"},

            { Keys.OperateMenu_MediaCapture_Uploading, "OperateMenu_MediaCapture_Uploading"},

            { Keys.OperateMenu_MediaCapture_Processing, "OperateMenu_MediaCapture_Processing"},

            { Keys.OperateMenu_MediaCapture_OnNetworkError, "OperateMenu_MediaCapture_OnNetworkError"},



            { Keys.BackendBrowser_SelectType, "BackendBrowser_SelectType"},

            { Keys.BackendBrowser_Description, "BackendBrowser_Description"},

            { Keys.BackendBrowser_LoadVideo, "BackendBrowser_LoadVideo"},

            { Keys.BackendBrowser_LoadImage, "BackendBrowser_LoadImage"},

            { Keys.BackendBrowser_CaptureImage, "BackendBrowser_CaptureImage"},

            { Keys.BackendBrowser_CaptureVideo, "BackendBrowser_CaptureVideo"},




            { Keys.OperatePopup_ShareFile2, "OperatePopup_ShareFile2"},

            { Keys.OperatePopup_ShareFile1, "OperatePopup_ShareFile1"},

            { Keys.OperatePopup_GenericError, "OperatePopup_GenericError"},

            { Keys.OperatePopup_DeleteFile, "OperatePopup_DeleteFile"},

            { Keys.OperatePopup_StepsPlaced, "OperatePopup_StepsPlaced"},

            { Keys.OperatePopup_SaveChanges, "OperatePopup_SaveChanges"},

            { Keys.OperatePopup_FinishImportAndContinue, "OperatePopup_FinishImportAndContinue"},

            { Keys.OperatePopup_UserHasLeft, "OperatePopup_UserHasLeft"},

            { Keys.OperatePopup_PrefixUser, "OperatePopup_PrefixUser"},

            { Keys.OperatePopup_UserHasJoined, "OperatePopup_UserHasJoined"},

            { Keys.OperatePopup_ClosedActiveChat, "OperatePopup_ClosedActiveChat"},

            { Keys.OperatePopup_RequestStartChat, "OperatePopup_RequestStartChat"},

            { Keys.OperatePopup_CancelSupportRequest, "OperatePopup_CancelSupportRequest"},

            { Keys.OperatePopup_CloseSupportSesion, "OperatePopup_CloseSupportSesion"},

            { Keys.OperatePopup_OpenSupportTicket, "OperatePopup_OpenSupportTicket"},

            { Keys.OperatePopup_ChangeFile, "OperatePopup_ChangeFile"},

            { Keys.OperatePopup_RestartApp, "OperatePopup_RestartApp"},

            { Keys.OperatePopup_NoticeAfterRestart, "OperatePopup_NoticeAfterRestart"},



            { Keys.OperateMenu_Popups_DiscardChangesSpace, "OperateMenu_Popups_DiscardChangesSpace"},

            { Keys.OperateMenu_Popups_SavingSpace, "OperateMenu_Popups_SavingSpace"},

            { Keys.OperateMenu_Popups_SaveAndQuit, "OperateMenu_Popups_SaveAndQuit"},

            { Keys.OperateMenu_Popups_DiscardChangesIot, "OperateMenu_Popups_DiscardChangesIot"},

            { Keys.OperateMenu_Popups_StopImportScenario, "OperateMenu_Popups_StopImportScenario"},

            { Keys.OperateMenu_Popups_DiscardChangesScenario, "OperateMenu_Popups_DiscardChangesScenario"},

            { Keys.OperateMenu_Popups_SavingIot, "OperateMenu_Popups_SavingIot"},

            { Keys.OperateMenu_Popups_SavingScenario, "OperateMenu_Popups_SavingScenario"},

            { Keys.OperateMenu_Popups_SaveScenario, "OperateMenu_Popups_SaveScenario"},

            { Keys.OperateMenu_Popups_ScenarioNameUnavailable, "OperateMenu_Popups_ScenarioNameUnavailable"},

            { Keys.OperateMenu_Popups_ScenarioNameEmpty, "OperateMenu_Popups_ScenarioNameEmpty"},

            { Keys.OperateMenu_Popups_Uploading, "OperateMenu_Popups_Uploading"},

            { Keys.OperateMenu_Popups_RoomScan, "OperateMenu_Popups_RoomScan"},

            { Keys.OperateMenu_Popups_Add_description, "OperateMenu_Popups_Add description"},

            { Keys.OperateMenu_Popups_SpaceNameUnavailable, "OperateMenu_Popups_SpaceNameUnavailable"},

            { Keys.OperateMenu_Popups_SpaceNameEmpty, "OperateMenu_Popups_SpaceNameEmpty"},

            { Keys.OperateMenu_Popups_NoIotDataAvailable, "OperateMenu_Popups_NoIotDataAvailable"},

            { Keys.OperateMenu_Popups_IncorrectPassword, "OperateMenu_Popups_IncorrectPassword"},

            { Keys.OperateMenu_Popups_ClearingData, "OperateMenu_Popups_ClearingData"},

            { Keys.OperateMenu_Popups_ClearCacheAndChangeBackend, "OperateMenu_Popups_ClearCacheAndChangeBackend"},

            { Keys.OperateMenu_Popups_WillCloseActiveSupportRequest, "OperateMenu_Popups_WillCloseActiveSupportRequest"},

            { Keys.OperateMenu_Popups_WillCloseActiveSupportSession, "OperateMenu_Popups_WillCloseActiveSupportSession"},

            { Keys.OperateMenu_Popups_Quit_Alignment, "OperateMenu_Popups_Quit Alignment"},

            { Keys.OperateMenu_Popups_SaveIot, "OperateMenu_Popups_SaveIot"},


            { Keys.BakendBrowser_NoDescription, "BakendBrowser_NoDescription"},

            { Keys.BakendBrowser_NoThumbnail, "BakendBrowser_NoThumbnail"},

            { Keys.BakendBrowser_AddThumbnail, "BakendBrowser_AddThumbnail"},

        };

        /// <summary>
        /// Lookup uses the indexer rather than TryGetValue, so a value with no entry throws
        /// KeyNotFoundException instead of returning null or a fallback string. That covers a
        /// member added to Keys but not to the map, and an integer cast to Keys that matches no
        /// declared member, such as (Keys)9999.
        /// </summary>
        public static string GetKey(Keys localizationKey)
        {
            // For example, GetKey(Keys.Generic_Ok) finds the entry added for that member and
            // returns "Generic_Ok", while GetKey(Keys.OperateMenu_Popups_Quit_Alignment) returns
            // "OperateMenu_Popups_Quit Alignment" with a space, because the map decides the
            // result, not the member name.
            return KeyReferenceMap[localizationKey];
        }

        /// <summary>
        /// No member has an explicit value, so each gets the next integer in declaration order,
        /// starting at 0. Inserting, removing or reordering a member renumbers everything after it.
        /// The dictionary is keyed on the enum values themselves, so lookups keep working, but any
        /// number stored or compared outside this type would then name a different member. The
        /// #region blocks only group lines for editors and change no values.
        /// </summary>
        public enum Keys
        {
            /// <summary>
            /// Declared before the Generic region, so its value is 0, which is also default(Keys);
            /// a Keys field or variable left unassigned therefore equals Settings_ClearingCache
            /// rather than meaning that no key was chosen.
            /// </summary>
            Settings_ClearingCache,

            #region Generic

            /// <summary>
            /// First Generic member, value 1; the 29 Generic members run through Generic_Filename
            /// at 29.
            /// </summary>
            Generic_Operator,
            Generic_Space,
            Generic_Name,
            Generic_Settings,
            Generic_User,
            Generic_Legal,
            Generic_Filter,
            /// <summary>
            /// Generic_LastModified and Generic_Modified further down are distinct members with
            /// distinct mapped strings, so each is looked up separately.
            /// </summary>
            Generic_LastModified,
            Generic_Size,
            Generic_Title,
            Generic_Type,
            Generic_Cancel,
            Generic_Ok,
            Generic_None,
            Generic_Uploading,
            Generic_Retry,
            Generic_Quit,
            Generic_Model,
            Generic_Image,
            Generic_Pdf,
            Generic_Video,
            Generic_Loading,
            /// <summary>
            /// Generic_QuitCaps and Generic_RetryCaps are separate members from Generic_Quit and
            /// Generic_Retry, each with its own map entry, so the two forms are looked up
            /// independently.
            /// </summary>
            Generic_QuitCaps,
            Generic_RetryCaps,
            Generic_Of,
            Generic_Page,
            Generic_Modified,
            /// <summary>
            /// Generic_FileSize, Generic_Filename and Generic_Size are three separate members; none
            /// is derived from another, and each resolves only through its own dictionary entry.
            /// </summary>
            Generic_FileSize,
            Generic_Filename,

            #endregion


            #region AssistMenu

            /// <summary>
            /// Value 30, directly after Generic_Filename; the 30 AssistMenu members end with
            /// AssistMenu_ResetViewButton at 59.
            /// </summary>
            AssistMenu_PickASpace,
            AssistMenu_NoSpaceLoaded,
            AssistMenu_InfoText,
            AssistMenu_CurrentUserName,
            AssistMenu_EnterUserNamePlaceholder,
            AssistMenu_CurrentLicenseKey,
            AssistMenu_EnterLicenseKeyPlaceholder,
            AssistMenu_NoActiveBackend,
            AssistMenu_DetectingBackend,
            AssistMenu_ChangeName,
            AssistMenu_ChangeLicense,
            /// <summary>
            /// The mapped strings are separate literals that repeat each member name as it is
            /// spelled here, so renaming a member does not change the string GetKey returns; the
            /// string changes only when the map entry is edited as well.
            /// </summary>
            AssistMenu_PricavyPolicy,
            AssistMenu_UnityPrivacyPolicy,
            AssistMenu_AssistRequests,
            AssistMenu_OpenSpace,
            AssistMenu_Settigns,
            AssistMenu_Exit,
            AssistMenu_SpawnLead,
            AssistMenu_ChatButton,
            AssistMenu_AddBeacon,
            AssistMenu_AddArrow,
            AssistMenu_AddCircle,
            AssistMenu_SelectUser,
            AssistMenu_ShareMedia,
            AssistMenu_SearchTagInputPlaceholder,
            AssistMenu_Media,
            AssistMenu_UserNameEmpty,
            AssistMenu_LicenseKeyEmpty,
            AssistMenu_Clear,
            AssistMenu_ResetViewButton,

            #endregion

            #region AssistPopup

            /// <summary>
            /// Value 60, following AssistMenu_ResetViewButton; the 22 AssistPopup members run to
            /// AssistPopup_AnchorSystemDoneAligning at 81.
            /// </summary>
            AssistPopup_LastUserHasLeft,
            AssistPopup_CantJoinAnotherSession,
            AssistPopup_CantLoadAnotherSpace,
            AssistPopup_ExitSession,
            AssistPopup_ExitSpace,
            AssistPopup_ConfirmChangeLicense,
            /// <summary>
            /// AssistPopup_UserAlreadyInCall2 is declared before AssistPopup_UserAlreadyInCall1, so
            /// its value is 66 against 67; the digit in the name says nothing about the numeric
            /// order.
            /// </summary>
            AssistPopup_UserAlreadyInCall2,
            AssistPopup_UserAlreadyInCall1,
            AssistPopup_VideoRequestDeclined,
            AssistPopup_VideoRequestError,
            AssistPopup_VideoConnectionFailed,
            AssistPopup_VideoClientError,
            AssistPopup_VideoDataTimeout,
            AssistPopup_OpenExternalBrowser,
            AssistPopup_NoLicense,
            AssistPopup_InvalidLicense,
            AssistPopup_VideoRequestTimeout,
            AssistPopup_ShareFileAccept,
            AssistPopup_ShareFileDecline,
            AssistPopup_ShareFileFail,
            AssistPopup_AnchorSystemIsAligning,
            AssistPopup_AnchorSystemDoneAligning,
            #endregion


            #region OperateMenu

            #region Onboarding
            /// <summary>
            /// The OperateMenu region nests the Onboarding, Space, Scenario, MediaCapture and
            /// Backend Browser regions, but nesting has no effect on values; they simply continue
            /// from 82 here, and the 35 Onboarding members end at 116.
            /// </summary>
            OperateMenu_Onboarding_EnterPin_Description,
            OperateMenu_Onboarding_EnterPin_Header,
            OperateMenu_Onboarding_StartAuthor_btnEditSpace,
            OperateMenu_Onboarding_StartAuthor_btnNewSpace,
            OperateMenu_Onboarding_StartAuthor_Header,
            OperateMenu_Onboarding_SelectContent_Header,
            OperateMenu_Onboarding_NewSpace_Header,
            OperateMenu_Onboarding_NewSpace_Description,
            OperateMenu_Onboarding_RoomScan_Description,
            OperateMenu_Onboarding_RoomScan_Header,
            OperateMenu_Onboarding_AdjustScan_Description,
            OperateMenu_Onboarding_AdjustScan_Header,
            OperateMenu_Onboarding_UploadScan_Description,
            OperateMenu_Onboarding_UploadScan_Header,
            OperateMenu_Onboarding_PrepareRoom_Description,
            OperateMenu_Onboarding_PrepareRoom_Header,
            OperateMenu_Onboarding_EnterLicense_Description,
            OperateMenu_Onboarding_EnterLicense_Header,
            OperateMenu_Onboarding_EnterUsername_Description,
            OperateMenu_Onboarding_EnterUsername_Header,
            OperateMenu_Onboarding_ClearCache_Description,
            OperateMenu_Onboarding_ClearCache_Header,
            OperateMenu_Onboarding_LoadingSpinner_Description,
            OperateMenu_Onboarding_LoadingSpinner_Header,
            OperateMenu_Onboarding_AlignMenu_Description,
            OperateMenu_Onboarding_AlignMenu_Header,
            OperateMenu_Onboarding_Settings_TechnologiesPolicy,
            OperateMenu_Onboarding_Settings_PrivacyPolicy,
            /// <summary>
            /// OperateMenu_Onboarding_Settings_Header has value 110, after
            /// OperateMenu_Onboarding_Settings_TechnologiesPolicy (108) and
            /// OperateMenu_Onboarding_Settings_PrivacyPolicy (109).
            /// </summary>
            OperateMenu_Onboarding_Settings_Header,
            OperateMenu_Onboarding_Login_btnSettings,
            OperateMenu_Onboarding_Login_btnLoginAuthor,
            OperateMenu_Onboarding_Login_btnLoginViewer,
            OperateMenu_Onboarding_Login_Header,
            /// <summary>
            /// Members that share a prefix need not be contiguous: this one and the next (115 and
            /// 116) follow the Login members rather than sitting beside
            /// OperateMenu_Onboarding_Settings_Header at 110.
            /// </summary>
            OperateMenu_Onboarding_Settings_btnCahngeUserName,
            OperateMenu_Onboarding_Settings_btnCahngeLicense,
            #endregion

            #region Space
            /// <summary>
            /// Space members start at 117, right after the last Onboarding member, and the 25 of
            /// them end at OperateMenu_Space_EditIotMenu_Header, 141.
            /// </summary>
            OperateMenu_Space_AuthorMain_btnSaveQuit,
            OperateMenu_Space_AuthorMain_btnScenario,
            OperateMenu_Space_AuthorMain_btnPlaceStatic,
            OperateMenu_Space_AuthorMain_Header,
            OperateMenu_Space_SavingChanges_Description,
            OperateMenu_Space_SavingChanges_Header,
            OperateMenu_Space_ViewerMain_btnExit,
            OperateMenu_Space_ViewerMain_btnLoadIoT,
            OperateMenu_Space_ViewerMain_btnLoadScenario,
            OperateMenu_Space_ViewerMain_Header,
            OperateMenu_Space_ViewerSelectIoT_Header,
            OperateMenu_Space_ViewerIoT_btnCloseIoT,
            OperateMenu_Space_ViewerIoT_Header,
            OperateMenu_Space_ContentMain_btnPlaceNew,
            OperateMenu_Space_ContentMain_Header,
            OperateMenu_Space_PlaceStatic_Header,
            OperateMenu_Space_IotMain_btnEditExisting,
            OperateMenu_Space_IotMain_btnCreateNew,
            OperateMenu_Space_IotMain_Header,
            OperateMenu_Space_CreateIot_Description,
            OperateMenu_Space_CreateIot_Header,
            OperateMenu_Space_SelectIot_Header,
            OperateMenu_Space_EditIotMenu_btnSave,
            OperateMenu_Space_EditIotMenu_btnAddView,
            OperateMenu_Space_EditIotMenu_Header,
            #endregion

            #region Scenario
            /// <summary>
            /// Scenario members take 142 through 165, 24 in all, ending with
            /// OperateMenu_Scenario_ImportFinished.
            /// </summary>
            OperateMenu_Scenario_ChooseScenario_Header,
            OperateMenu_Scenario_Loading_Description,
            OperateMenu_Scenario_Loading_Header,
            OperateMenu_Scenario_ViewerScenario_btbCloseScenario,
            OperateMenu_Scenario_ViewerScenario_Header,
            OperateMenu_Scenario_AuthorMain_btnImport,
            OperateMenu_Scenario_AuthorMain_btnEdit,
            OperateMenu_Scenario_AuthorMain_btnCreate,
            OperateMenu_Scenario_AuthorMain_Header,
            OperateMenu_Scenario_CreateNew_Description,
            OperateMenu_Scenario_CreateNew_Header,
            OperateMenu_Scenario_Load_Header,
            OperateMenu_Scenario_EditMenu_btnSave,
            OperateMenu_Scenario_EditMenu_btnEditDescription,
            OperateMenu_Scenario_EditMenu_btnPlaceStep,
            OperateMenu_Scenario_EditMenu_Header,
            OperateMenu_Scenario_PlaceContent_Header,
            OperateMenu_Scenario_SelectImportFrom_Header,
            OperateMenu_Scenario_SelectImportScenario,
            OperateMenu_Scenario_NameNewScenario_Description,
            OperateMenu_Scenario_NameNewScenario_Header,
            OperateMenu_Scenario_PlaceSteps_Header,
            /// <summary>
            /// OperateMenu_Scenario_StepsPlaced (164) and OperatePopup_StepsPlaced (183) share a
            /// suffix but are different members mapped to different strings, because each string
            /// carries its full prefix.
            /// </summary>
            OperateMenu_Scenario_StepsPlaced,
            OperateMenu_Scenario_ImportFinished,
            #endregion

            #region MediaCapture

            /// <summary>
            /// MediaCapture members take 166 through 172.
            /// </summary>
            OperateMenu_MediaCapture_TapToTakeImage,
            OperateMenu_MediaCapture_TapToTakeVideo,
            OperateMenu_MediaCapture_TapToStopVideo,
            OperateMenu_MediaCapture_btnSave,
            /// <summary>
            /// Three members end in Uploading: Generic_Uploading, this one and
            /// OperateMenu_Popups_Uploading. Each has its own map entry and string, so the member
            /// chosen decides which string GetKey returns.
            /// </summary>
            OperateMenu_MediaCapture_Uploading,
            OperateMenu_MediaCapture_Processing,
            OperateMenu_MediaCapture_OnNetworkError,

            #endregion

            #region Backend Browser

            /// <summary>
            /// The BackendBrowser members take 173 through 178 and close the nested OperateMenu
            /// region; the values after it continue without a gap.
            /// </summary>
            BackendBrowser_SelectType,
            BackendBrowser_Description,
            BackendBrowser_LoadVideo,
            BackendBrowser_LoadImage,
            BackendBrowser_CaptureImage,
            BackendBrowser_CaptureVideo,

            #endregion

            #endregion

            #region OperatePopup

            /// <summary>
            /// OperatePopup members take 179 through 196 and form a group separate from the
            /// OperateMenu_Popups members below; OperatePopup_ShareFile2 is declared before
            /// OperatePopup_ShareFile1, so it gets the lower value.
            /// </summary>
            OperatePopup_ShareFile2,
            OperatePopup_ShareFile1,
            OperatePopup_GenericError,
            OperatePopup_DeleteFile,
            OperatePopup_StepsPlaced,
            OperatePopup_SaveChanges,
            OperatePopup_FinishImportAndContinue,
            OperatePopup_UserHasLeft,
            OperatePopup_PrefixUser,
            OperatePopup_UserHasJoined,
            OperatePopup_ClosedActiveChat,
            OperatePopup_RequestStartChat,
            OperatePopup_CancelSupportRequest,
            OperatePopup_CloseSupportSesion,
            OperatePopup_OpenSupportTicket,
            OperatePopup_ChangeFile,
            OperatePopup_RestartApp,
            OperatePopup_NoticeAfterRestart,

            #endregion


            #region Popups

            /// <summary>
            /// The OperateMenu_Popups members sit outside the OperateMenu region, because region
            /// placement and name prefix are independent and neither affects values or lookup; this
            /// group takes 197 through 220.
            /// </summary>
            OperateMenu_Popups_DiscardChangesSpace,
            OperateMenu_Popups_SavingSpace,
            OperateMenu_Popups_SaveAndQuit,
            OperateMenu_Popups_DiscardChangesIot,
            OperateMenu_Popups_StopImportScenario,
            OperateMenu_Popups_DiscardChangesScenario,
            OperateMenu_Popups_SavingIot,
            OperateMenu_Popups_SavingScenario,
            OperateMenu_Popups_SaveScenario, 
            OperateMenu_Popups_ScenarioNameUnavailable,
            OperateMenu_Popups_ScenarioNameEmpty,
            OperateMenu_Popups_Uploading,
            OperateMenu_Popups_RoomScan,
            /// <summary>
            /// Value 210. Its map entry is the string "OperateMenu_Popups_Add description", with a
            /// space where the member name has its last underscore, so GetKey returns that string
            /// while Keys.ToString() would give the underscore form; the map lookup cannot be
            /// replaced by the member name here.
            /// </summary>
            OperateMenu_Popups_Add_description,
            OperateMenu_Popups_SpaceNameUnavailable,
            OperateMenu_Popups_SpaceNameEmpty,
            OperateMenu_Popups_NoIotDataAvailable,
            OperateMenu_Popups_IncorrectPassword,
            OperateMenu_Popups_ClearingData,
            OperateMenu_Popups_ClearCacheAndChangeBackend,
            OperateMenu_Popups_WillCloseActiveSupportRequest,
            OperateMenu_Popups_WillCloseActiveSupportSession,
            /// <summary>
            /// Value 219. As with OperateMenu_Popups_Add_description, the mapped string is
            /// "OperateMenu_Popups_Quit Alignment", with a space rather than the last underscore.
            /// </summary>
            OperateMenu_Popups_Quit_Alignment,
            OperateMenu_Popups_SaveIot,

            #endregion

            #region Backend browser

            /// <summary>
            /// Values 221 through 223, in a region of their own apart from the BackendBrowser
            /// members at 173 through 178; the two groups share no values, and each member has its
            /// own map entry.
            /// </summary>
            BakendBrowser_NoDescription,

            BakendBrowser_NoThumbnail,

            /// <summary>
            /// Last member, value 223, so Keys has 224 members in all; any integer above 223 cast
            /// to Keys is undeclared, and GetKey throws for it.
            /// </summary>
            BakendBrowser_AddThumbnail,

            #endregion

        }
    


    }
}
