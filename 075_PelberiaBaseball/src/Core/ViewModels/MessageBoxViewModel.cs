/*
 * Supplies the localized text for message boxes by overriding the two Localize hooks of
 * MessageBoxViewModelBase. One maps an icon to its caption and the other maps a button set to its
 * labels, both taken from the Core master resources.
 */
using System;
using Avalonia;
using Avalonia.Media.Imaging;
using ReactiveUI;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.Model;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels;

public sealed class MessageBoxViewModel : MessageBoxViewModelBase
{
    /// <summary>
    /// Only Error, Warning and Information get a caption; None, Question and any other value give
    /// an empty string.
    /// </summary>
    protected override string Localize(MessageIcon icon) => icon switch
    {
        MessageIcon.Error => Resources.Core.Master.Error,
        MessageIcon.Warning => Resources.Core.Master.Warning,
        MessageIcon.Information => Resources.Core.Master.Information,
        MessageIcon.None or MessageIcon.Question or _ => string.Empty
    };

    /// <summary>
    /// Labels come in a fixed order, e.g. YesNoCancel gives Yes, No, Cancel; any unlisted value
    /// throws.
    /// </summary>
    protected override string[] Localize(MessageButtons buttons) => buttons switch
    {
        MessageButtons.OK => [Resources.Core.Master.MessageBoxOk],
        MessageButtons.OKCancel => [Resources.Core.Master.MessageBoxOk, Resources.Core.Master.MessageBoxCancel],
        MessageButtons.YesNo => [Resources.Core.Master.MessageBoxYes, Resources.Core.Master.MessageBoxNo],
        MessageButtons.YesNoCancel => [Resources.Core.Master.MessageBoxYes, Resources.Core.Master.MessageBoxNo, Resources.Core.Master.MessageBoxCancel],
        _ => throw new NotSupportedException<MessageButtons>(buttons)
    };
}
