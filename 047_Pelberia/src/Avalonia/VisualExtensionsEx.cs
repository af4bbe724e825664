using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Reactive;
using Avalonia.Rendering;
using Avalonia.VisualTree;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Avalonia
{
    /// <summary>
    /// Extension for Control, Visual etc.
    /// </summary>
    public static class VisualExtensionsEx
    {
        /// <summary>Transforms a point from a visual's coordinate space.</summary>
        /// <param name="visual">The visual from which to transfrom.</param>
        /// <param name="point">The point to transform.</param>
        /// <param name="relativeTo">The visual to transform to.</param>
        /// <returns>The transformed point.</returns>
        public static Point TransformPoint(this Visual visual, Point point, Visual relativeTo) => visual.TranslatePoint(point, relativeTo) ?? default(Point);

        /// <summary>Returns the root and position of a visual.</summary>
        /// <param name="v">The visual.</param>
        /// <remarks>
        /// In the returned tuple, <c>Item1</c> is the root <see cref="T:Avalonia.Rendering.IRenderRoot" /> and
        /// <c>Item2</c> is the global position of the visual. This method can be used to transform visual
        /// coordinates into the coordinates of a window.
        /// </remarks>
        /// <seealso cref="M:Avalonia.VisualExtensions.TranslatePoint(Avalonia.Visual,Avalonia.Point,Avalonia.Visual)" />
        private static Tuple<IRenderRoot, Vector> GetRootAndPosition(Visual v)
        {
            // Adds up each Bounds offset relative to its parent on the way to the root. A visual
            // at (10,5) inside a panel at (100,20) on the window gives (110,25).
            Vector vector = new Vector();
            // Stops at the first IRenderRoot, whose own Bounds are not added.
            while (!(v is IRenderRoot))
            {
                vector = new Vector(vector.X + v.Bounds.X, vector.Y + v.Bounds.Y);
                v = v.GetVisualParent();
                // A null parent before reaching a root means the visual is not in a rendered tree.
                if (v == null)
                    throw new InvalidOperationException("Control is not attached to visual tree.");
            }
            return Tuple.Create((IRenderRoot)v, vector);
        }

        /// <summary>
        /// Declaration of delayed action until layout is updated eg. layout has valid bounds.
        /// </summary>
        /// <param name="control">Control that is used to declare action</param>
        /// <param name="action">Action that will be called when layout is ready with valid bounds</param>
        public static void InvokeAfterLayoutUpdated(this Layoutable control, Action action)
        {
            // Waits for the next LayoutUpdated only. If layout never updates, the action never
            // runs and the handler stays attached.
            control.LayoutUpdated += OnLayoutUpdated;

            void OnLayoutUpdated([AllowNull] object sender, EventArgs e)
            {
                // Unsubscribes before invoking, so the action runs once even if it triggers
                // another layout pass.
                control.LayoutUpdated -= OnLayoutUpdated;
                action();
            }
        }

        /// <summary>
        /// Declaration of delayed action until layout is updated if condition is satisfied eg. layout has valid bounds.
        /// </summary>
        /// <param name="control">Control that is used to declare action</param>
        /// <param name="conditionToCallAfterLayoutUpdated">Is condition to apply waiting for layout to be updated</param>
        /// <param name="action">Action that will be called when layout is ready with valid bounds</param>
        public static void InvokeAfterLayoutUpdatedIf(this Layoutable control, bool conditionToCallAfterLayoutUpdated, Action action)
        {
            if (conditionToCallAfterLayoutUpdated)
            {
                InvokeAfterLayoutUpdated(control, action);
            }
            else
            {
                // Without the condition, the action runs at once on the caller's thread.
                action();
            }
        }

        /// <summary>
        /// Declaration of delayed action until layout is updated in case that control isn't arrenged eg. layout has valid bounds.
        /// <see cref="Layoutable.InvalidateArrange()"/>
        /// </summary>
        /// <param name="control">Control that is used to declare action</param>
        /// <param name="action">Action that will be called when layout is ready with valid bounds</param>
        public static void InvokeAfterLayoutUpdatedIfNeeded(this Layoutable control, Action action) => InvokeAfterLayoutUpdatedIf(control, !control.IsArrangeValid, action);

        /// <summary>Searches for a <see cref="Control"/> by name in the visual's descendant.</summary>
        /// <typeparam name="T">Type of the descendant.</typeparam>
        /// <param name="control">
        /// The control to check for visual descendants.
        /// </param>
        /// <param name="name">The control name.</param>
        /// <returns>The control, or null if not found.</returns>
        /// <remarks>
        /// This method searches the descendants of the control for the control type and with specific name, returning
        /// the first match.
        /// </remarks>
        public static T FindVisualDescendant<T>(this Control control, string? name) where T : Control
        {
            // The control itself is checked too. A null name matches the first T without a Name.
            // Returns null when nothing matches.
            return control.GetSelfAndVisualDescendants()
                       .OfType<T>()?
                       .FirstOrDefault(v => v.Name == name);
        }

        public static string? GetBindingPath(this Avalonia.Data.IBinding binding)
        {
            // Only Binding and CompiledBindingExtension are handled; any other IBinding throws
            // NotSupportedException.
            if (binding is Avalonia.Data.Binding binding1)
                return binding1.Path;
            else if (binding is Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension binding2)
                return binding2.Path.ToString();

            throw new NotSupportedException("This type of binding is not supported Path to be extracted!");
        }
    }
}
