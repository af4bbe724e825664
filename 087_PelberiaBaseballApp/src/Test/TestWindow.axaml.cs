/*
 * Builds a test window whose buttons each raise an exception through a different path: a click
 * handler, a dispatcher post, a dispatcher async invoke, a background task, a property read off
 * the UI thread, a reactive command and a render pass. The constructor loads the markup first,
 * because the buttons are added to the panel it finds by name. Closing the window exits the whole
 * application.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Diagnostics;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using Pelberia.Controls;
using Pelberia.Baseball.Core.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;

namespace Pelberia.Baseball.App.Test
{
    public sealed partial class TestWindow : Window
    {
        internal global::Avalonia.Controls.StackPanel unhExcPanel;

        /// <summary>
        /// Finds the panel by name after loading the markup. With no name scope the field stays
        /// null, and the button setup would then fail when it adds buttons.
        /// </summary>
        private void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
            var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
            unhExcPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("unhExcPanel");
        }

        public TestWindow()
        {
            InitializeComponent();

            App.AttachDevTools(this);

            DataContext = new TestWindowViewModel
            {
                my = this
            };

            Closed += TestWindow_Closed;

            InitSimulateUnhandledExceptions();
        }

        private void InitSimulateUnhandledExceptions()
        {
            // Each button runs its action inside its click handler, so a throw escapes from the UI
            // event itself.
            void Add(string name, Action click)
            {
                var btn = new Button {Content = name};
                btn.Click += (s, e) => { click?.Invoke(); };
                unhExcPanel.Children.Add(btn);
            }

            Add("Unhandled Exception in Click", () => { throw new Exception("Test: Unhandled Exeption in Click"); });
            // Post queues the throw, so it fires later from the dispatcher loop rather than inside
            // the click.
            Add("Unhandled Exception in Dispatcher.Post", () =>
                Dispatcher.UIThread.Post(() => throw new Exception("Test: Unhandled Exeption in Dispatcher.Post")));
            Add("Unhandled Exception in Dispatcher.InvokeAsync", () => Dispatcher.UIThread.InvokeAsync(() =>
                throw new Exception("Test: Unhandled Exeption in Dispatcher.InvokeAsync")));
            // The returned task is discarded, so its exception is held only by the task and never
            // awaited.
            Add("Unhandled Exception in Task", () =>
                Task.Factory.StartNew(() => throw new Exception("Test: Unhandled Exeption in Task")));

            // Avalonia Properties
            Add("Unhandled Exception in Avalonia Property from non ui thread", () => Task.Factory.StartNew(() =>
            {
                _ = IsEnabled;
            }));

            var cmd = ReactiveUI.ReactiveCommand.Create(() =>
            {
                throw new Exception("Test: Unhandled Exception in Command");
            });

            var btnc = new Button {Content = "Unhandled Exception in Command", Command = cmd};
            unhExcPanel.Children.Add(btnc);

            var rbtn = new ExcButton {Content = "Unhandled Exception in Render"};
            rbtn.Click += (ss, ee) => { rbtn.ThrowOnNextRender(new Exception("Test: Unhandled Exception in Render")); };

            unhExcPanel.Children.Add(rbtn);
        }

        public class ExcButton : Button, IStyleable
        {
            private Exception _toThrow;
            public void ThrowOnNextRender(Exception ex)
            {
                _toThrow = ex;
                InvalidateVisual();
            }

            /// <summary>
            /// Reports Button as the style key so this subclass picks up Button's styles.
            /// </summary>
            Type IStyleable.StyleKey => typeof(Button);

            public override void Render(DrawingContext context)
            {
                base.Render(context);

                // The stored exception is never cleared, so every render after the first request
                // draws the message and throws again.
                if (_toThrow != null)
                {
                    context.DrawText(new FormattedText(_toThrow.Message, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, Typeface.Default, 12, Brushes.Red), new Point());
                    throw _toThrow;
                }
            }
        }


        private void TestWindow_Closed(object sender, EventArgs e)
        {
            // Posting lets the Closed handler return before the application shuts down.
            Dispatcher.UIThread.Post(() => { Application.Current.Exit(); });
        }
    }
}
