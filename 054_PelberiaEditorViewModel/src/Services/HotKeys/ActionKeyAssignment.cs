/*
 * Immutable records pairing an edit id with an action key, one also marking automatic assignment.
 */
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.ViewModel.Services.HotKeys;

public record EditHotKeyAssignment(string EditId, ActionKeys ActionKey);

public record ActionKeysAssignment(string CustomerEditId, ActionKeys Key, bool IsAutomatic);
