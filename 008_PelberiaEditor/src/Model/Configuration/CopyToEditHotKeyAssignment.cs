/*
 * Positional record pairing an edit id string with an action key, compared by value.
 */
using Pelberia.Controls.Extensions;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.Model.Configuration;

public record CopyToEditHotKeyAssignment(string EditId, ActionKeys Key);
