using System.Linq;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using Pelberia.Common.Procedures;
using Pelberia.UnityHost;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// Spaces started in the host as a user starts them from the session browser: the procedure the training
    /// space holds is played through its panel and question windows, and the content a saved space holds shows in its viewers.
    /// </summary>
    public class ProcedureHostTests : System.IDisposable
    {
        private const string Procedure = "Managers/ContentSpaceManager/ContentSpace Training bay/ViewerRoot Pump check/ProcedureViewer(Clone)/";
        private const string Question = Procedure + "Helpers/QuestionWindow(Clone)/";
        private const string Builder = "UI2D/SessionBrowser/UserMenu/ProcedureBuilderMenu/";
        private const string Steps = "UI2D/ProcedureEditor/Windows/Main(Clone)/ContentList/Scroll/Content/[Foldable]/Children/[List]/Children/[Foldable]/Children/[List]/Children/[Step]/";
        private const string Dock = "UI2D/ProcedureEditor/Dock/InSession/Left/";

        [Fact]
        public void TheSavedSpacesProcedureIsPlayedAndItsQuestionsAnsweredToItsEnd()
        {
            StartSavedSpace("TRAINING", 5, null);
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(Procedure + "Panel/Play") != null, 20f));
            var player = ScenePlayer.Find(Procedure.TrimEnd('/')).GetComponent<ProcedurePlayer>();

            // A wrong answer is confirmed and completed, and the next question follows; the right one ends the procedure.
            ScenePlayer.Execute("press " + Procedure + "Panel/Play");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Question + "Question: text \"Is the outlet valve open?\""), 20f));
            Assert.Equal("Pressed " + Question + "Answers/Answer(Clone)[2]", ScenePlayer.Execute("press " + Question + "Answers/Answer(Clone)[2]"));
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Question + "Confirm: button \"Confirm\"\n"), 20f));
            ScenePlayer.Execute("press " + Question + "Confirm");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(Question + "Feedback/Wrong/Answer(Clone)") != null, 20f));
            ScenePlayer.Execute("press " + Question + "Feedback/Complete");
            Assert.True(PlayerLoop.Run(() => player.State.StepIndex.Value == 1 &&
                ScenePlayer.ListActiveUi().Contains(Question + "Question: text \"Which outlet pressure is safe?\""), 20f));
            Assert.False(player.State.IsCompleted.Value);
            ScenePlayer.Execute("press " + Question + "Answers/Answer(Clone)[1]");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Question + "Confirm: button \"Confirm\"\n"), 20f));
            ScenePlayer.Execute("press " + Question + "Confirm");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press " + Question + "Feedback/Complete").StartsWith("Pressed"), 20f));
            Assert.True(PlayerLoop.Run(() => player.State.IsCompleted.Value, 20f));
        }

        [Fact]
        public void ALanguagePickedOnTheProcedurePanelShowsTheStepsGuidanceInIt()
        {
            StartSavedSpace("TRAINING", 5, null);
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(Procedure + "Panel/Play") != null, 20f));
            ScenePlayer.Execute("press " + Procedure + "Panel/Play");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Procedure + "Panel/Scroll/Guidance: text \"Check the outlet valve before the pump starts.\""), 20f));

            // The procedure's second language (its bundle from the servers) takes the guidance's place.
            Assert.StartsWith("Picked ", ScenePlayer.Execute("pick " + Procedure + "Panel/Language 1"));
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Procedure + "Panel/Scroll/Guidance: text \"Prüfen Sie das Auslassventil, bevor die Pumpe startet.\""), 20f));
        }

        [Fact]
        public void TheSavedSpacesModelImageAndDocumentShowInTheirViewers()
        {
            StartSavedSpace("OPEN", 3, "Pump");

            var viewers = ContentSpaceManager.Instance.ActiveContentSpace.GetPermanentViewers().OfType<ViewerRoot>().ToDictionary(v => v.ContentViewerSetup.Title, v => v.Viewer);
            Assert.Equal(new[] { "Outlet valve", "Pressure gauge", "Pump manual" }, viewers.Keys.OrderBy(t => t));
            Assert.Equal("Valve", ((ModelViewer)viewers["Outlet valve"]).Model.transform.GetChild(0).name);
            Assert.Equal(4, ((Base2DViewer)viewers["Pressure gauge"]).Texture.width);
            Assert.Equal(2, ((DocumentViewer)viewers["Pump manual"]).PageCount);
        }

        [Fact]
        public void TheInSessionMenusSpaceReportListsTheSpacesContentBySection()
        {
            StartSavedSpace("OPEN", 3, "Pump");

            Assert.Equal("Pressed UI2D/WristMenu/Main/Report", ScenePlayer.Execute("press UI2D/WristMenu/Main/Report"));
            const string entries = "SpaceReport(Clone)/List/Organization(Clone)/Workspaces/";
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(entries + "SpaceReportEntry(Clone)/Description: button \"Outlet valve\""), 20f));
            var list = ScenePlayer.ListActiveUi();
            Assert.Contains("SpaceReport(Clone)/List/Organization(Clone)/Title: text \"Report overview\"", list);
            Assert.Contains(entries + "SpaceReportHeader(Clone)/Title: text \"Images\"", list);
            Assert.Contains(entries + "SpaceReportEntry(Clone)/Description: button \"Pressure gauge\"", list);
            // The PDF document is listed among the documents, with its memory.
            Assert.Contains(entries + "SpaceReportHeader(Clone)/Title: text \"Documents\"\n" + entries + "SpaceReportEntry(Clone)/Description: button \"Pump manual\"\n" +
                entries + "SpaceReportEntry(Clone)/Value: text \"128 KB\"", list.Replace("\r", ""));
            // The content's sizes come from its files: the valve's memory, and the download of the valve, gauge and manual together.
            Assert.Contains(entries + "SpaceReportEntry(Clone)/Value: text \"24 KB\"", list);
            Assert.Contains(entries + "SpaceReportEntry(Clone)/Value: text \"1008 B\"", list);
        }

        [Fact]
        public void ANewProcedureMadeInTheBuilderIsWrittenToItsFolderAndOpenedInTheEditorInANewSession()
        {
            var folder = TypeANewProceduresNamesInTheBuilder("Valve check", "Valve room");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Builder + "New/Create: button \"Create\"\n") && Press(Builder + "New/Create"), 20f));

            // The procedure is written into its folder under the builder's, uploaded, and opened in the new session's space, which is saved.
            ProcedureViewer viewer = null;
            Assert.True(PlayerLoop.Run(() => (viewer = Object.FindObjectsOfType<ProcedureViewer>().FirstOrDefault(v => v.GetProcedure()?.Title == "Valve check")) != null &&
                ContentSpaceManager.Instance.ActiveContentSpace?.SpaceFile?.GetDisplayTitle() == "Valve room", 30f));
            var file = viewer.State.EditorProcedureFilePath.Value;
            Assert.Equal(folder, System.IO.Path.GetDirectoryName(file));
            Assert.True(System.IO.File.Exists(file));
            // The editor opens it: its main window and the dock's title.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/ProcedureEditor/Windows/Main(Clone)") != null &&
                ScenePlayer.ListActiveUi().Contains("UI2D/ProcedureEditor/Dock/Title/Name/Text: text \"Valve check\""), 30f));
        }

        [Fact]
        public void ATemplateTickedInTheBuildersAdvancedSectionThenFoldedAwayIsNotUsedForTheNewProcedure()
        {
            TypeANewProceduresNamesInTheBuilder("Gauge check", "Gauge room");
            // A local template is picked, then the advanced section is folded away: Create makes a new procedure of its own.
            Assert.True(Press(Builder + "New/AdvancedButton"));
            Assert.True(PlayerLoop.Run(() => Press(Builder + "New/Advanced/UseTemplate") && Press(Builder + "New/Advanced/Local/Pick"), 20f));
            ScenePlayer.Execute("type " + Builder + "New/Advanced/Local/File Old/Old.sxrp");
            Assert.True(Press(Builder + "New/AdvancedButton"));
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Builder + "New/Create: button \"Create\"\n") && Press(Builder + "New/Create"), 20f));

            Assert.True(PlayerLoop.Run(() => Object.FindObjectsOfType<ProcedureViewer>().Any(v => v.GetProcedure()?.Title == "Gauge check") &&
                ContentSpaceManager.Instance.ActiveContentSpace?.SpaceFile?.GetDisplayTitle() == "Gauge room", 30f));
        }

        [Fact]
        public void StepsAddedAndDeletedInTheEditorsMainWindowAreUndoneAndRedoneFromItsDock()
        {
            OpenTrainingProcedureInTheEditor();
            var steps = Object.FindObjectsOfType<ProcedureViewer>().Single().GetProcedure().StepGroups[0].Steps;
            Assert.Equal(new[] { "Valve question", "Pressure question" }, steps.Select(s => s.ID));

            Assert.True(Press(Steps + "AddAfter[2]"));
            Assert.Equal(3, steps.Count);
            Assert.True(Press(Steps + "Delete[1]"));
            Assert.True(PlayerLoop.Run(() => steps.Count == 2 && steps[0].ID == "Pressure question"));
            Assert.True(PlayerLoop.Run(() => Press(Dock + "Undo") && steps.Count == 3 && steps[0].ID == "Valve question"));
            Assert.True(PlayerLoop.Run(() => Press(Dock + "Redo") && steps.Count == 2));
        }

        [Fact]
        public void AStepsNameTypedIntoItsLineInTheEditorIsTakenWhenAnotherFieldIsPressedAndUndone()
        {
            OpenTrainingProcedureInTheEditor();
            var steps = Object.FindObjectsOfType<ProcedureViewer>().Single().GetProcedure().StepGroups[0].Steps;
            var exceptions = StartTests.LoggedWhile(() =>
            {
                // The step group, its step list and its first step unfold (each pressed while it shows folded).
                var group = Steps.Substring(0, Steps.Length - "Children/[List]/Children/[Step]/".Length);
                bool Unfolded(string row)
                {
                    var fold = ScenePlayer.ListActiveUi().Split('\n').FirstOrDefault(line => line.StartsWith(row + "Expand: toggle "));
                    if (fold == null || fold.StartsWith(row + "Expand: toggle on")) return fold != null;
                    Press(row + "Expand");
                    PlayerLoop.Run(null, 0.5f);
                    return false;
                }
                Assert.True(PlayerLoop.Run(() => Unfolded(group) && Unfolded(group + "Children/[List]/") && Unfolded(Steps), 20f));
                // The step's read-only UID shows as a text, its name in an input field.
                Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Steps + "Children/[Line]/ReadOnly: text \"" + steps[0].UID + "\""), 20f));
                Assert.True(Press(Steps + "Children/[Line]/Value"));
                ScenePlayer.Execute("type " + Steps + "Children/[Line]/Value Valve opened");
                PlayerLoop.RunFrame();
                // The step group's name pressed takes the focus, which ends the step name's edit.
                Assert.True(Press(group + "Children/[Line]/Value"));
                Assert.True(PlayerLoop.Run(() => steps[0].ID == "Valve opened", 20f));
                Assert.True(PlayerLoop.Run(() => Press(Dock + "Undo") && steps[0].ID == "Valve question", 20f));
            }, LogType.Exception);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheHostsVersionTakesTheProceduresOfTheNewestFormatForItsOwn()
        {
            // The editor warns of a procedure whose format is of a newer version than the app's (a new one is in the newest).
            var host = typeof(ScenePlayer).Assembly.GetName().Version;
            var newest = ProcedureVersioningUtils.GetFirstVersionForInternalTarget(ProcedureVersioningUtils.GetCurrentInternalTarget());
            Assert.True(BelvoTo.InternalBackend.ApplicationInformationUtility.VersionCompare(newest, new[] { host.Major, host.Minor, host.Build }) <= 0);
        }

        [Fact]
        public void PlayedFromItsSecondStepInTheEditorTheProcedurePlaysTheFirstByItselfAndAsksTheSecondsQuestion()
        {
            OpenTrainingProcedureInTheEditor();
            var player = Object.FindObjectsOfType<ProcedurePlayer>().Single();

            // Speech the servers cannot make is skipped (each text asks once).
            Assert.True(Press(Steps + "Play[2]"));
            Assert.True(PlayerLoop.Run(() => (Press("PopupManager/PopupCanvas/RequestPopup/Buttons/Button (2)") || true) && player.State.StepIndex.Value == 1 &&
                ScenePlayer.ListActiveUi().Contains(Question + "Question: text \"Which outlet pressure is safe?\""), 60f));
            var editMode = Synergy.StateManager.SynergyStateManager.GetSingleton<ProcedureManagerState>().ProcedureEditMode;
            Assert.Equal(ProcedureManagerState.EditMode.TestPlay, editMode.Value);

            // The dock's Stop ends the play and the editor edits again.
            Assert.True(PlayerLoop.Run(() => Press("UI2D/ProcedureEditor/Dock/InSession/Stop") && editMode.Value == ProcedureManagerState.EditMode.EditOnly, 20f));
        }

        [Fact]
        public void PlayedInTheEditorTheFirstStepsGuidanceIsSpokenAndItsVoicePlays()
        {
            OpenTrainingProcedureInTheEditor();
            var player = Object.FindObjectsOfType<ProcedurePlayer>().Single();
            var voice = player.VoiceGuidancePlayer.GetComponent<AudioSource>();

            // The test play first makes the speech of each text (the servers' speech, converted by the build's FFmpeg).
            Assert.True(Press(Steps + "Play"));
            Assert.True(PlayerLoop.Run(() => voice.isPlaying && voice.clip?.name == "Valve question" && voice.clip.length > 1f, 60f), XrBackend.Diagnosis());
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(ProcedureMenuController.DefaultLocalPath, "Pump check", "data", "de_de", "Voice", "Valve question.ogg")));
        }

        [Fact]
        public void AGuidanceTextWithALessThanSignIsSpokenWhole()
        {
            SignIn();
            byte[] Speech(string text)
            {
                var speech = Pelberia.Common.Localization.TextToSpeechWrapper.TextToSpeech(text, "en-US", "en-US-SltNeural");
                Assert.True(PlayerLoop.Run(() => speech.IsCompleted, 60f));
                Assert.Null(speech.Result.Item2);
                return speech.Result.Item1;
            }

            // The words after the sign are spoken too, so the speech is longer than that of the words before it.
            Assert.True(Speech("Keep the pressure < 5 bar").Length > Speech("Keep the pressure").Length);
        }

        [Fact]
        public void ALanguageAddedInTheEditorGetsItsBundleFolderAndIsUndone()
        {
            OpenTrainingProcedureInTheEditor();
            const string languages = "UI2D/ProcedureEditor/Windows/Main(Clone)/ContentList/Scroll/Content/[Foldable]/Children/[Languages]/";
            int Rows() => ScenePlayer.ListActiveUi().Split('\n').Count(line => line.StartsWith(languages + "Children/[Foldable]/Label"));

            // The languages the speech service has voices for are offered; one the procedure has is refused.
            ScenePlayer.Execute("pick " + languages + "Add English (United States)");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("RequestPopup/Message: text \"The language en_us has already been added\""), 20f));
            ScenePlayer.Execute("press PopupManager/PopupCanvas/RequestPopup/Buttons/Button");
            Assert.StartsWith("Picked ", ScenePlayer.Execute("pick " + languages + "Add English (United Kingdom)"));
            Assert.True(PlayerLoop.Run(() => Rows() == 3, 20f));
            Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(ProcedureMenuController.DefaultLocalPath, "Pump check", "data", "en_gb")));
            Assert.True(PlayerLoop.Run(() => Press(Dock + "Undo") && Rows() == 2, 20f));
        }

        [Fact]
        public void TheProceduresTextsExportedToAnExcelFileAndChangedThereAreImportedBackAndUndone()
        {
            OpenTrainingProcedureInTheEditor();
            var texts = Synergy.StateManager.SynergyStateManager.GetSingleton<ProcedureManagerState>().CurrentProcedureViewer.State.GetLanguageDataFromLocale("en_us");
            const string languages = "UI2D/ProcedureEditor/Windows/Main(Clone)/ContentList/Scroll/Content/[Foldable]/Children/[Languages]/";
            var file = System.IO.Path.Combine(Application.temporaryCachePath, "Pump check texts.xlsx");
            System.IO.File.Delete(file);

            Assert.True(Press(languages + "Export"));
            ScenePlayer.Execute("choose " + file);
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("FadePopup/Message: text \"Successfully exported Pump check texts.xlsx.\""), 60f));

            // The step's English guidance changed in the file's step sheet.
            using (var excel = System.IO.Compression.ZipFile.Open(file, System.IO.Compression.ZipArchiveMode.Update))
            {
                var sheet = excel.GetEntry("xl/worksheets/sheet1.xml");
                string xml;
                using (var reader = new System.IO.StreamReader(sheet.Open())) xml = reader.ReadToEnd();
                sheet.Delete();
                using var writer = new System.IO.StreamWriter(excel.CreateEntry("xl/worksheets/sheet1.xml").Open());
                writer.Write(xml.Replace("Check the outlet valve before", "Check the outlet valve twice before"));
            }
            Assert.True(Press(languages + "Import"));
            ScenePlayer.Execute("choose " + file);
            Assert.True(PlayerLoop.Run(() => texts.GetXMLTextForKey("Valve question") == "Check the outlet valve twice before the pump starts.", 20f));
            Assert.True(PlayerLoop.Run(() => Press(Dock + "Undo") && texts.GetXMLTextForKey("Valve question") == "Check the outlet valve before the pump starts.", 20f));
        }

        /// <summary>Opens the training space's procedure from the builder's list in the editor, its first step group's steps shown in the main window.</summary>
        private static void OpenTrainingProcedureInTheEditor()
        {
            SignIn();
            OpenBuilderPage("Open");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Builder + "Open/OpenProcedure: button \"Open\"\n") && Press(Builder + "Open/OpenProcedure"), 20f));
            // The lists' rows fold (the procedure's languages are a list of their own): its step group.
            Assert.True(PlayerLoop.Run(() => Press(Steps.Substring(0, Steps.Length - "Children/[List]/Children/[Step]/".Length) + "Expand") &&
                ScenePlayer.Find(Steps + "AddAfter[2]") != null, 30f));
        }

        /// <summary>
        /// Signs in, joins the workspace and starts the first space that the main menu's card (its title and place)
        /// lists, after the search words if any, as a user does in the host.
        /// </summary>
        internal static void StartSavedSpace(string card, int place, string search)
        {
            SignIn();
            Assert.True(PlayerLoop.Run(() => Press("UI2D/SessionBrowser/Back"), 20f));

            // The main menu's card lists its spaces (OPEN the saved ones, TRAINING the training spaces).
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("UI2D/SessionBrowser/Frame/MainMenuButton(Clone): button \"" + card + "\"") &&
                Press($"UI2D/SessionBrowser/Frame/MainMenuButton(Clone)[{place}]"), 20f));
            if (search != null)
            {
                ScenePlayer.Execute("type UI2D/SessionBrowser/SearchBar/Search " + search);
            }
            Assert.True(PlayerLoop.Run(() => Press("UI2D/SessionBrowser/Frame/ExistingSpaceEntry(Clone)"), 20f), XrBackend.Diagnosis());
            Assert.True(PlayerLoop.Run(() => Press("UI2D/SessionBrowser/Launch/Start"), 20f));
            Assert.True(PlayerLoop.Run(() => Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.ContentSpaceManagerState>().LoadState.Value ==
                Synergy.SynergyAppState.ContentSpaceManagerState.SpaceLoadState.Ready, 20f));
        }

        /// <summary>Signs in and joins the workspace, past the intro's controls, until the session browser shows.</summary>
        private static void SignIn()
        {
            // The states an earlier start left published go, so this start's procedure editor takes this start's.
            ProcedureJobsTests.UnPublishStartStates();
            XrBackend.Start();
            StartTests.ClearLeftovers();
            ScenePlayer.LoadStartScene();
            Synergy.SynergyAppState.SynergyUserState UserState() =>
                Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyUserState>(expectedToExist: false);
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/Fields/Continue") != null &&
                UserState()?.UserLoginState.Value == Synergy.SynergyAppState.SynergyUserState.LoginState.PromptForUsernameAndPassword, 20f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Email trainer@xr.example");
            ScenePlayer.Execute("press UI2D/LoginPanel/Fields/Continue");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/LogIn") != null, 20f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Password Trainer-2025");
            ScenePlayer.Execute("press UI2D/LoginPanel/LogIn");

            Assert.True(PlayerLoop.Run(() => UserState().UserIntroSubState.Value == Synergy.SynergyAppState.SynergyUserState.IntroSubState.ControlExplanation, 20f));
            ScenePlayer.Execute("press UI2D/ControlExplanation/Continue");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press UI2D/WorkspaceSelection/List/Organization(Clone)/Workspaces/Workspace(Clone)").StartsWith("Pressed"), 20f));
            Assert.True(PlayerLoop.Run(() => UserState().UserLoginState.Value == Synergy.SynergyAppState.SynergyUserState.LoginState.WorkspaceJoined, 20f));
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("UI2D/SessionBrowser/SideBar/MainMenuButton(Clone): button \"LMS CODE\""), 20f));
        }

        /// <summary>Presses a control, first putting off a popup's request (the planned meeting's, wherever it comes up) with its second button.</summary>
        private static bool Press(string path)
        {
            if (ScenePlayer.Find("PopupManager/PopupCanvas/RequestPopup/Buttons/Button (1)") != null)
            {
                ScenePlayer.Execute("press PopupManager/PopupCanvas/RequestPopup/Buttons/Button (1)");
            }
            return ScenePlayer.Execute("press " + path).StartsWith("Pressed");
        }

        /// <summary>Opens a page of the user menu's procedure builder (New or Open).</summary>
        private static string TypeANewProceduresNamesInTheBuilder(string name, string space)
        {
            // An earlier run's procedure of that name would give this one a numbered folder.
            var folder = System.IO.Path.Combine(ProcedureMenuController.DefaultLocalPath, name);
            if (System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.Delete(folder, true);
            }
            SignIn();
            OpenBuilderPage("New");
            ScenePlayer.Execute("type " + Builder + "New/Name " + name);
            ScenePlayer.Execute("type " + Builder + "New/SpaceName " + space);
            return folder;
        }

        private static void OpenBuilderPage(string page)
        {
            Assert.True(PlayerLoop.Run(() => Press("UI2D/SessionBrowser/UserName"), 20f));
            Assert.True(PlayerLoop.Run(() => Press("UI2D/SessionBrowser/UserMenu/Root/ProcedureBuilder"), 20f));
            Assert.True(PlayerLoop.Run(() => Press(Builder + "Selection/" + page), 20f));
        }

        public void Dispose()
        {
            foreach (var root in Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
            {
                Object.Destroy(root.gameObject);
            }
            PlayerLoop.RunFrame();
            // A procedure left in edit mode would keep the next start's editor loading.
            ProcedureJobsTests.UnPublishStartStates();
        }
    }
}
