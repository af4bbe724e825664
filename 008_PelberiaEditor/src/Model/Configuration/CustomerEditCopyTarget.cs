/*
 * Positional record pairing an action key with a customer edit id string.
 */
using Pelberia.Controls.Extensions;

namespace Pelberia.Editor.Model.Configuration;

public record CustomerEditCopyTarget(ActionKeys Key, string CustomerEditId);
