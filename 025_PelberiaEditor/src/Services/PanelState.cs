/*
 * Holds the saved layout of one panel, keyed by its panel id: its last view type, two window
 * states, its placement, and an optional position and size. Being a record, it gets value equality
 * over all its instance fields, so two states are equal only when the id, view type, window
 * states, placement and every coordinate match. The id can be set only at construction or in an
 * initializer, while the other values stay mutable.
 */
using System;
using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services {
    public record PanelState : IEquatable<PanelState>
    {
        #region Private Members
        
        private readonly string _panelId;
        private PresentationViewType _lastViewType;
        private WinState _lastWinState;
        private WinState _winState;
        private PanelPlacement _panelPlacement;
        private double? _x;
        private double? _y;
        private double? _width;
        private double? _height;
        #endregion

        #region Public Properties
        
        public string PanelId
        {
            get => _panelId;
            init => _panelId = value;
        }

        public PresentationViewType LastViewType
        {
            get => _lastViewType;
            set => _lastViewType = value;
        }

        public WinState LastWinState
        {
            get => _lastWinState;
            set => _lastWinState = value;
        }

        public WinState WinState
        {
            get => _winState;
            set => _winState = value;
        }

        public PanelPlacement PanelPlacement
        {
            get => _panelPlacement;
            set => _panelPlacement = value;
        }

        public double? X
        {
            get => _x;
            set => _x = value;
        }

        public double? Y
        {
            get => _y;
            set => _y = value;
        }

        public double? Width
        {
            get => _width;
            set => _width = value;
        }

        public double? Height
        {
            get => _height;
            set => _height = value;
        }

        #endregion

        /// <summary>
        /// Sets only the id, view type and placement, which default to Large and None. Both window
        /// states keep their type defaults, and position and size stay null until assigned.
        /// </summary>
        public PanelState(string PanelId, PresentationViewType LastViewType = PresentationViewType.Large, PanelPlacement PanelPlacement = PanelPlacement.None)
        {
            _panelId = PanelId;
            _lastViewType = LastViewType;
            _panelPlacement = PanelPlacement;
        }
        
        /// <summary>
        /// Deconstructs into the same three values the constructor takes, leaving out the window
        /// states, position and size.
        /// </summary>
        public void Deconstruct(out string PanelId, out PresentationViewType LastViewType, out PanelPlacement PanelPlacement)
        {
            PanelId = this.PanelId;
            LastViewType = this.LastViewType;
            PanelPlacement = this.PanelPlacement;
        }
    }
}
