/*
 * Abstract base for data panels that edit one CustomerEditState within a PlaylistType. It holds
 * the current edit and raises CanEdit changes whenever the edit's data id, the current user id or
 * the playlist type's CanEdit changes. It applies edit updates and event tag changes from the data
 * aggregator after routing them through ObserveOnMainThread with the scheduler provider. All
 * subscriptions are tied to the panel's Disposables. Derived classes supply ViewType and may
 * override CanEdit, OnEditChanged and OnEventTagsChanged.
 */
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
namespace Pelberia.Editor.ViewModel.Panels
{
    using System;
    using System.Reactive.Linq;
    using Brokers;
    using Model;
    using LanvaLix;
    using LanvaLix.Editor;
    using ReactiveUI;
    using Services;
    using Pelberia;
    using Pelberia.Data;
    using System.Reactive.Disposables;

    public abstract class EditDataPanelBaseViewModel<T> : DataPanelBaseViewModel<T>
        where T : class
    {
        private readonly ContextBroker _contextBroker;
        private readonly ActivePanelManager _panelManager;
        private PlaylistType _playlistType;
        private CustomerEditState _edit;

        protected EditDataPanelBaseViewModel(PlaylistType playlistType, PanelPlacement placement, AppBroker appBroker, InfrastructureBroker infrastructureBroker,
            DataBroker dataBroker, ContextBroker contextBroker)
            : base(placement, appBroker, infrastructureBroker, dataBroker)
        {
            this._contextBroker = contextBroker;
            this._panelManager = appBroker.ActivePanelManager;
            this.PlaylistType = playlistType;
            // CanEdit is computed, so its change notice is raised by hand. The user id is watched
            // as well, so an override that also checks ownership gets refreshed when the user
            // changes.
            this.WhenAnyValue(x => x.Edit.Data.Id, x => x._contextBroker.UserContext.Current.UserId, x => x.PlaylistType.CanEdit)
                .Subscribe(_ =>
                {
                    this.RaisePropertyChanged(nameof(this.CanEdit));
                }).DisposeWith(this.Disposables);
            // OnEditChanged mutates Edit, so updates are routed through ObserveOnMainThread before
            // it runs.
            this.Disposables.Add(this.DataAggregator.EditChanges.ObserveOnMainThread(this.InfrastructureBroker.SchedulerProvider)
                .Subscribe(model => {
                    this.OnEditChanged(model);
                }));
            this.Disposables.Add(this.DataAggregator.EventTagsChanges.ObserveOnMainThread(this.InfrastructureBroker.SchedulerProvider)
                .Subscribe(this.OnEventTagsChanged));
        }

        public abstract PresentationViewType ViewType { get; }

        public PlaylistType PlaylistType
        {
            get => this._playlistType;
            set => this.RaiseAndSetIfChanged(ref this._playlistType, value);
        }

        public CustomerEditState? Edit
        {
            get => this._edit;
            set => this.RaiseAndSetIfChanged(ref this._edit, value);
        }

        public string? EditId => this.Edit?.Data.Id;

        /// <summary>
        /// Both ownership checks return false when no edit is loaded.
        /// </summary>
        public bool IsOwnedByCurrentUser => this.Edit?.IsOwnedBy(this._contextBroker.UserContext.Current.UserId) ?? false;

        public bool IsOwnedByOrSharedAsReadWriteForCurrentUser => this.Edit?.IsOwnedByOrSharedAsReadWriteFor(this._contextBroker.UserContext.Current.UserId) ?? false;

        public virtual bool CanEdit => this.PlaylistType?.CanEdit ?? false;

        public bool IsTransient => this.PlaylistType?.IsTransient ?? false;

        public string? EditTitle => this.Edit?.Data?.Title;

        /// <summary>
        /// Returns false and leaves Edit unchanged when no edit is loaded, when the model is null,
        /// or when the model is unequal and has a different data id. For example, Edit id "a" and
        /// model id "b" gives false. An equal model, or one with the same id, is passed to
        /// Edit.Update, and its result is returned.
        /// </summary>
        protected virtual bool OnEditChanged(CustomerEditState model)
        {
            if (this.Edit == null || model == null)
            {
                return false;
            }

            if (!this.Edit.Equals(model))
            {
                if (model.Data?.Id != this.Edit.Data?.Id)
                {
                    return false;
                }
            }

            return this.Edit!.Update(model);
        }

        protected virtual void OnEventTagsChanged(EventTagOperation tagOp)
        {
        }

        public override PanelDescriptor GetDescriptor()
        {
            // Id is the edit's hash code when an edit is loaded, otherwise the base class's hash
            // code.
            var d = new PanelDescriptor(this.Placement)
            {
                Id = this.Edit != null ? this.Edit.GetHashCode() : base.GetHashCode(),
                PlaylistType = this.PlaylistType,
                ViewType = this.ViewType,
                EditType = this.Edit?.Data.EditType
            };
            return d;
        }

        protected void RequestPanelAlert(AlertMode mode = default)
        {
            // EditId is null when no edit is loaded, and it is passed on unchanged.
            this._panelManager.RequestPanelAlert(this.EditId, this.Placement, mode);
        }
    }
}
