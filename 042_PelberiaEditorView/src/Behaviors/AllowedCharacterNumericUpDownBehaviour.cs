using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Client.Controls.Avalonia.Controls;

/// <summary>
/// The numeric up-down's form of <see cref="AllowedCharactersTextBoxBehavior"/>: its text box takes
/// only input that keeps the text matching RegularExpression within MaxLength. With Reset, a box
/// left empty gets its Minimum back when it loses focus.
/// </summary>
public class AllowedCharacterNumericUpDownBehaviour : Behavior<NumericUpDown>
{
    private readonly AllowedCharactersTextBoxBehavior _textBehavior = new();
    private TextBox? _textBox;

    public string? RegularExpression
    {
        get => _textBehavior.RegularExpression;
        set => _textBehavior.RegularExpression = value;
    }

    public int MaxLength
    {
        get => _textBehavior.MaxLength;
        set => _textBehavior.MaxLength = value;
    }

    public bool Reset { get; set; }

    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject == null)
        {
            return;
        }

        AssociatedObject.TemplateApplied += OnTemplateApplied;
        AssociatedObject.LostFocus += OnLostFocus;
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.TemplateApplied -= OnTemplateApplied;
            AssociatedObject.LostFocus -= OnLostFocus;
        }

        _textBehavior.Detach();
        base.OnDetaching();
    }

    private void OnTemplateApplied(object? sender, TemplateAppliedEventArgs e)
    {
        _textBehavior.Detach();
        _textBox = e.NameScope.Find<TextBox>("PART_TextBox");
        if (_textBox != null)
        {
            _textBehavior.Attach(_textBox);
        }
    }

    private void OnLostFocus(object? sender, RoutedEventArgs e)
    {
        if (Reset && AssociatedObject != null && string.IsNullOrEmpty(AssociatedObject.Text))
        {
            AssociatedObject.Value = AssociatedObject.Minimum;
        }
    }
}
