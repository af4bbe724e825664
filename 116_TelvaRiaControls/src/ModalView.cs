/*
 * Declares a modal dialog frame as a ContentControl with a header string, a footer given by a
 * template and content, and three buttons (Yes, No, Cancel). Each button is described by a
 * command, a caption and a visibility flag, and Yes also carries a default flag. The class holds
 * no behaviour of its own. Every value is an Avalonia styled property, so styles, bindings and the
 * setters below all work on the same stored value.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace TelvaRia.Controls
{
    public sealed class ModalView : ContentControl
    {
        /// <summary>
        /// Registered without a default, so it stays null until set.
        /// </summary>
        public static readonly StyledProperty<string> HeaderProperty = AvaloniaProperty.Register<ModalView, string>(nameof(Header));

        /// <summary>
        /// Paired with FooterContent below; both start null.
        /// </summary>
        public static readonly StyledProperty<IDataTemplate> FooterTemplateProperty = AvaloniaProperty.Register<ModalView, IDataTemplate>(nameof(FooterTemplate));

        public static readonly StyledProperty<object> FooterContentProperty = AvaloniaProperty.Register<ModalView, object>(nameof(FooterContent));

        /// <summary>
        /// Commands have no default, so a button whose command is not set has a null command.
        /// </summary>
        public static readonly StyledProperty<ICommand> YesCommandProperty = AvaloniaProperty.Register<ModalView, ICommand>(nameof(YesCommand));

        /// <summary>
        /// Captions default to the English words, here "Yes". Assigning null replaces the default
        /// rather than restoring it; ClearValue brings the default back.
        /// </summary>
        public static readonly StyledProperty<string> YesCaptionProperty = AvaloniaProperty.Register<ModalView, string>(nameof(YesCaption), "Yes");

        public static readonly StyledProperty<bool> YesIsVisibleProperty = AvaloniaProperty.Register<ModalView, bool>(nameof(YesIsVisible), true);

        /// <summary>
        /// Only the Yes button has such a flag, and it starts false.
        /// </summary>
        public static readonly StyledProperty<bool> YesIsDefaultProperty = AvaloniaProperty.Register<ModalView, bool>(nameof(YesIsDefault), false);

        public static readonly StyledProperty<ICommand> NoCommandProperty = AvaloniaProperty.Register<ModalView, ICommand>(nameof(NoCommand));

        public static readonly StyledProperty<string> NoCaptionProperty = AvaloniaProperty.Register<ModalView, string>(nameof(NoCaption), "No");

        /// <summary>
        /// Unlike Yes and Cancel, No starts hidden, so unless a caller sets this flag the visible
        /// buttons are Yes and Cancel.
        /// </summary>
        public static readonly StyledProperty<bool> NoIsVisibleProperty = AvaloniaProperty.Register<ModalView, bool>(nameof(NoIsVisible), false);

        public static readonly StyledProperty<ICommand> CancelCommandProperty = AvaloniaProperty.Register<ModalView, ICommand>(nameof(CancelCommand));

        public static readonly StyledProperty<string> CancelCaptionProperty = AvaloniaProperty.Register<ModalView, string>(nameof(CancelCaption), "Cancel");

        /// <summary>
        /// Starts true, matching Yes.
        /// </summary>
        public static readonly StyledProperty<bool> CancelIsVisibleProperty = AvaloniaProperty.Register<ModalView, bool>(nameof(CancelIsVisible), true);

        /// <summary>
        /// Each wrapper below only forwards to GetValue and SetValue of its registered property.
        /// Reading one returns whatever the property system currently holds, including values that
        /// come from styles or bindings.
        /// </summary>
        public string Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public IDataTemplate FooterTemplate
        {
            get => GetValue(FooterTemplateProperty);
            set => SetValue(FooterTemplateProperty, value);
        }

        public object FooterContent
        {
            get => GetValue(FooterContentProperty);
            set => SetValue(FooterContentProperty, value);
        }

        public ICommand YesCommand
        {
            get => GetValue(YesCommandProperty);
            set => SetValue(YesCommandProperty, value);
        }

        public string YesCaption
        {
            get => GetValue(YesCaptionProperty);
            set => SetValue(YesCaptionProperty, value);
        }

        public bool YesIsVisible
        {
            get => GetValue(YesIsVisibleProperty);
            set => SetValue(YesIsVisibleProperty, value);
        }

        public bool YesIsDefault
        {
            get => GetValue(YesIsDefaultProperty);
            set => SetValue(YesIsDefaultProperty, value);
        }

        public ICommand NoCommand
        {
            get => GetValue(NoCommandProperty);
            set => SetValue(NoCommandProperty, value);
        }

        public string NoCaption
        {
            get => GetValue(NoCaptionProperty);
            set => SetValue(NoCaptionProperty, value);
        }

        public bool NoIsVisible
        {
            get => GetValue(NoIsVisibleProperty);
            set => SetValue(NoIsVisibleProperty, value);
        }

        public ICommand CancelCommand
        {
            get => GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        public string CancelCaption
        {
            get => GetValue(CancelCaptionProperty);
            set => SetValue(CancelCaptionProperty, value);
        }

        public bool CancelIsVisible
        {
            get => GetValue(CancelIsVisibleProperty);
            set => SetValue(CancelIsVisibleProperty, value);
        }
    }
}
