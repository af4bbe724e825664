/*
 * Text overlay whose stored text may begin with a header prefix that the user does not edit.
 * Before text-box editing the prefix is stripped from Configuration.Text, and after editing the
 * trimmed result gets the prefix back. Change comparison also uses the stripped form, so it looks
 * only at the user-editable part. The shape cannot be deleted or copied, always draws a stroke,
 * and outside text-box mode it hides the editor and draws nothing when the text is empty.
 */
using Pelberia.Client.History;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using System;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
   public class BulkTextOverlayShape : TextBoxEditableShape
   {
      public const ushort DefaultTextSize = 20;

      protected override bool CanDrawStroke => true;
      public override bool IsDeleteEnabled => false;
      public override bool IsCopyEnabled => false;

      public BulkTextOverlayShape(IBulkTextOverlayConfiguration config,
         Guid shapeId,
         SKRect? bounds = null,
         IMultiLevelHistory? history = null)
         : base(config, shapeId, bounds, history)
      {

      }

      public IBulkTextOverlayConfiguration Configuration => (IBulkTextOverlayConfiguration)base.Configuration;

      /// <summary>
      /// Empty override; base.Created is not called for this shape.
      /// </summary>
      public override void Created()
      {
      }

      protected override void PrepareTextForTextBoxEditing()
      {
         Text = StripDisplayPrefix(Configuration);
      }

      protected override void FinalizeTextAfterTextBoxEditing()
      {
         // Null text becomes empty, and trailing whitespace and newlines are dropped, so with
         // prefix "H: " the edit "abc \n" is stored as "H: abc".
         var inner = Text?.TrimEnd() ?? string.Empty;
         Configuration.Text = ToDisplayText(Configuration, inner);
      }

      protected override string GetTextForTextChangeComparison(IEditableTextBoxConfiguration config)
      {
         if (config is IBulkTextOverlayConfiguration bulk)
         {
            return StripDisplayPrefix(bulk);
         }

         return base.GetTextForTextChangeComparison(config);
      }

      private static string StripDisplayPrefix(IBulkTextOverlayConfiguration config)
      {
         var full = config.Text ?? string.Empty;
         var prefix = config.DisplayTextHeaderPrefix;
         // The match is ordinal; with no prefix, or text that does not start with it, the full
         // text comes back unchanged.
         if (string.IsNullOrEmpty(prefix) || !full.StartsWith(prefix, StringComparison.Ordinal))
         {
            return full;
         }

         return full.Substring(prefix.Length);
      }

      private static string ToDisplayText(IBulkTextOverlayConfiguration config, string plainText)
      {
         if (plainText == null)
         {
            plainText = string.Empty;
         }

         // An empty or null prefix leaves the plain text as is.
         if (!string.IsNullOrEmpty(config.DisplayTextHeaderPrefix))
         {
            return config.DisplayTextHeaderPrefix + plainText;
         }

         return plainText;
      }

      public void ResetToDefaultSizeAndPosition()
      {
         IsMovedByUser = false;
         IsResizedByUser = false;
         // Clearing both user flags before recomputing marks the new bounds as the default rather
         // than as a user placement; the width comes from LogicalWidth.
         Bounds = BulkTextOverlayLayout.InitialBoundsFor(Configuration.LogicalWidth);
      }

      public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
      {
         if (IsTextBoxMode)
         {
            base.DrawContent(canvas, paint, isEditing);
            return;
         }

         // Outside text-box mode, empty text hides the editable view and skips all drawing.
         if (string.IsNullOrEmpty(Configuration.Text))
         {
            HideEditableTextboxView();
            return;
         }

         base.DrawContent(canvas, paint, isEditing);
      }
   }
}
