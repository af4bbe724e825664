/*
 * Swaps Content between two supplied controls according to a boolean Condition. The constructor
 * watches Condition through ReactiveUI's WhenAnyValue, which also fires once with the current
 * value. Attaching to the visual tree runs the same choice again. Setting only one of the two
 * content properties does not refresh Content until one of those happens. The type is marked
 * obsolete with error set, so any code that references it fails to compile.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using ReactiveUI;

namespace Pelberia.Controls
{
    [Obsolete("don't use it, use 2 panels with IsVisible binding instead!", error: true)]
    public sealed class ConditionContentControl : ContentControl
    {
        /// <summary>
        /// These are the backing fields for the three direct properties. Each setter goes through
        /// SetAndRaise, so change notifications reach both Avalonia bindings and the WhenAnyValue
        /// subscription.
        /// </summary>
        private bool _condition;
        private Control _conditionFalseContent;
        private Control _conditionTrueContent;

        public static readonly DirectProperty<ConditionContentControl, bool> ConditionProperty =
            AvaloniaProperty.RegisterDirect<ConditionContentControl, bool>(nameof(Condition), c => c.Condition,
                (c, v) => c.Condition = v);

        public static readonly DirectProperty<ConditionContentControl, Control> ConditionTrueContentProperty =
            AvaloniaProperty.RegisterDirect<ConditionContentControl, Control>(nameof(ConditionTrueContent),
                c => c.ConditionTrueContent, (c, v) => c.ConditionTrueContent = v);

        public static readonly DirectProperty<ConditionContentControl, Control> ConditionFalseContentProperty =
            AvaloniaProperty.RegisterDirect<ConditionContentControl, Control>(nameof(ConditionFalseContent),
                c => c.ConditionFalseContent, (c, v) => c.ConditionFalseContent = v);

        public ConditionContentControl()
        {
            this.WhenAnyValue(c => c.Condition).Subscribe(_ => OnConditionValueChanged());
        }

        public bool Condition
        {
            get { return _condition; }
            set { SetAndRaise(ConditionProperty, ref _condition, value); }
        }

        public Control ConditionTrueContent
        {
            get { return _conditionTrueContent; }
            set { SetAndRaise(ConditionTrueContentProperty, ref _conditionTrueContent, value); }
        }

        public Control ConditionFalseContent
        {
            get { return _conditionFalseContent; }
            set { SetAndRaise(ConditionFalseContentProperty, ref _conditionFalseContent, value); }
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);

            // At construction both content properties are still null, so the first choice set
            // Content to null. Running the choice again here picks up any contents assigned since
            // then.
            OnConditionValueChanged();
        }

        private void OnConditionValueChanged()
        {
            if (Condition)
            {
                Content = ConditionTrueContent;
            }
            else
            {
                Content = ConditionFalseContent;
            }
        }
    }
}
