using System;
using System.ComponentModel;
using Avalonia.Input;
using Avalonia.Threading;
using Pelberia.Client.Controls.Avalonia.Interop;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Interop;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
   /// <summary>
   /// Text box overlay whose text is typed in place: a double-click opens a native text box over the
   /// shape (text box mode), and leaving it writes the text back to the configuration as one undoable
   /// step. Keys pressed in the text box are passed on through TextBoxKeyDown, so the canvas can
   /// apply its formatting shortcuts.
   /// </summary>
   public class TextBoxEditableShape : BaseTextBoxEditableShape<IEditableTextBoxConfiguration>, INativeControlProvider, IEditableShape
   {
      private readonly IMultiLevelHistory? _history;
      private EditableTextboxView? _textboxView;
      private string? _textBeforeEditing;

      public TextBoxEditableShape(IEditableTextBoxConfiguration config, Guid shapeId, SKRect? bounds = null, IMultiLevelHistory? history = null)
         : base(config, shapeId, bounds)
      {
         _history = history;
         if (config is INotifyPropertyChanged notifying)
         {
            notifying.PropertyChanged += (_, _) => ConfigurationChanged?.Invoke();
         }
      }

      public event Action? ConfigurationChanged;

      public event Action<KeyEventArgs>? TextBoxKeyDown;

      /// <summary>
      /// True while the text is edited in the native text box.
      /// </summary>
      public bool IsTextBoxMode { get; private set; }

      /// <summary>
      /// The text shown in the native text box while editing.
      /// </summary>
      protected string? Text
      {
         get => _textboxView?.Control?.Text ?? _text;
         set
         {
            _text = value;
            if (_textboxView?.Control != null)
            {
               _textboxView.Control.Text = value;
            }
         }
      }

      private string? _text;

      public override bool OnMousePressedDoubleClick(MouseEventData eventData)
      {
         if (base.OnMousePressedDoubleClick(eventData))
         {
            return true;
         }

         if (IsTextBoxMode || !Configuration.IsTextEditable)
         {
            return false;
         }

         BeginTextBoxEditing();
         return true;
      }

      public void BeginTextBoxEditing()
      {
         _textBeforeEditing = GetTextForTextChangeComparison(Configuration);
         EnsureTextboxView();
         PrepareTextForTextBoxEditing();
         IsTextBoxMode = true;
         _textboxView!.Hidden = false;
         OnInvalidateVisual();
      }

      public void EndTextBoxEditing()
      {
         if (!IsTextBoxMode)
         {
            return;
         }

         IsTextBoxMode = false;
         var oldText = Configuration.Text;
         FinalizeTextAfterTextBoxEditing();
         var newText = Configuration.Text;
         HideEditableTextboxView();

         // Only a real change of the edited text is recorded, so opening and leaving the box
         // without typing leaves the history as it was.
         if (_history != null && !string.Equals(_textBeforeEditing, GetTextForTextChangeComparison(Configuration), StringComparison.Ordinal))
         {
            _history.Snapshot(() => Configuration.Text = oldText, () => Configuration.Text = newText);
         }

         OnInvalidateVisual();
      }

      /// <summary>
      /// Puts the stored text into the text box before editing.
      /// </summary>
      protected virtual void PrepareTextForTextBoxEditing()
      {
         Text = Configuration.Text;
      }

      /// <summary>
      /// Writes the edited text back to the configuration.
      /// </summary>
      protected virtual void FinalizeTextAfterTextBoxEditing()
      {
         Configuration.Text = Text ?? string.Empty;
      }

      /// <summary>
      /// The text that tells whether an edit changed anything.
      /// </summary>
      protected virtual string GetTextForTextChangeComparison(IEditableTextBoxConfiguration config)
      {
         return config.Text ?? string.Empty;
      }

      protected void HideEditableTextboxView()
      {
         if (_textboxView != null)
         {
            _textboxView.Hidden = true;
         }
      }

      public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
      {
         if (IsTextBoxMode && _textboxView != null)
         {
            // The native text box shows the text while it is edited, so it is laid over the shape
            // instead of drawing the text twice.
            _textboxView.Layout(Bounds);
            _textboxView.Render(canvas, default, RenderLayerType.Background);
            return;
         }

         base.DrawContent(canvas, paint, isEditing);
      }

      public object GetControl()
      {
         EnsureTextboxView();
         return _textboxView!.GetControl();
      }

      private void EnsureTextboxView()
      {
         if (_textboxView != null)
         {
            return;
         }

         _textboxView = new EditableTextboxView { Hidden = true };
         var textBox = _textboxView.Control;
         textBox.Text = _text;
         textBox.AcceptsReturn = Configuration.WrapText;
         textBox.ExitEditing += () => Dispatcher.UIThread.Post(EndTextBoxEditing);
         textBox.LostFocus += (_, _) => EndTextBoxEditing();
         textBox.KeyDown += (_, args) => TextBoxKeyDown?.Invoke(args);
      }
   }
}
