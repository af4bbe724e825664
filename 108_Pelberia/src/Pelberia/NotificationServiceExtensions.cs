/*
 * Forwards the older ShowCustomMessage calls to INotificationService.ShowMessage, passing every
 * argument through unchanged and in the same order. One overload returns a nullable bool for a
 * standard button set, the other a nullable int for caller-supplied button captions.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Services;

namespace Pelberia;

/// <summary>
/// Provides extension methods for the <see cref="INotificationService" /> interface.
/// </summary>
[Obsolete("Use the INotificationService.ShowMessage methods instead.")]
public static class NotificationServiceExtensions
{
	/// <summary>
	/// Defaults give an OK button, no icon and an empty caption.
	/// </summary>
	[Obsolete("Use ShowMessage instead.")]
	public static Task<bool?> ShowCustomMessage(this INotificationService @this,
		string text, string caption = "",
		MessageButtons buttons = MessageButtons.OK, MessageIcon icon = MessageIcon.None,
		IReadOnlyList<string>? buttonCaptions = null, IReadOnlyList<string>? buttonToolTips = null,
		CancellationToken cancellation = default)
		=> @this.ShowMessage(text, caption, buttons, icon,
			buttonCaptions, buttonToolTips, cancellation);

	/// <summary>
	/// Caption, icon and button captions have no defaults in this overload.
	/// </summary>
	[Obsolete("Use ShowMessage instead.")]
	public static Task<int?> ShowCustomMessage(this INotificationService @this,
		string text, string caption, MessageIcon icon,
		IReadOnlyList<string> buttonCaptions,
		IReadOnlyList<string>? buttonToolTips = null,
		CancellationToken cancellation = default)
		=> @this.ShowMessage(text, caption, icon,
			buttonCaptions, buttonToolTips, cancellation);
}
