/*
 * A dialog lets the user switch ripping on or off and edit the rip directory, which starts from
 * the constructor arguments. The directory can also be picked with a folder dialog or reset to the
 * configured upload directory. Callers read the results back through RipOn and RipDirectory. The
 * window is centred on its owner on Windows at construction and centred on screen on macOS each
 * time it is activated.
 */
#pragma warning disable 105
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Reactive;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Splat;
using Pelberia.Common;
using Pelberia.VideoExpress.App.Controls;
using Pelberia.VideoExpress.Core;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
#pragma warning restore 105
namespace Pelberia.VideoExpress.App.Views
{
    public sealed class ChangeRipDirectoryWindow : DraggableWindow
    {
        readonly TextBox _txtRipDirectory;
        readonly RadioButton _rbRipOff;
        readonly RadioButton _rbRipOn;

        public bool RipOn
        {
            // An unset (null) IsChecked reads as false, so only an explicitly checked on button
            // counts as on.
            get => _rbRipOn.IsChecked.GetValueOrDefault();
            set
            {
                if (value)
                    _rbRipOn.IsChecked = true;
                else
                    _rbRipOff.IsChecked = true;
            }
        }

        public string RipDirectory
        {
            get => _txtRipDirectory.Text;
            private set => _txtRipDirectory.Text = value;
        }

        /// <summary>
        /// Passing true makes any call from code a compile error.
        /// </summary>
        [Obsolete("XAML only.", true)]
        public ChangeRipDirectoryWindow()
        {
        }

        public ChangeRipDirectoryWindow(bool ripOn, string ripDirectory)
        {
            // Loading must come first, because FindControl finds the named controls only after the
            // markup is loaded.
            AvaloniaXamlLoader.Load(this);
            _txtRipDirectory = this.FindControl<TextBox>("txtRipDirectory");
            _rbRipOff = this.FindControl<RadioButton>("rbRipOff");
            _rbRipOn = this.FindControl<RadioButton>("rbRipOn");

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // These setters write into the controls, so they must run after the FindControl calls.
            RipOn = ripOn;
            RipDirectory = ripDirectory;

            CreateButton("rightButtons", "...", () => ChooseDirectory());
            CreateButton("rightButtons", "Reset", () => ResetDirectory());

            // Each lambda's value is the button's result, true for OK and false for Cancel.
            CreateButton("bottomButtons", "OK", () => true, true);
            CreateButton("bottomButtons", "Cancel", () => false, true);
        }

        void ResetDirectory()
        {
            RipDirectory = Locator.Current.GetService<IConfigurationService>().VideoExpressUploadDirectory;
        }

        private async void ChooseDirectory()
        {
            string path = await Locator.Current.GetService<IFileDialogService>().OpenFolderDialog();
            if (!path.IsNullOrWhiteSpace())
                RipDirectory = System.IO.Path.Combine(path, "VideoExpress", "Upload");
        }

        void ChangeRipDirectoryWindow_Activated(object sender, System.EventArgs e)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                this.CenterOnScreen();
        }

        void CreateButton(string panel, string caption, System.Action f)
        {
            // The action is wrapped in a function returning 0 so it fits the result-returning
            // overload, with false as its last argument.
            CreateButton(panel, caption, () => { f(); return 0; }, false);
        }
    }
}
