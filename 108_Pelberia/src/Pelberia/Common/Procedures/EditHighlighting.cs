/*
 * Tracks highlight components added to scene objects. After Init supplies the colour settings,
 * AddHighlighterToGo attaches a focus highlight, records it and raises OnHighlightChange with
 * true. ClearAllHighlights raises it with false for each surviving highlight, destroys them and
 * empties the list. PulseHighlight adds a separate, untracked highlight that removes itself after
 * half a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Common.Highlighting;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class EditHighlighting : MonoBehaviour
    {
        private readonly List<Highlighter> _highlighters = new();
        public Highlighting.HighlightSetting ObjectFocus;
        public Highlighting.HighlightSetting ObjectPulse;
        private HighlightSettings _highlightSettings;

        public List<GameObject> HighlightedObjects
        {
            get
            {
                // Destroyed components compare equal to null in Unity, so they are pruned before
                // their game objects are read.
                _highlighters.RemoveAll(h => h == null);
                return _highlighters.Select(h => h.gameObject).ToList();
            }
        }

        public event Action<bool, GameObject> OnHighlightChange;

        public void Init(HighlightSettings highlightSettings)
        {
            _highlightSettings = highlightSettings;
        }

        public Highlighting.Highlighter AddHighlighterToGo(GameObject go)
        {
            var item = go.AddComponent<Highlighting.Highlighter>();
            item.SetupRenderData(true);

            // Init must run first. The shared focus setting is recoloured on every call, so a
            // changed SelectColor reaches later highlights.
            ObjectFocus.SetColor(_highlightSettings.SelectColor);
            item.AddCustomHighlightState(ObjectFocus, go);
            _highlighters.Add(item);
            OnHighlightChange?.Invoke(true, go);
            return item;
        }

        public void ClearAllHighlights()
        {
            foreach (var highlighter in _highlighters)
            {
                if (highlighter == null)
                {
                    continue;
                }

                OnHighlightChange?.Invoke(false, highlighter.gameObject);
                Destroy(highlighter);
            }

            _highlighters.Clear();
        }

        public async void PulseHighlight(GameObject go)
        {
            var item = go.AddComponent<Highlighting.Highlighter>();
            item.SetupRenderData(true);
            
            var alpha = ObjectPulse.MainColor.a; // Preserve alpha from settings
            var col = _highlightSettings.SelectColor;
            // With a configured alpha of 0.6, the main colour is SelectColor at alpha 0.6 and the
            // secondary colour is the same colour fully transparent.
            col.a = alpha;
            ObjectPulse.MainColor = col;
            col.a = 0.0f;
            ObjectPulse.SecondaryColor = col;

            item.AddCustomHighlightState(ObjectPulse, go);
            await Task.Delay(500);
            
            // The check skips Destroy when the object or component was already destroyed during
            // the wait.
            if (item != null) Destroy(item);
        }
    }
}
