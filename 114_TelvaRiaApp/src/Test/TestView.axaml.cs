/*
 * Builds a manual test screen that throws exceptions through several different paths and previews
 * court backgrounds. The constructor must load the XAML first, because both init methods look up
 * named controls with Get. One panel gets a set of buttons, and each button raises an exception on
 * a different route: a click handler, a dispatcher post, a dispatcher task, a thread-pool task, a
 * cross-thread property read, a ReactiveUI command or a render pass. A combo box swaps the court
 * background shown in a host border, and a save button renders the whole view to a PNG.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering;
using Avalonia.Styling;
using Avalonia.Threading;
using ReactiveUI;
using TelvaRia.Controls.HeatMap.Courts;
using Pelberia.Common;
using Pelberia.HeatMap.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelvaRia.App.Test
{
    public class TestView : Pelberia.Views.NavigationViewBase<TestViewModel>
    {
        public TestView()
        {
            InitializeComponent();

            InitCourts();

            InitSimulateUnhandledExceptions();
        }

        void InitSimulateUnhandledExceptions()
        {
            var panel = this.Get<Panel>("unhExcPanel");

            // Wraps the action in a Click handler so that each test button only needs a label and
            // the code it runs.
            void AddUnhandledButton(string name, System.Action click)
            {
                var btn = new Button { Content = name };
                btn.Click += (s, e) => click?.Invoke();
                panel.Children.Add(btn);
            }

            AddUnhandledButton("Unhandled Exeption in Click", () => throw new Exception("Test: Unhandled Exeption in Click"));
            // The lambda runs later on the UI thread queue, so the exception is raised from the
            // dispatcher loop and not from the click handler.
            AddUnhandledButton("Unhandled Exeption in Dispatcher.Post", () => Dispatcher.UIThread.Post(() => { throw new Exception("Test: Unhandled Exeption in Dispatcher.Post"); }, DispatcherPriority.Normal));
            // The throwing delegate returns a Task, so the exception ends up in the task that
            // InvokeAsync returns, and that task is discarded here.
            AddUnhandledButton("Unhandled Exeption in Dispatcher.InvokeAsync", () => Dispatcher.UIThread.InvokeAsync(new Func<Task>(() => throw new Exception("Test: Unhandled Exeption in Dispatcher.InvokeAsync")), DispatcherPriority.Normal));
            // The exception is stored in the thread-pool task that StartNew returns; nothing
            // awaits it.
            AddUnhandledButton("Unhandled Exeption in Task", () => Task.Factory.StartNew(() => { throw new Exception("Test: Unhandled Exeption in Task"); }));
            // Avalonia checks thread access when a property is read, so reading IsEnabled from a
            // thread-pool thread throws inside that task.
            AddUnhandledButton("Unhandled Exeption in Avalonia Property from non ui thread", () => Task.Factory.StartNew(() => { var _ = IsEnabled; }));

            // ReactiveUI sends exceptions from command execution to the command's ThrownExceptions
            // stream, or to its default handler when nothing subscribes to that stream.
            var c = ReactiveCommand.Create(() => { throw new Exception("Test: Unhandled Exception in Command"); });
            var cbtn = new Button { Content = "Unhandled Exception in Command", Command = c };
            panel.Children.Add(cbtn);

            var rbtn = new ExcButton { Content = "Unhandled Exception in Render" };
            // The click only arms the exception; it is thrown during the next render pass of this
            // button.
            rbtn.Click += (ss, ee) => rbtn.ThrowOnNextRender(new Exception("Test: Unhandled Exception in Render"));
            panel.Children.Add(rbtn);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        void InitCourts()
        {
            var court = this.Get<ComboBox>("courtType");
            court.ItemsSource = EnumHelper.GetValues<CourtBackgroundLayerType>().ToArray();

            var courtHost = this.Get<Border>("courtHost");
            // The handler must be attached before SelectedIndex is set below, so that the first
            // selection already fills the host.
            court.SelectionChanged += (s, e) =>
            {
                // SelectedItem can be null when the selection is cleared, and the cast below would
                // fail on null.
                if (court.SelectedItem is not null)
                {
                    courtHost.Child = CourtBackgroundLayer.CreateBackgroundForType((CourtBackgroundLayerType)court.SelectedItem);
                }
            };
            // Selecting index 0 fires SelectionChanged, so the first background type is shown on
            // load.
            court.SelectedIndex = 0;

            var saveBtn = this.Get<Button>("saveTobmp");
            saveBtn.Click += (s, e) =>
            {
                var control = this as Control;
                // The bitmap size comes from the current Bounds, truncated to whole pixels; at 96
                // DPI one layout unit equals one pixel, so a 400.7×300.2 view gives a 400×300
                // image.
                var bitmap = new Avalonia.Media.Imaging.RenderTargetBitmap(new PixelSize((int)control.Bounds.Width, (int)control.Bounds.Height), new Vector(96, 96));
                bitmap.Render(control);

                // The path is relative, so the file lands in the process's current working
                // directory.
                bitmap.Save("test.png");
            };
        }

        /// <summary>
        /// A Button whose next render can be made to throw a given exception.
        /// </summary>
        public class ExcButton : Button
        {
            Exception _toThrow;

            public void ThrowOnNextRender(Exception ex)
            {
                // The exception is kept in a field and never cleared, so every render after this
                // call throws again.
                _toThrow = ex;
                InvalidateVisual();
            }

            /// <summary>
            /// Without this override, Avalonia would look for a theme keyed on ExcButton, and the
            /// button would appear unstyled.
            /// </summary>
            protected override Type StyleKeyOverride => typeof(Button);

            public override void Render(DrawingContext context)
            {
                base.Render(context);

                if (_toThrow != null)
                {
                    // The message is drawn in red before the throw, so any part of the frame that
                    // still reaches the screen shows which test fired.
                    context.DrawText(new FormattedText(_toThrow.Message, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, 12, Brushes.Red), new Point());
                    throw _toThrow;
                }
            }
        }
    }
}
