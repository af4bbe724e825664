/*
 * Avalonia panel that serves as the view-side handler for the file dialog interaction. When it is
 * attached to the visual tree, it registers a handler that turns FileDialogArgs into a
 * SaveFileDialog. The handler shows that dialog over the window at the visual root and returns the
 * chosen path as the interaction's output. Detaching from the visual tree disposes the
 * registration, so requests sent while no layer is attached find no handler. The parameterless
 * constructor resolves the service from the Splat locator.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Rendering;
using Avalonia.VisualTree;
using Splat;
using IDisposable = System.IDisposable;

namespace TelvaRia.App.Services.Dialogs
{
    public sealed class DialogLayer : Panel, ICustomHitTest
    {
        private readonly IAppFileDialogServiceInternal _appFileDialogService;

        /// <summary>
        /// Disposing this removes the handler from the interaction.
        /// </summary>
        private IDisposable? _handlerRegistration;

        public DialogLayer()
            : this(GetFromContainer<IAppFileDialogServiceInternal>())
        {
        }

        public DialogLayer(IAppFileDialogServiceInternal appFileDialogService)
        {
            _appFileDialogService = appFileDialogService;
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            // The locator result is null-forgiven, so a missing service registration surfaces here
            // at attach time rather than at construction.
            if (_appFileDialogService == null)
            {
                throw new InvalidOperationException($"{nameof(_appFileDialogService)} cannot be null.");
            }
            
            base.OnAttachedToVisualTree(e);
            // Captured at attach time; whether it is a Window is checked only when a dialog is
            // requested.
            var parentVisual = this.GetVisualRoot();

            _handlerRegistration = _appFileDialogService.OpenDialog.RegisterHandler(
                async interaction =>
                {
                    var dialogArgs = interaction.Input;

                    var filters = dialogArgs.Filters.Select(
                        extension =>
                            new FileDialogFilter { Name = extension.extensionName, Extensions = [extension.extension.ToLower()] }).ToList();

                    var dialog = new SaveFileDialog
                    {
                        InitialFileName = dialogArgs.FileName,
                        DefaultExtension = dialogArgs.DefaultExtension,
                        Title = dialogArgs.Title,
                        Filters = filters
                    };

                    // Throwing inside the handler faults that interaction's Handle call, not the
                    // attach.
                    if (parentVisual is not Window dialogWindow)
                    {
                        throw new InvalidCastException($"Visual root is not of {typeof(Window)} type.");
                    }

                    string? filePath = await dialog.ShowAsync(dialogWindow);

                    interaction.SetOutput(filePath);
                }
            );
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            _handlerRegistration?.Dispose();
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);
        }

        private static T GetFromContainer<T>()
        {
            return Locator.Current.GetService<T>()!;
        }

        /// <summary>
        /// The layer counts as hit only where its children's custom hit test reports a hit.
        /// </summary>
        public bool HitTest(Point point)
        {
            return VisualChildren.HitTestCustom(point);
        }
    }
}
