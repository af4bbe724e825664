/*
 * Keeps a row of flag tabs, one for each supported language of a procedure player plus an optional
 * "common" tab, and tracks which locale is selected. Setup binds to the player and subscribes to
 * its active-language state and its supported-languages event. It also builds the tabs at once if
 * a language dictionary is already loaded. A rebuild reuses existing tabs by locale, creates the
 * missing ones and destroys the rest. OnLocaleChanged fires when Locale is set to a new value, or
 * when reading Locale replaces an unsupported value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synergy.StateManager;
using UnityEngine;
using static Pelberia.Common.Procedures.FlagTab;

namespace Pelberia.Common.Procedures
{
	public class FlagTabHolder : MonoBehaviour
	{
		//============================================================
		// Fields (private instance)
		//============================================================

		[SerializeField] private FlagTab _flagTabPrefab = default;
		[SerializeField] private RectTransform _flagsParent = default;

		private ProcedurePlayer _player = default;
		private List<FlagTab> _currentFlags = new List<FlagTab>();

		/// <summary>
		/// Null until Setup or a selection, and reset on disable, so the next read falls back to
		/// the player's active language.
		/// </summary>
		private string _locale = null;
		/// <summary>
		/// Set in Setup so exactly one OnActiveLanguageChanged callback after subscribing is
		/// swallowed.
		/// </summary>
		private bool _ignoreOneLanguageChange = false;
		/// <summary>
		/// When true, a "common" tab is inserted first in every rebuild.
		/// </summary>
		private bool _allowDefaultLocale = false;



		//============================================================
		// Properties (public instance)
		//============================================================

		public event System.Action<string> OnLocaleChanged;

		public string Locale
		{
			get
			{
				// Reading can rewrite _locale to the active language, and the event fires only
				// when that replacement changes it.
				var before = _locale;
				var valid = GetValidLocale();
				if (valid != before)
				{
					OnLocaleChanged?.Invoke(_locale);
				}
				return _locale;
			}
			set
			{
				if (value != _locale)
				{
					_locale = value;
					OnLocaleChanged?.Invoke(GetValidLocale());
				}
			}
		}



		//============================================================
		// Methods (public instance)
		//============================================================

		public string GetValidLocale()
		{
			if (_locale != null)
			{
				// "common" is always accepted, and any other locale must be one of the player's
				// supported languages; a null or unsupported locale is replaced by the active
				// language.
				if (_locale == "common" || _player.SupportedLanguages.Any((loc) => { return loc == _locale; }))
				{
					return _locale;
				}
			}
			_locale = _player.State.ActiveLanguage.Value;

			return _locale;
		}
		private void OnDisable()
		{
			_locale = null;
		}
		public void Setup(ProcedurePlayer player, bool allowDefaultLocale = false)
		{
			_player = player;
			_allowDefaultLocale = allowDefaultLocale;

			// Clearing first keeps repeated Setup calls from stacking subscriptions, and the -=
			// before += below does the same for the event.
			SynergyStateManager.ClearAllSubscriptions<FlagTabHolder>(this);
			GetValidLocale();

			_ignoreOneLanguageChange = true;
			SynergyStateManager.Subscribe<FlagTabHolder>(this, OnActiveLanguageChanged,
				new StateFieldBase[] {
					_player.State.ActiveLanguage });

			_player.SupportedLanguagesSetup -= OnSupportedLanguagesSetup;
			_player.SupportedLanguagesSetup += OnSupportedLanguagesSetup;

			var langDict = _player.LanguageDictionary;
			if (langDict != null && langDict.Count > 0)
			{
				OnSupportedLanguagesSetup(langDict, _player.SupportedLanguages, _locale);
			}
		}
		private void OnActiveLanguageChanged()
		{
			if (_ignoreOneLanguageChange)
			{
				_ignoreOneLanguageChange = false;
				return;
			}

			SelectLanguage(_player.State.ActiveLanguage.Value, false);
		}
		private void OnDestroy()
		{
			SynergyStateManager.ClearAllSubscriptions<FlagTabHolder>(this);
			if (_player != null)
			{
				_player.SupportedLanguagesSetup -= OnSupportedLanguagesSetup;
			}
		}

		private void OnSupportedLanguagesSetup(Dictionary<string, string> langDict, List<string> languageList, string chosenLanguage)
		{
			Dictionary<string, FlagTab> currentFlagTabs = new Dictionary<string, FlagTab>();
			foreach (var flagTab in _currentFlags)
			{
				// Existing tabs are indexed by locale so that a rebuild reuses them rather than
				// recreating them.
				currentFlagTabs[flagTab.Locale] = flagTab;
			}

			_currentFlags.Clear();
			// cater for backwards compatibility with old guidance selection bundles
			if (_allowDefaultLocale)
			{
				// The list is copied before the insert, so the player's own list is left
				// untouched.
				languageList = new List<string> (languageList);
				languageList.Insert(0, "common");
			}

			foreach (var lang in languageList)
			{
				if (!currentFlagTabs.TryGetValue(lang, out var flagTab))
				{
					flagTab = Instantiate(_flagTabPrefab, _flagsParent);
					// Example: with only the add button under the parent, the count is 2 after
					// instantiating, so the new tab moves to index 0 and the button stays last.
					if (_flagsParent.childCount > 1)
					{
						// make sure add button at the end remains at the end
						flagTab.transform.SetSiblingIndex(_flagsParent.childCount - 2);
					}

					var sprite = _player.GetFlagForLanguage(lang);
					var tooltip = GetTextForLocale(langDict, lang) + " (" + lang + ")";
					flagTab.Setup(this, lang, sprite, tooltip);
				}
				else
				{
					// Removing matched tabs leaves only stale ones in the dictionary, and those
					// are destroyed below.
					currentFlagTabs.Remove(lang);
				}
				_currentFlags.Add(flagTab);
			}

			foreach (var flagTab in currentFlagTabs.Values)
			{
				var component = (Component)flagTab;
				// The tab is unparented first because Destroy is deferred to the end of the frame,
				// so the child count and layout drop it right away.
				component.transform.SetParent(null);
				Destroy(component.gameObject);
			}

			var target = _locale;
			// The current locale is kept when it is still listed; otherwise the language passed in
			// by the caller is used.
			if (target == null || !languageList.Contains(target))
			{
				target = chosenLanguage;
			}
			// Highlights the tab without raising OnLocaleChanged.
			SelectLanguage(target, false);
		}
		private string GetTextForLocale(Dictionary<string, string> languageDict, string lang)
		{
			if (lang == "common")
				return "Common fallback for any language";
			if (languageDict.TryGetValue(lang, out var langName))
			{
				return langName;
			}
			return "";
		}

		public void SelectLanguage(string locale, bool notify = true)
		{
			// Tabs are highlighted only on this silent path; a notifying call just sets Locale.
			if (notify == false)
			{
				foreach (var flag in _currentFlags)
				{
					flag.Highlight(locale);
				}
			}

			if (notify)
			{
				Locale = locale;
			}
			else
			{
				_locale = locale;
			}
		}
		public void SelectTab(FlagTab flagTab, string locale)
		{
			// Selecting the "common" tab is not forwarded to the player and changes nothing here.
			if (locale != "common")
			{
				_player.LanguageSelected(locale);
			}
		}
		public void UpdateVariantIndicators(HashSet<string> localesWithVariants)
		{
			foreach (var flagTab in _currentFlags)
			{
				// The "common" tab never shows a variant marker.
				if (flagTab.Locale == "common")
				{
					flagTab.SetHasVariant(false);
					continue;
				}
				flagTab.SetHasVariant(localesWithVariants.Contains(flagTab.Locale));
			}
		}
	}
}
