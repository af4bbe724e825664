/*
 * Builds by hand the objects a scene would hold for the UI kit's scripts, with each prefab laid
 * out as child objects whose private fields are filled through reflection. A test then drives the
 * scripts by pressing buttons, setting toggles and running a few player-loop frames, and checks
 * texts, colours and events. Root records every top-level object it creates, so Dispose can
 * destroy them; Child only parents under such a root. Objects whose scripts read their wiring on
 * start are kept inactive until Set has filled their fields. Tests that publish a platform state
 * unpublish it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelvoTo.Localisation;
using BelvoTo.UiKeyboard;
using BelvoTo.Utilities;
using Common.CVI;
using Pelberia.Common;
using Pelberia.Common.PerformanceReport;
using Synergy.Modules.PopupSystem;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The app's UI kit under its scripts: a popup a script asks for, the style sheet's colours on its
    /// buttons, translated texts from a language file, and the on-screen keyboard typing a PIN. Each test
    /// builds the objects a scene would hold, runs the player loop and removes its objects again.
    /// </summary>
    public class UiKitTests : IDisposable
    {
        /// <summary>
        /// Each top-level object made through Root; Dispose destroys these, and their children go
        /// with them.
        /// </summary>
        private readonly List<GameObject> _roots = new List<GameObject>();

        [Fact]
        public void AnImportIssuePopupShowsItsTextsBlocksTheBackgroundAndClosesOnItsForceButtonOnceTheRiskIsConfirmed()
        {
            // The popup manager is given the prefab's transform together with the settings and the
            // list of callbacks.
            var popupPrefab = IssuePopupPrefab();
            bool copied = false, closed = false, forced = false;

            var popup = MonoSingleton<PopupManager>.Instance.CallCustomPopup(popupPrefab.transform,
                new List<Action> { () => copied = true, () => closed = true },
                new ConfirmationIssuePopup.ConfirmationIssuePopupSettings
                {
                    Header = "Import failed", Subheader = "We encountered an issue while processing your import.",
                    Message = "Texture too large", MessageType = PopupManager.MessageType.Error,
                    Buttons = new List<PopupButton> { new PopupButton("Copy to clipboard"), new PopupButton("Close") },
                    BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
                    ConfirmText = "I accept the risk",
                    ForceButton = new PopupButton("Force Import", () => forced = true, StylableButton.ColorTheme.You),
                });
            // The popup fills its texts and layout over the next frames, so nothing is read until
            // five frames have run.
            Frames();

            // The child is named SubHeader although the settings property is Subheader; the paths
            // follow the prefab built in IssuePopupPrefab.
            Assert.Equal(new[] { "Import failed", "We encountered an issue while processing your import.", "Texture too large", "I accept the risk" },
                new[] { "Header", "SubHeader", "Message", "Extend/Second/ConfirmText" }.Select(path => Text(popup, path)));
            Assert.Equal(new[] { "Copy to clipboard", "Close" }, Buttons(popup).Select(b => b.GetComponentInChildren<TMP_Text>().text));
            // The blocking background is looked for next to the popup under the popup's parent,
            // not inside the popup.
            var background = popup.transform.parent.Find("BlockingBackground");
            Assert.True(background != null && background.gameObject.activeInHierarchy);

            // An error offers the force button only once the risk is confirmed: pressing it before does nothing.
            var force = popup.transform.Find("Extend/Second/Force").GetComponent<Button>();
            // Advanced is pressed first so the second area holding the toggle and the force button
            // is open.
            Press(popup.transform.Find("Extend/Advanced").GetComponent<Button>());
            Press(force);
            Assert.False(forced);
            // The toggle is set directly rather than clicked, and the force press that follows is
            // what gets tested.
            popup.transform.Find("Extend/Second/Confirm").GetComponent<Toggle>().isOn = true;
            Press(force);
            Frames();

            Assert.True(forced);
            // Forcing closes the popup without running either row button's callback.
            Assert.False(copied || closed);
            // Unity's overloaded == reports destroyed objects as null, so this proves both the
            // popup and its background were destroyed.
            Assert.True(popup == null && background == null);
        }

        [Fact]
        public void AnImportIssuePopupShownAgainForASecondErrorOpensItsAdvancedAreaOnOneClick()
        {
            // Builds the same error settings with a different message, so the second call differs
            // from the first only in its text.
            ConfirmationIssuePopup.ConfirmationIssuePopupSettings Error(string message) => new ConfirmationIssuePopup.ConfirmationIssuePopupSettings
            {
                Header = "Import failed", Message = message, MessageType = PopupManager.MessageType.Error,
                Buttons = new List<PopupButton> { new PopupButton("Close") }, ConfirmText = "I accept the risk",
                ForceButton = new PopupButton("Force Import", () => { }, StylableButton.ColorTheme.You),
            };
            var popup = MonoSingleton<PopupManager>.Instance.CallCustomPopup(IssuePopupPrefab().transform, new List<Action>(), Error("Texture too large"));
            Frames();

            // The same popup is set up again for the next error; one press of Advanced opens its second area.
            popup.CallCustomPopup(new List<Action>(), Error("Mesh too large"));
            Frames();
            Press(popup.transform.Find("Extend/Advanced").GetComponent<Button>());

            Assert.Equal("Mesh too large", Text(popup, "Message"));
            // activeSelf is checked, because it shows that the Advanced press itself switched on
            // the second area.
            Assert.True(popup.transform.Find("Extend/Second").gameObject.activeSelf);
            popup.ClosePopup();
        }

        [Fact]
        public void APopupsButtonsTakeTheirThemesColoursFromTheStyleSheetAndATheThemeChangeRestylesThem()
        {
            var stylesheet = StylesheetManager.GetStylesheet();
            // A null callback list is passed, and the buttons still take their colours from their
            // themes.
            var popup = MonoSingleton<PopupManager>.Instance.CallCustomPopup(IssuePopupPrefab().transform, null,
                new ConfirmationIssuePopup.ConfirmationIssuePopupSettings
                {
                    Header = "Import warning", Message = "2 issues were detected", MessageType = PopupManager.MessageType.Important,
                    ColorTheme = SynergyPopup.ColorTheme.Dark,
                    Buttons = new List<PopupButton> { new PopupButton("Cancel", null, StylableButton.ColorTheme.Secondary), new PopupButton("Import anyway", null, StylableButton.ColorTheme.Primary) },
                });
            Frames();

            var buttons = Buttons(popup);
            // The button row keeps the settings' order: buttons[0] is Cancel with the Secondary
            // theme and buttons[1] is Import anyway with the Primary theme.
            Assert.Equal(stylesheet.GetButtonColors(StylableButton.ColorTheme.Secondary).Background, buttons[0].targetGraphic.color);
            Assert.Equal(stylesheet.GetButtonColors(StylableButton.ColorTheme.Primary).Text, buttons[1].GetComponentInChildren<TMP_Text>().color);
            // The popup's Dark theme turns the message text white.
            Assert.Equal(Color.white, popup.transform.Find("Message").GetComponent<TMP_Text>().color);

            // No frames run between this line and the check, so setting ButtonColorTheme restyles
            // the button at once.
            buttons[1].GetComponent<StylableButton>().ButtonColorTheme = StylableButton.ColorTheme.Error;
            Assert.Equal(stylesheet.GetButtonColors(StylableButton.ColorTheme.Error).Background, buttons[1].targetGraphic.color);
            popup.ClosePopup();
        }

        [Fact]
        public void TheTranslationElementsShowTheActiveLanguagesTextsFromItsFile()
        {
            // A unique file name in StreamingAssets keeps this test from clashing with real
            // language files; finally deletes it.
            string file = "ui-test-" + Guid.NewGuid().ToString("N") + ".json";
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, file), "{ \"Login\": \"Sign in\", \"EmailHint\": \"Your work email\" }");
            try
            {
                var localization = Root("Localization");
                // The object is inactive while LanguageFile is set, so the manager's Awake runs
                // only when the object is switched on and reads the file name already set.
                localization.SetActive(false);
                localization.AddComponent<SynergyLocalizationManager>().LanguageFile = file;
                localization.SetActive(true);

                var title = Root("Title").AddComponent<TextMeshProUGUI>();
                title.gameObject.AddComponent<TextMeshProTranslationElement>().Key = "Login";
                var field = Root("Email").AddComponent<TMP_InputField>();
                var placeholder = Child(field.gameObject, "Placeholder").AddComponent<TextMeshProUGUI>();
                field.placeholder = placeholder;
                // The placeholder element works on the input field it is added to and writes into
                // the field's placeholder text.
                field.gameObject.AddComponent<TextMeshProInputPlaceholderTranslationElement>().Key = "EmailHint";
                // A key the language file lacks shows as the key itself.
                var other = Root("Other").AddComponent<TextMeshProUGUI>();
                other.gameObject.AddComponent<TextMeshProTranslationElement>().Key = "Logout";
                Frames();

                Assert.Equal("Sign in", title.text);
                Assert.Equal("Your work email", placeholder.text);
                Assert.Equal("Logout", other.text);
            }
            finally
            {
                File.Delete(Path.Combine(Application.streamingAssetsPath, file));
            }
        }

        [Fact]
        public void TheOnScreenKeyboardTypesAPinIntoThePinSlotsWhichTakeLettersThenDigits()
        {
            // Press builds its pointer event from EventSystem.current, so an EventSystem must
            // exist.
            Root("EventSystem").AddComponent<EventSystem>();
            var platform = new PlatformState(PlatformState.Type.Pc, PlatformState.SubState.Unity);
            platform.Publish();
            try
            {
                var keyboard = Root("Keyboard").AddComponent<KeyboardManager>();
                var pin = Root("Pin");
                // The PIN object stays inactive until the hidden input and all six slots are set
                // on the handler.
                pin.SetActive(false);
                var handler = pin.AddComponent<PinInputFieldHandler>();
                var input = Child(pin, "Input").AddComponent<TMP_InputField>();
                input.textComponent = Child(input.gameObject, "Text").AddComponent<TextMeshProUGUI>();
                Set(handler, "_hiddenInputField", input);
                // Select's index numbers the slot objects Char1 to Char6 in the order of the
                // handler's six private slot fields.
                var slots = new[] { "_firstInputchar", "_secondInputChar", "_thirdInputChar", "_fourthInputChar", "_fifthInputChar", "_sixthInputChar" }
                    .Select((field, i) =>
                    {
                        var slot = Child(pin, "Char" + (i + 1)).AddComponent<PinInputChar>();
                        Set(slot, "_displayText", Child(slot.gameObject, "Text").AddComponent<TextMeshProUGUI>());
                        Set(slot, "_inputOutline", slot.gameObject.AddComponent<Image>());
                        Set(slot, "_customCaret", Child(slot.gameObject, "Caret").AddComponent<Image>());
                        Set(handler, field, slot);
                        return slot;
                    }).ToArray();
                bool entered = false;
                handler.OnLastCharEntered += () => entered = true;
                pin.SetActive(true);
                Frames();
                // Activating the PIN handler gives keyboard focus to its hidden input field.
                Assert.True(keyboard.FocusedField == input);

                // A PIN starts with two letters: a digit typed first is not taken.
                PressKey("7");
                Assert.Equal("", input.text);
                // Two letters and four digits fill all six slots, which should fire
                // OnLastCharEntered.
                foreach (var key in new[] { "A", "B", "1", "2", "3", "4" }) PressKey(key);

                // Each slot shows one character; joined together they read AB1234.
                Assert.Equal("AB1234", string.Concat(slots.Select(s => s.GetComponentInChildren<TMP_Text>().text)));
                // GetPin puts a hyphen between the two letters and the four digits, giving
                // AB-1234.
                Assert.Equal("AB-1234", handler.GetPin());
                Assert.True(entered);
            }
            finally
            {
                platform.UnPublish();
            }
        }

        [Fact]
        public void AContentButtonHighlightedWithItsToggleOffLeavesTheOutlineColourOfTheOtherButtonsAsItWas()
        {
            var platform = new PlatformState(PlatformState.Type.Pc, PlatformState.SubState.Unity);
            platform.Publish();
            try
            {
                // The outline's main colour is read before any button is highlighted, so both
                // checks compare against the untouched starting value.
                var settings = Root("HighlightSettings").AddComponent<Pelberia.Common.Highlighting.HighlightSettings>();
                Color focus = settings.Outline.MainColor;
                // Builds one content button inactive, sets its mesh holder, settings and toggle by
                // reflection, then activates it with its toggle on or off.
                OverlayMeshHighlighter Button(string name, bool on)
                {
                    var go = Root(name);
                    go.SetActive(false);
                    var highlighter = go.AddComponent<OverlayMeshHighlighter>();
                    var holder = go.AddComponent<OverlayButtonMeshHolder>();
                    var mesh = Child(go, "Mesh");
                    mesh.AddComponent<MeshFilter>();
                    mesh.AddComponent<MeshRenderer>();
                    holder.HighlightGameObject = mesh;
                    var toggle = Child(go, "Highlight").AddComponent<Toggle>();
                    toggle.isOn = on;
                    Set(highlighter, "_meshHolder", holder);
                    Set(highlighter, "_highlightSettings", settings);
                    Set(highlighter, "_toggle", toggle);
                    go.SetActive(true);
                    return highlighter;
                }

                // The Pump button has its toggle off and is highlighted first; the test checks
                // that this leaves the shared settings' colour as it was.
                Button("Pump", false).OnPointerEnter(null);
                Frames();
                var valve = Button("Valve", true);
                valve.OnPointerEnter(null);
                Frames();

                Assert.Equal(focus, settings.Outline.MainColor);
                // The drawn highlight state is private, so it is read by reflection to check the
                // colour the Valve button actually used.
                var drawn = (Pelberia.Common.Highlighting.HighlightState)typeof(OverlayMeshHighlighter)
                    .GetField("_meshHighlightState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(valve);
                Assert.Equal(focus, drawn.HighlightSetting.MainColor);
            }
            finally
            {
                platform.UnPublish();
            }
        }

        public void Dispose()
        {
            // Destroy is deferred to the end of a frame, so frames are run afterwards to let the
            // objects go.
            foreach (var root in _roots) UnityEngine.Object.Destroy(root);
            Frames();
        }

        private static void PressKey(string label)
        {
            // GameObject.Find takes a path under the keyboard root, so this only works for keys
            // the KeyboardManager builds under Keyboard/UiKeyboard/Keys.
            Press(GameObject.Find("Keyboard/UiKeyboard/Keys/Key_" + label).GetComponent<Button>());
            Frames();
        }

        private static void Press(Button button)
        {
            // A new PointerEventData defaults to the left button, which Button.OnPointerClick
            // needs; the button also has to be active and interactable to fire.
            button.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// Runs five frames of 0.02 seconds each by default, about a tenth of a second of game
        /// time.
        /// </summary>
        private static void Frames(int count = 5)
        {
            for (int i = 0; i < count; i++) PlayerLoop.RunFrame(0.02f);
        }

        private static string Text(Component root, string path) => root.transform.Find(path).GetComponent<TMP_Text>().text;

        /// <summary>
        /// GetComponentsInChildren skips inactive objects by default, so only the row buttons the
        /// popup switched on are returned.
        /// </summary>
        private static List<Button> Buttons(Component popup) =>
            popup.transform.Find("Buttons").GetComponentsInChildren<Button>().ToList();

        /// <summary>The import issue popup as its prefab is laid out: texts, the button row and the error extension.</summary>
        private GameObject IssuePopupPrefab()
        {
            // The prefab stays inactive while Set fills the popup's private fields, so the script
            // does not start before its wiring is in place.
            var prefab = Root("ContentImportIssuePopup");
            prefab.SetActive(false);
            var popup = prefab.AddComponent<ConfirmationIssuePopup>();
            prefab.AddComponent<Image>();
            Set(popup, "_header", Child(prefab, "Header").AddComponent<TextMeshProUGUI>());
            Set(popup, "_subHeader", Child(prefab, "SubHeader").AddComponent<TextMeshProUGUI>());
            Set(popup, "_message", Child(prefab, "Message").AddComponent<TextMeshProUGUI>());
            Set(popup, "_icon", Child(prefab, "Icon").AddComponent<Image>());
            Set(popup, "_paddingRect", (RectTransform)Child(prefab, "Padding").transform);
            var row = Child(prefab, "Buttons");
            // The row has exactly two buttons, named the way Unity names a duplicated object.
            Set(popup, "_popupBtns", new List<Button> { StyledButton(row, "Button"), StyledButton(row, "Button (1)") });
            var extend = Child(prefab, "Extend");
            Set(popup, "_extendRect", (RectTransform)extend.transform);
            Set(popup, "_advancedButton", StyledButton(extend, "Advanced"));
            var second = Child(extend, "Second");
            Set(popup, "_secondExtendRect", (RectTransform)second.transform);
            Set(popup, "_confirmToggle", Child(second, "Confirm").AddComponent<Toggle>());
            Set(popup, "_confirmText", Child(second, "ConfirmText").AddComponent<TextMeshProUGUI>());
            Set(popup, "_forceButton", StyledButton(second, "Force"));
            return prefab;
        }

        /// <summary>
        /// The Image becomes the button's targetGraphic, so the colour tests read it;
        /// StylableButton is added last, after the Button, Image and label exist.
        /// </summary>
        private static Button StyledButton(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var button = go.AddComponent<Button>();
            button.targetGraphic = go.AddComponent<Image>();
            Child(go, "Label").AddComponent<TextMeshProUGUI>();
            go.AddComponent<StylableButton>();
            return button;
        }

        /// <summary>
        /// Every root gets a RectTransform for the UI and is recorded in _roots so Dispose destroys
        /// it.
        /// </summary>
        private GameObject Root(string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            _roots.Add(go);
            return go;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // worldPositionStays is false, so the child keeps its local layout under the parent.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Walks from the runtime type up through its base types, since GetField with DeclaredOnly
        /// never sees a private field declared on a base class.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info == null) continue;
                info.SetValue(target, value);
                return;
            }
            // Thrown only when no type in the chain declares the field, naming the runtime type
            // rather than the base types searched.
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
