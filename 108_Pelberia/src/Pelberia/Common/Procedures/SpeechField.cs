/*
 * Edits and voices one guidance text key of a procedure, in the locale chosen by a flag tab row,
 * or in the player's active language when there is no flag row. SetTracker must run first. It
 * binds the editor, player and viewer, counts translations, subscribes to language changes, and
 * shows the current text and any existing audio. Edits are committed on submit or deselect as
 * undoable ChangeGuidanceRecords. Refreshing turns the text into XML and asks the language data
 * for the audio path. While that runs, the audio controls are dimmed and the refresh icon spins,
 * and any failure is reported in a popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Setup;
using Pelberia.Common.VoiceGuidance;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.Utilities;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.Procedures
{
	public class SpeechField : MonoBehaviour
	{
		//============================================================
		// Fields (private instance)
		//============================================================

		[SerializeField] private TMP_InputField _voiceText = default;
		[SerializeField] private MicroAudioPlayer _audioPlayer = default;
		[SerializeField] private FlagTabHolder _flagTabHolder = default;
		[SerializeField] private Button _languagePlusButton = default;
		[SerializeField] private Button _refreshButton = default;

		private CancellationTokenSource _lastPlayTokenSource = null;
		private ProcedureEditor _editor = null;
		private ProcedurePlayer _player = null;
		private ProcedureViewer _viewer = null;
		/// <summary>
		/// Rotation speed of the refresh icon in degrees per second, so 360 is one turn per second.
		/// </summary>
		private float _updateSpeed = 360;
		/// <summary>
		/// Applied as the input's character limit in SetupCallbacks.
		/// </summary>
		private const int _maxSpeechLenght = 1200;
		/// <summary>
		/// Name of the frame the add-language button opens.
		/// </summary>
		private const string _miscTabFrameID = "PROCEDURE";
		private TypeInstanceTracker _tracker;
		private string _speechKey = default;
		private int _languageCount = 0;
		private int _translatedCount = 0;
		JsonWindow _procedureWindow = default;
		private CanvasGroup _audioCanvasGroup;
		private Coroutine _refreshAnimCoroutine;



		//============================================================
		// Properties (public instance)
		//============================================================

		public TMP_InputField VoiceText
		{
			get { return _voiceText; }
		}

		public string SpeechKey
		{
			get
			{
				return _speechKey;
			}

			set
			{
				_speechKey = value;
			}
		}



		//============================================================
		// Methods (public instance)
		//============================================================

		public void SetTracker(TypeInstanceTracker tracker, string guidanceName)
		{
			// Clearing first lets SetTracker be called again for another key without duplicate
			// subscriptions.
			SynergyStateManager.ClearAllSubscriptions<SpeechField>(this);

			_tracker = tracker;
			_procedureWindow = _tracker.Window;

			_editor = CommonSetupScript.StaticReference.ProcedureEditor;
			_player = _editor.CurrentLivePlayer;
			_viewer = _editor.ManagerState.CurrentProcedureViewer;

			SpeechKey = guidanceName;

			if (_audioPlayer != null)
			{
				_audioPlayer.gameObject.SetActive(!_tracker.CustomAttributes.HidePlayback);
				_audioCanvasGroup = _audioPlayer.GetComponent<CanvasGroup>();
			}
			if (_voiceText != null)
			{
				var placeholderText = tracker.CustomAttributes.InputPlaceHolderText;
				if (placeholderText != null)
				{
					_voiceText.placeholder.GetComponent<TMP_Text>().text = placeholderText;
				}
			}

			if (_flagTabHolder != null)
			{
				// The handler is unhooked here and hooked again after Setup, so it stays attached
				// exactly once.
				_flagTabHolder.OnLocaleChanged -= OnLocaleChanged;
				_flagTabHolder.Setup(_player, false);

				var allBundles = _player.LocalizedLoader.AllBundles;
				// One bundle is left out of the language count; for example, four bundles give
				// three.
				_languageCount = allBundles.Count - 1;

				// Collects locales whose bundle has text for this key, and a bundle without
				// LanguageData counts as having none.
				HashSet<string> localesWithVariants = allBundles
					.Where(bundle => bundle.LanguageData?.HasTextForKey(SpeechKey) ?? false)
					.Select(bundle => bundle.Name)
					.ToHashSet();
				_translatedCount = localesWithVariants.Count;

				_flagTabHolder.UpdateVariantIndicators(localesWithVariants);
				_flagTabHolder.OnLocaleChanged += OnLocaleChanged;
			}


			SynergyStateManager.Subscribe<SpeechField>(this, OnActiveLanguageChanged,
				new StateFieldBase[] {
					_player.State.ActiveLanguage });

			// Existing audio is previewed without generating new audio, and a missing file gives
			// null and shows nothing.
			var audioPath = TryToGetExistingAudioPath();
			if (audioPath != null)
			{
				PreviewAudioPath(audioPath);
			}
			UpdateGuidanceDisplay();
		}
		private void OnDisable()
		{
			if (_voiceText != null)
			{
				_voiceText.MoveTextStartSynergy();
			}
		}
		private void OnActiveLanguageChanged()
		{
			UpdateGuidanceDisplay();
		}
		private void OnLocaleChanged(string arg0)
		{
			UpdateGuidanceDisplay();
		}
		public void SetupCallbacks()
		{
			// Deselect also commits, so clicking away saves the edit, while unchanged text records
			// nothing.
			_voiceText.onSubmit.AddListener(OnGuidanceSubmitted);
			_voiceText.onDeselect.AddListener(OnGuidanceSubmitted);
			if (_languagePlusButton != null)
			{
				_languagePlusButton.onClick.AddListener(OnAddNewLanguageClicked);
			}
			if (_refreshButton != null)
			{
				_refreshButton.onClick.AddListener(OnRefreshPressed);
			}
			_voiceText.characterLimit = _maxSpeechLenght;
		}
		public void ConnectToAudioPlayer()
		{
			// Removing before adding keeps a single subscription across repeated calls.
			_audioPlayer.OnRefreshFileSource -= RefreshAudioFile;
			_audioPlayer.OnRefreshFileSource += RefreshAudioFile;
		}

		private async void OnRefreshPressed()
		{
			// A forced refresh regenerates the audio, and playback starts only after it finishes.
			await RefreshAudioFile(forceRefresh: true);
			await _audioPlayer.DoPlay();
		}

		public void DisConnectFromAudioPlayer()
		{
			_audioPlayer.OnRefreshFileSource -= RefreshAudioFile;
		}
		private void OnGuidanceSubmitted(string arg0)
		{
			// The input shows escaped backslashes, so they are unescaped before the comparison
			// with the stored text.
			var text = InputLimiter.UnescapeBackslashes(_voiceText.text);
			var locale = GetLocale();
			var langData = _viewer.State.GetLanguageDataFromLocale(locale);
			if (langData != null)
			{
				var xmlText = langData.GetXMLTextForKey(_speechKey);
				var prev = ProcedureLanguageData.XMLToVisualText(xmlText);
				// Only a real change goes on the undo stack, and with no language data for the
				// locale the edit is not stored.
				if (text != prev)
				{
					var record = new ChangeGuidanceRecord(_tracker, locale, _speechKey, prev, text);
					_tracker.Window.UndoStack.RecordAndPerformAction(record);
				}
			}
		}
		private void OnAddNewLanguageClicked()
		{
			var barObj = _procedureWindow.ActivateFrameByName(_miscTabFrameID);
			if (barObj == null)
			{
				return;
			}

			barObj.Tracker.CalcDisplayHeight();

			// Looks up the Languages entry in that frame and selects it; a missing frame or entry
			// does nothing.
			if (barObj.TryGetTrackerFromAddress(new List<string>() { "Languages" }, out var newTracker, out var y))
			{
				_procedureWindow.Manager.CurrentlySelectedItem = newTracker;
			}
		}

		protected virtual void OnDestroy()
		{
			_voiceText.onSubmit.RemoveListener(OnGuidanceSubmitted);
			_voiceText.onDeselect.RemoveListener(OnGuidanceSubmitted);
			if (_languagePlusButton != null)
			{
				_languagePlusButton.onClick.RemoveListener(OnAddNewLanguageClicked);
			}
			if (_refreshButton != null)
			{
				_refreshButton.onClick.RemoveListener(OnRefreshPressed);
			}
			SynergyStateManager.ClearAllSubscriptions<SpeechField>(this);
		}

		private string GetLocale()
		{
			if (_flagTabHolder != null)
			{
				return _flagTabHolder.Locale;
			}
			else
			{
				return _player.State.ActiveLanguage.Value;
			}
		}
		private void UpdateGuidanceDisplay()
		{
			if (string.IsNullOrEmpty(_speechKey))
			{
				// A null key hides the field, while an empty key keeps it visible but blank and
				// read-only.
				_voiceText.gameObject.SetActive(_speechKey != null);
				_voiceText.interactable = false;
				_voiceText.text = "";
				return;
			}
			_voiceText.gameObject.SetActive(true);
			var locale = GetLocale();
			if (locale != null)
			{
				var text = GetTextForKey(_player, _speechKey, locale);
				_voiceText.text = InputLimiter.EscapeAllBackslashes(text);
				_voiceText.interactable = true;
			}
			else
			{
				_voiceText.interactable = false;
				_voiceText.text = "";
			}
		}

		public static string GetTextForKey(ProcedurePlayer player, string key, string locale = null)
		{
			if (player == null)
			{
				Debug.LogError("NULL PLayer");
				return null;
			}
			// Without a given locale the player's active language is used, and a missing state or
			// language gives null.
			locale ??= player.State?.ActiveLanguage?.Value;
			if (locale == null)
			{
				return null;
			}
			var langData = player.Viewer.State.GetLanguageDataFromLocale(locale);
			if (langData == null)
			{
				return null;
			}
			// A key with no text yields an empty string rather than null.
			return ProcedureLanguageData.XMLToVisualText(langData.GetXMLTextForKey(key) ?? "");
		}

		private VoiceGuidancePlayer GetVoiceGuidance()
		{
			return _player?.VoiceGuidancePlayer;
		}

		public string TryToGetExistingAudioPath()
		{
			var locale = GetLocale();
			var langData = _player.Viewer.State.GetLanguageDataFromLocale(locale);
			var path = langData?.GetVoicePathForKey(_speechKey);
			// File.Exists returns false for null, so missing language data or a missing path also
			// returns null.
			if (!File.Exists(path))
			{
				return null;
			}
			return path;
		}
		public void PreviewAudioPath(string audioPath)
		{
			_audioPlayer.SetAudioToPath(audioPath, false);
		}
		private async Task RefreshAudioFile(bool forceRefresh = false)
		{
			// The previous refresh is cancelled, so only the newest one hands its path to the
			// audio player.
			if(_lastPlayTokenSource != null)
			{
                _lastPlayTokenSource.Cancel();
                _lastPlayTokenSource = null;
            }
			var locale = GetLocale();
			var langData = _player.Viewer.State.GetLanguageDataFromLocale(locale);
			if (langData != null)
			{
				var myTokenSource = _lastPlayTokenSource = new CancellationTokenSource();
				var visualText = InputLimiter.UnescapeBackslashes(_voiceText.text);
				var xml = langData.VisualTextToXML(visualText);

				StartRefresh();
				string audioPath = null;
				bool updated = false;
				string errMsg = null;
				try
				{
					(audioPath, updated, errMsg) = await langData.UpdateAndGetAudioPath(_speechKey, xml,
						myTokenSource.Token, forceRefresh);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				// This runs even after an exception, because the catch above swallows it, so the
				// controls are always restored.
				StopRefresh();

				if (string.IsNullOrEmpty(audioPath))
				{
					if(errMsg == null)
                    {
						errMsg = "Unknown";
                    }
					// Timeout errors get advice to shorten the text, and any other message is
					// quoted back to the user.
					if (errMsg.ToLower().Contains("timeout"))
					{
						errMsg = "The speech audio took too long to generate.\n" +
							"Maybe make the text shorter, or use another voice.";
					}
					else
					{
						errMsg = "Could not generate the speech audio for reason:\"" + errMsg + "\"\n" +
							"Try using a different voice.";
					}
					RequestPopupSettings settings = new RequestPopupSettings
					{
						Header = "Could not generate audio",
						Message = errMsg,
						MessageType = PopupManager.MessageType.Error,
						Buttons = new()
						{
							new PopupButton("Ok", null, global::Common.CVI.StylableButton.ColorTheme.Important),
						}
					};
					MonoSingleton<PopupManager>.Instance.CallRequestPopup(settings);
				}

				// A cancelled refresh leaves the player alone; otherwise the player gets the path,
				// even an empty one after a failure.
				if (!myTokenSource.IsCancellationRequested)
				{
					_audioPlayer.SetAudioToPath(audioPath, updated);
				}
			}
		}

		private IEnumerator AnimateRefresh()
		{
			float time = 0;
			while(true)
            {
				UpdateRefreshButton(time);
				time += Time.deltaTime;
				// Loops until StopRefresh stops it, adding each frame's delta time.
				yield return new WaitForEndOfFrame();
			}
        }
		private void StartRefresh()
		{
			if (_audioCanvasGroup != null)
			{
				_audioCanvasGroup.interactable = false;
				_audioCanvasGroup.alpha = 0.5f;
			}

			if (_refreshButton != null)
			{
				_refreshButton.interactable = false;
				_refreshAnimCoroutine = StartCoroutine(AnimateRefresh());
			}
		}
		private void StopRefresh()
		{
			if (_refreshButton != null)
			{
				StopCoroutine(_refreshAnimCoroutine);
				_refreshAnimCoroutine = null;
				// Resets the icon to its unrotated pose.
				UpdateRefreshButton(0);
				_refreshButton.interactable = true;
			}
			if (_audioCanvasGroup != null)
			{
				_audioCanvasGroup.interactable = true;
				_audioCanvasGroup.alpha = 1.0f;
			}
		}

		private void UpdateRefreshButton(float time)
		{
			if(_refreshButton != null)
            {
				// Example: at 360 degrees per second, 0.25 s gives 90, which is applied as -90
				// degrees about z.
				var angle = Mathf.Repeat(time * _updateSpeed, 360);

				// only refresh the arrows
				var trans = _refreshButton.targetGraphic.rectTransform;
				trans.rotation = Quaternion.Euler(0, 0, -angle);
			}
        }

		public void PreSetUnused()
		{
			// Commits a pending edit while the field still has focus.
			if (_voiceText.isFocused)
			{
				OnGuidanceSubmitted(_voiceText.text);
			}
		}

		public (int translatedCount, int languageCount) GetTranslatedCount()
		{
			return (translatedCount: _translatedCount, languageCount: _languageCount);
		}
	}
}
