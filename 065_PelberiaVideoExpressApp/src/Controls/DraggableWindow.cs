/*
 * Base window that can be dragged by its top strip and that builds buttons which run a callback
 * and can close the window with the callback's result.
 */
namespace Pelberia.VideoExpress.App.Controls
{
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Input;
    using Avalonia.Interactivity;
    using System;

    public class DraggableWindow : Window
    {
        private static int DraggableHeight = 20;

        public DraggableWindow()
        {
            this.PointerPressed += DraggableWindow_PointerPressed;
        }

        private void DraggableWindow_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                var position = e.GetPosition(this);

                // Only a left press inside the top 20 pixels starts a move; a point equal to
                // default, (0, 0), is ignored.
                if (position != default && position.Y < DraggableWindow.DraggableHeight)
                    this.BeginMoveDrag(e);
            }
        }

        protected void CreateButton(string panel, string caption, Func<object> f, bool closeDialog = true)
        {
            var button = new Button
            {
                Content = caption,
                Classes = { "textButton", "hoverHighlightButton" }
            };
            button.Click += (_, __) =>
            {
                var result = f();

                // Close(result) hands f's return value to whoever opened the window as a dialog.
                if (closeDialog)
                    this.Close(result);
            };

            // The panel is looked up by name, so panel must name a Panel in this window.
            this.FindControl<Panel>(panel).Children.Add(button);
        }
    }
}
