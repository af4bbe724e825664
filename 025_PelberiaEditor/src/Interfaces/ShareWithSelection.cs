/*
 * Pairs the users chosen as viewers with the users chosen as editors.
 */
using LanvaLix.Security;

namespace Pelberia.Editor.Interfaces;

public record ShareWithSelection(IEnumerable<UserRef> Viewers, IEnumerable<UserRef> Editors);
