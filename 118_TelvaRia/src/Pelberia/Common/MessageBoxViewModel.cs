/*
 * Lays out up to three buttons from an ordered collection into fixed Yes, No and Cancel slots and
 * turns a press into a nullable-bool modal result. Positions 0, 1 and 2 fill the Yes, No and
 * Cancel slots with their caption, visibility and stored value. Each command override publishes
 * the value stored for its slot, and closing the box publishes null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelberia.Common.Services;

namespace Pelberia.Common;

public class MessageBoxViewModel : ModalViewModelBase<bool?>, IMessageBoxViewModel
{
    #region Fields

    private readonly IReadOnlyCollection<CustomMessageBoxButton> _buttons;

    /// <summary>
    /// These hold the values returned for each slot. They are not tied to the slot names: a Yes
    /// slot may return false if the caller chose so.
    /// </summary>
    private bool? _yesButtonValue;
    private bool? _noButtonValue;
    private bool? _cancelButtonValue;

    #endregion Fields

    #region Constructors

    public MessageBoxViewModel(string header, string text, IReadOnlyCollection<CustomMessageBoxButton> buttons) : base(header)
    {
        _buttons = buttons;

        Text = text;

        PrepareButtons();
    }

    #endregion Constructors

    #region Implemented interface members

    #region IMessageBoxViewModel

    public string Text { get; }

    public string? YesButtonCaption { get; private set; }

    public bool IsYesButtonVisible { get; private set; }

    public string? NoButtonCaption { get; private set; }

    public bool IsNoButtonVisible { get; private set; }

    public string? CancelButtonCaption { get; private set; }
    public bool IsCancelButtonVisible { get; private set; }

    #endregion IMessageBoxViewModel

    #region ModalViewModelBase<bool?>

    protected override Task OnYes()
    {
        SetModalResult(_yesButtonValue);

        return Task.CompletedTask;
    }

    protected override void OnNo()
    {
        SetModalResult(_noButtonValue);
    }

    protected override void OnCancel()
    {
        SetModalResult(_cancelButtonValue);
    }

    /// <summary>
    /// Closing the box without pressing a button yields null regardless of what values the buttons
    /// carry.
    /// </summary>
    protected override void OnClose()
    {
        SetModalResult(null);
    }

    #endregion ModalViewModelBase<bool?>

    #endregion Implemented interface members

    #region Private methods

    /// <summary>
    /// Fills the slots in order and stops at the first missing position, so a hidden slot keeps a
    /// null value and a null caption. For example, two buttons show Yes and No and leave Cancel
    /// hidden. An empty collection hides all three slots.
    /// </summary>
    private void PrepareButtons()
    {
        _yesButtonValue = null;
        _noButtonValue = null;
        _cancelButtonValue = null;

        IsYesButtonVisible = false;
        IsNoButtonVisible = false;
        IsCancelButtonVisible = false;

        if (_buttons.Count < 1)
        {
            return;
        }

        CustomMessageBoxButton yesButton = _buttons.First();

        YesButtonCaption = yesButton.Caption;
        _yesButtonValue = yesButton.Value;

        IsYesButtonVisible = true;

        if (_buttons.Count < 2)
        {
            return;
        }

        CustomMessageBoxButton noButton = _buttons.ElementAt(1);

        NoButtonCaption = noButton.Caption;
        _noButtonValue = noButton.Value;

        IsNoButtonVisible = true;

        if (_buttons.Count < 3)
        {
            return;
        }

        CustomMessageBoxButton cancelButton = _buttons.ElementAt(2);

        CancelButtonCaption = cancelButton.Caption;
        _cancelButtonValue = cancelButton.Value;

        IsCancelButtonVisible = true;
    }

    #endregion Private methods
}
