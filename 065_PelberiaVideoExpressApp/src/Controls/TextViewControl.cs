/*
 * Renders a small markup language as rows of text and rebuilds all children whenever Text changes.
 * Each line becomes an auto-height row holding a horizontal StackPanel, and a leading '^' centers
 * that line. Text between '$' markers is bold, and text between '|' markers is transparent. A
 * section written '#label;url#' becomes a link button that opens the url. One left-to-right pass
 * per line tracks an open/closed flag for each marker and a start index, and it emits each
 * finished section as its own TextBlock or Button.
 */
namespace Pelberia.VideoExpress.App.Controls
{
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Primitives;
    using Avalonia.Input;
    using Avalonia.Interactivity;
    using Avalonia.Layout;
    using Avalonia.Media;
    using System;
    using System.Diagnostics;

    public class TextViewControl : Grid
    {
        public static readonly StyledProperty<string> TextProperty =
            AvaloniaProperty.Register<TextViewControl, string>(nameof(Text));

        public string Text
        {
            get { return this.GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        static TextViewControl()
        {
            // This subscribes to the static property's change stream once for the type, so every
            // text change rebuilds only the control that raised it.
            TextProperty.Changed.Subscribe(TextChanged);
        }

        public TextViewControl()
        {
        }

        private static void TextChanged(AvaloniaPropertyChangedEventArgs e)
        {
            TextViewControl elem = e.Sender as TextViewControl;
            // A null value is treated as empty text.
            string newText = e.NewValue as string ?? string.Empty;

            if (elem == null)
                return;

            // Every change throws away the previous rendering and builds a new inner grid with a
            // 10-pixel margin.
            elem.Children.Clear();

            Grid contentGrid = new Grid() { Margin = new Thickness(10) };

            elem.Children.Add(contentGrid);

            // Both two-character line endings become '\n'. The split below breaks on each
            // character of the platform newline, so on Windows a lone '\r' also ends a line.
            newText = newText.Replace("\r\n", "\n");
            newText = newText.Replace("\n\r", "\n");

            string[] newlineParts = newText.Split(Environment.NewLine.ToCharArray());

            for (int i = 0; i < newlineParts.Length; i++)
            {
                string part = newlineParts[i];

                contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                var stack = new StackPanel { Orientation = Avalonia.Layout.Orientation.Horizontal };
                Grid.SetRow(stack, i);
                contentGrid.Children.Add(stack);

                // An empty line becomes one space, so part[0] below is safe and the row still gets
                // a blank TextBlock that gives it height.
                if (part.Length == 0)
                    part = " ";
                
                // Only the first character is checked for '^', and it is removed; a line holding
                // just '^' leaves an empty row panel.
                if (part[0] == '^')
                {
                    stack.HorizontalAlignment = HorizontalAlignment.Center;
                    part = part.Substring(1, part.Length - 1);
                }

                bool startedBoldText = false;
                bool startedHiddenText = false;
                bool startedLink = false;
                // Marks where the pending section begins; after each flush it becomes
                // letterPointer + 1.
                int startPointer = 0;
                string section = String.Empty;

                // Every '$', '|' and '#' acts as a marker, so these characters cannot be shown as
                // literal text.
                for (int letterPointer = 0; letterPointer < part.Length; letterPointer++)
                {
                    char c = part[letterPointer];
                    bool createText = false;
                    bool isBoldText = false;
                    bool isHiddenText = false;
                    bool isLink = false;

                    // A '$' first flushes the text before it, then flips bold mode, and the
                    // flushed text is bold only when this '$' closes a run. Tracing "a$b$c": the
                    // '$' at 1 flushes "a" as normal text, the '$' at 3 flushes "b" in bold, and
                    // the last character flushes "c" as normal text.
                    if (c == '$')
                    {
                        if (letterPointer > 0)
                        {
                            section = part.Substring(startPointer, letterPointer - startPointer);
                            createText = true;
                        }

                        if (startedBoldText)
                        {
                            isBoldText = true;
                            startedBoldText = false;
                        }
                        else
                        {
                            // This increment matters only for a marker at index 0, where nothing
                            // is flushed; after any flush, startPointer is reset anyway.
                            startPointer++;
                            startedBoldText = true;
                            isBoldText = false;
                        }

                    }
                    else if (c == '|')
                    {
                        if (letterPointer > 0)
                        {
                            section = part.Substring(startPointer, letterPointer - startPointer);
                            createText = true;
                        }

                        if (startedHiddenText)
                        {
                            isHiddenText = true;
                            startedHiddenText = false;
                        }
                        else
                        {
                            startPointer++;
                            startedHiddenText = true;
                            isHiddenText = false;
                        }
                    }
                    else if (c == '#')
                    {
                        if (letterPointer > 0)
                        {
                            section = part.Substring(startPointer, letterPointer - startPointer);
                            createText = true;
                        }

                        if (startedLink)
                        {
                            isLink = true;
                            startedLink = false;
                        }
                        else
                        {
                            startPointer++;
                            startedLink = true;
                            isLink = false;
                        }
                    }
                    else if (letterPointer == part.Length - 1)
                    {
                        section = part.Substring(startPointer, letterPointer + 1 - startPointer);
                        createText = true;
                    }

                    if (createText)
                    {
                        if (isLink)
                        {
                            // The section must split on ';' into exactly a label and a url, so a
                            // url containing ';' is rejected. The url must also start with "http";
                            // either failure throws and stops the whole rebuild.
                            string[] parts = section.Split(';');

                            if (parts.Length != 2)
                                throw new Exception("Link needs 2 parts.");

                            if (!parts[1].StartsWith("http"))
                                throw new Exception("Link must be a http/https link.");

                            var hyperLink = new Button
                            {
                                Content = parts[0],
                                Classes = { "linkButton" },
                                Margin = new Thickness(0),
                                Padding = new Thickness(0)
                            };

                            hyperLink.Click += (s, args) =>
                            {
                                // Process.Start is called with the URL through the shell so that
                                // it opens in the default browser.
                                Process.Start(new ProcessStartInfo(parts[1]) { UseShellExecute = true });
                            };

                            // On macOS, links and text blocks use the Lucida Grande font; on other
                            // platforms the default font applies.
                            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
                            {
                                hyperLink.FontFamily = FontFamily.Parse("Lucida Grande");
                            }

                            stack.Children.Add(hyperLink);

                            startPointer = (letterPointer + 1);
                        }
                        else
                        {
                            var txt = new TextBlock()
                            {
                                Text = section,
                                FontWeight = isBoldText ? FontWeight.Bold : FontWeight.Normal
                            };

                            // Hidden text is still laid out, so it keeps its width in the row
                            // while drawing nothing visible.
                            if (isHiddenText)
                                txt.Foreground = Brushes.Transparent;

                            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
                            {
                                txt.FontFamily = FontFamily.Parse("Lucida Grande");
                            }

                            stack.Children.Add(txt);

                            startPointer = (letterPointer + 1);
                        }
                    }
                }
            }
        }

    }
}
