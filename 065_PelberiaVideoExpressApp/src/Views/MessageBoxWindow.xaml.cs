/*
 * Builds a modal message box: a caption, the text's lines and an icon are bound to named XAML
 * controls, then a row of buttons is added, each closing the window with its own result. One
 * public constructor takes free captions and closes with the clicked button's index. The other
 * maps a MessageButtons value to fixed buttons that close with true, false or null, and optional
 * captions override the defaults by position. Icons are read from embedded PNG resources once per
 * MessageIcon and kept in a static cache. On Windows the window starts centered on its owner, and
 * on macOS the Activated handler centers it on screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.App.Controls;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Text;

namespace Pelberia.VideoExpress.App.Views
{
    public sealed class MessageBoxWindow : DraggableWindow
    {
        /// <summary>
        /// Shared by every window. A null bitmap is stored when no resource exists, so a missing
        /// icon is looked up only once.
        /// </summary>
        private static readonly Dictionary<MessageIcon, Bitmap> _iconsCache = new();


        /// <summary>
        /// Marked obsolete as an error so C# code cannot compile a call to it, while the XAML
        /// loader can still construct the type.
        /// </summary>
        [Obsolete("XAML only.", true)]
        public MessageBoxWindow()
        {
        }


        /// <summary>
        /// The extra object parameter only gives this setup constructor a signature distinct from
        /// the public ones. Both public constructors chain here before adding their buttons.
        /// </summary>
        private MessageBoxWindow(RichText text, string caption, MessageIcon icon, object dummy)
        {
            // Must run before any FindControl call, because the named controls exist only once the
            // XAML is loaded.
            AvaloniaXamlLoader.Load(this);

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.FindControl<TextBlock>("txtTitle").Text = caption;
            this.FindControl<ItemsControl>("MessageLines").ItemsSource = text.Lines;
            this.FindControl<Image>("imgIcon").Source = GetMessageIcon(icon);
        }


        private void MessageBoxWindow_Activated(object sender, EventArgs e)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                this.CenterOnScreen();
        }


        public MessageBoxWindow(RichText text, string caption, MessageIcon icon, string[] buttonCaptions = null)
            : this(text, caption, icon, new object())
        {
            if (buttonCaptions == null || buttonCaptions.Length == 0)
                buttonCaptions = new string[] { Buttons.OK };

            // Each button closes with its index as the result. For example, captions {"Save",
            // "Discard"} return 0 or 1, and with no captions a single OK button returns 0.
            this.FindControl<Panel>("pnlButtons").Children.AddRange(Enumerable.Range(0, buttonCaptions.Length).Select(i => CreateButton(buttonCaptions[i], i)));
        }


        /// <summary>
        /// An enum value that the switch in CreateButtons does not handle yields an empty button
        /// panel.
        /// </summary>
        public MessageBoxWindow(RichText text, string caption, MessageButtons buttons = MessageButtons.OK, MessageIcon icon = MessageIcon.None, string[] buttonCaptions = null)
            : this(text, caption, icon, new object())
        {
            this.FindControl<Panel>("pnlButtons").Children.AddRange(CreateButtons(buttons, buttonCaptions));
        }


        private Button CreateButton(string caption, object dialogResult)
        {
            Button button = new()
            {
                Content = caption,
            };
            button.Classes.AddRange(new[] { "textButton", "hoverHighlightButton" });
            // The result passed to Close becomes the value returned to the caller awaiting the
            // dialog.
            button.Click += (_, __) => Close(dialogResult);

            return button;
        }


        private static string GetButtonCaptionOrDefault(string[] buttonCaptions, int index, Func<string> defaultCallback)
        {
            // If buttonCaptions is null, the lifted comparison is false and the default is used.
            // Captions {"Go"} at index 1 also fall back to the default.
            return index < buttonCaptions?.Length ? buttonCaptions[index] : defaultCallback();
        }


        private Button CreateButton(string[] buttonCaptions, int captionIndex, Func<string> defaultCaptionCallback, bool? dialogResult)
        {
            string caption = GetButtonCaptionOrDefault(buttonCaptions, captionIndex, defaultCaptionCallback);

            return CreateButton(caption, dialogResult);
        }


        private IReadOnlyCollection<Button> CreateButtons(MessageButtons buttons, string[] buttonCaptions = null)
        {
            List<Button> buttonCollection = new();

            // Affirmative buttons close with true, No closes with false, and Cancel closes with
            // null.
            switch (buttons)
            {
                case MessageButtons.OK:
                    buttonCollection.Add(CreateButton(buttonCaptions, 0, () => Buttons.OK, true));
                    break;

                case MessageButtons.OKCancel:
                    buttonCollection.Add(CreateButton(buttonCaptions, 0, () => Buttons.OK, true));
                    buttonCollection.Add(CreateButton(buttonCaptions, 1, () => Buttons.Cancel, null));
                    break;

                case MessageButtons.YesNo:
                    buttonCollection.Add(CreateButton(buttonCaptions, 0, () => Buttons.Yes, true));
                    buttonCollection.Add(CreateButton(buttonCaptions, 1, () => Buttons.No, false));
                    break;

                case MessageButtons.YesNoCancel:
                    buttonCollection.Add(CreateButton(buttonCaptions, 0, () => Buttons.Yes, true));
                    buttonCollection.Add(CreateButton(buttonCaptions, 1, () => Buttons.No, false));
                    buttonCollection.Add(CreateButton(buttonCaptions, 2, () => Buttons.Cancel, null));
                    break;

                case MessageButtons.RetryCancel:
                    buttonCollection.Add(CreateButton(buttonCaptions, 0, () => Buttons.Retry, true));
                    buttonCollection.Add(CreateButton(buttonCaptions, 1, () => Buttons.Cancel, null));
                    break;
            }

            return buttonCollection;
        }


        /// <summary>
        /// Static so that XAML can reference it. A bound true gives Bold and false gives Normal.
        /// </summary>
        public static IValueConverter FontWeightConverter { get; } = new FuncValueConverter<bool, FontWeight>(v => v ? FontWeight.Bold : FontWeight.Normal);


        private static string GetIconFileName(MessageIcon iconType)
        {
            // Values not listed, including None, fall back to their enum name, so None looks for a
            // "None.png" resource.
            return iconType switch
            {
                MessageIcon.Error => "Error",
                MessageIcon.Warning => "Warning",
                MessageIcon.Question => "Question",
                MessageIcon.Information => "Information",
                _ => iconType.ToString(),
            };
        }


        private static Bitmap GetMessageIcon(MessageIcon iconType)
        {
            if (!_iconsCache.TryGetValue(iconType, out Bitmap bitmap))
            {
                // The resource name is built from AvaloniaApp's namespace plus Resources.Images
                // and the icon's base name with a .png extension.
                var imageSource = typeof(AvaloniaApp)
                                  .Assembly
                                  .GetManifestResourceStream($"{typeof(AvaloniaApp).Namespace}.Resources.Images.{GetIconFileName(iconType)}.png");

                // When the resource stream is null, bitmap stays null, the Image shows nothing,
                // and that null is cached.
                if (imageSource != null && imageSource != Stream.Null)
                    bitmap = new Bitmap(imageSource);

                _iconsCache.Add(iconType, bitmap);
            }

            return bitmap;
        }
    }
}
