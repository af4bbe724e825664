/*
 * Holds only public strings for room menu messages, which Unity serializes and lets be set in the
 * inspector. Other scripts read the fields directly, since the class has no methods of its own.
 */
using UnityEngine;

namespace Pelberia.Common
{
    public class ScriptLocalisationReferenceRoomMenu:MonoBehaviour
    {
        /// <summary>
        /// Shared button labels.
        /// </summary>
        public string Ok;
        public string Cancel;
        /// <summary>
        /// Strings for quitting, ending support, backend changes, passwords and IoT data.
        /// </summary>
        public string QuitAlignment;
        public string WillCloseActiveSupportSession;
        public string WillCloseActiveSupportRequest;
        public string ClearCacheAndChangeBackend;
        public string ClearingData;
        public string IncorrectPassword;
        public string NoIotDataAvailable;
        /// <summary>
        /// Strings for space and scenario naming, scanning, uploading, saving and discarding
        /// changes.
        /// </summary>
        public string SpaceNameEmpty;
        public string SpaceNameUnavailable;
        public string AddDescription;
        public string RoomScan;
        public string Processing;
        public string Uploading;
        public string ScenarioNameEmpty;
        public string ScenarioNameUnavailable;
        public string SaveScenario;
        public string SavingScenario;
        public string SaveIot;
        public string SavingIot;
        public string DiscardChangesScenario;
        public string StopImportScenario;
        public string DiscardChangesIot;
        public string SaveAndQuit;
        public string SavingSpace;
        public string DiscardChangesSpace;
        public string DiscardChangesSpaceAndScenario;
        public string OutOfMemory;

        public string BreakSmallestDeviceWarning;
    }
}
