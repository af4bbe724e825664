/*
 * Builds a fixed vertical block of support contact lines, used as the login window's footer.
 * UpdateContent clears the children before adding them, so a repeated call does not produce
 * duplicate lines.
 */
using System.Reactive;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using ReactiveUI;

namespace Pelberia.Security.IdentityServer.Mac.Simple;

public class SupportInfoControl : StackPanel
{
    public SupportInfoControl()
    {
        Orientation = Orientation.Vertical;
        Margin = new Avalonia.Thickness(35,10,35,10);
        UpdateContent();
        
    }

    private void UpdateContent()
    {
        
        Children.Clear();
        Children.Add(new TextBlock()
            {Text = "Support:", FontWeight = FontWeight.Bold});
        
        Children.Add(new TextBlock()
            { Text = "1-800-555-0100"});
        Children.Add(new TextBlock()
            { Text = "support@helpdesk.example"});
        
        
    }
}
