/*
 * Callback type taking one string argument and returning nothing.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces;

public delegate void UpdateDelegate(string mediaContentProvider);
