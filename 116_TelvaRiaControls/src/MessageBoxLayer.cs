/*
 * Shows message boxes one at a time in a single templated view. When the layer joins the logical
 * tree, it takes the message box service from the Splat locator and subscribes to its stream of
 * view models. Each model is queued behind the one before it, then set as the view's DataContext
 * and made visible. It stays shown until its Result yields a first value; closing clears and hides
 * the view and announces the closed model, which releases the next in line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;
using Avalonia.Rendering;
using Pelberia.Common;
using Splat;

namespace TelvaRia.Controls
{
    public sealed class MessageBoxLayer : ContentControl, ICustomHitTest
    {
        private Control _messageBoxView;
        /// <summary>
        /// Models shown or waiting, in arrival order; the last entry is the one a newly arrived
        /// model waits on.
        /// </summary>
        private readonly List<IMessageBoxViewModel> _precedingVms = [];
        private readonly ISubject<IMessageBoxViewModel> _messageBoxClosedSubject = new Subject<IMessageBoxViewModel>();

        private IDisposable _showSubscription;

        protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnAttachedToLogicalTree(e);
            var messageBoxService = GetFromContainer<IMessageBoxServiceInternal>();
            _showSubscription = messageBoxService.ShowMessageBoxView.Subscribe(OnShowMessageBoxView);
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);
            _showSubscription?.Dispose();
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            _messageBoxView = e.NameScope.Get<Control>("MessageBoxView");
        }

        private async void OnShowMessageBoxView(IMessageBoxViewModel viewModel)
        {
            var currentMessageBoxView = _messageBoxView;
            try
            {
                await EnqueueCallAndWaitForPreviousIfAny(viewModel);
                // Read again after the wait, as the template may have been reapplied while this
                // model was queued.
                currentMessageBoxView = _messageBoxView;
                currentMessageBoxView.DataContext = viewModel;
                currentMessageBoxView.IsVisible = true;

                await viewModel.Result.FirstAsync();
            }
            finally
            {
                // Runs even when Result ends without a value and FirstAsync throws, so a failed
                // box still frees the next one.
                currentMessageBoxView.DataContext = null;
                currentMessageBoxView.IsVisible = false;
                _precedingVms.Remove(viewModel);
                _messageBoxClosedSubject.OnNext(viewModel);
            }
        }

        private async Task EnqueueCallAndWaitForPreviousIfAny(IMessageBoxViewModel currentVm)
        {
            var predecessor = _precedingVms.LastOrDefault();
            _precedingVms.Add(currentVm);

            if (predecessor != null)
            {
                // Each model waits only for its direct predecessor: with A, B and C arriving
                // together, B waits for A's close and C waits for B's.
                await _messageBoxClosedSubject.Where(k => k == predecessor).FirstAsync();
            }
        }

        private T GetFromContainer<T>()
        {
            return Locator.Current.GetService<T>();
        }

        public bool HitTest(Point point)
        {
            // The layer takes pointer input only while a box is visible; otherwise input falls
            // through to what lies beneath it.
            return _messageBoxView?.IsVisible ?? false;
        }
    }
}
