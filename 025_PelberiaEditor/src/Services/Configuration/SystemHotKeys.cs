/*
 * Defines the editor's shared keyboard shortcuts as static HotKey fields: arrow keys for movement,
 * modifier chords for clipboard, undo, redo, select-all and duplicate, and single-key bindings for
 * the function and number keys. Each field is built once by its initializer when the class is
 * first used. The fields are public and not readonly, so any code can reassign one, and later
 * readers see the new binding.
 */
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Services.Configuration;

public static class SystemHotKeys
{
  #region Movement

  /// <summary>
  /// Movement keys use the single-key constructor, so each binding has no modifier.
  /// </summary>
  public static HotKey MoveUp = new HotKey(Key.UpArrow);

  public static HotKey MoveDown = new HotKey(Key.DownArrow);

  public static HotKey MoveLeft = new HotKey(Key.LeftArrow);

  public static HotKey MoveRight = new HotKey(Key.RightArrow);

  #endregion

  #region IO

  /// <summary>
  /// Every IO chord reads its modifier from HotKey.Configuration.CtrlOrCmdPlatformModifier, which
  /// is evaluated once during static initialization.
  /// </summary>
  public static HotKey Cut = new HotKey(HotKey.Configuration.CtrlOrCmdPlatformModifier, Key.X);
  public static HotKey Copy = new HotKey(HotKey.Configuration.CtrlOrCmdPlatformModifier, Key.C);
  public static HotKey Paste = new HotKey(HotKey.Configuration.CtrlOrCmdPlatformModifier, Key.V);

  public static HotKey Undo = new HotKey(HotKey.Configuration.CtrlOrCmdPlatformModifier, Key.Z);
  /// <summary>
  /// Redo pairs that same modifier with Y; no Shift-based variant is defined here.
  /// </summary>
  public static HotKey Redo = new HotKey(HotKey.Configuration.CtrlOrCmdPlatformModifier, Key.Y);

  public static HotKey SelectAll = new HotKey(HotKey.Configuration.CtrlOrCmdPlatformModifier, Key.A);
  public static HotKey Duplicate = new HotKey(HotKey.Configuration.CtrlOrCmdPlatformModifier, Key.D);

  #endregion

  #region Functions Keys

  public static HotKey F1 = new HotKey(Key.F1);

  public static HotKey F2 = new HotKey(Key.F2);

  public static HotKey F3 = new HotKey(Key.F3);

  public static HotKey F4 = new HotKey(Key.F4);

  public static HotKey F5 = new HotKey(Key.F5);

  public static HotKey F6 = new HotKey(Key.F6);

  public static HotKey F7 = new HotKey(Key.F7);

  public static HotKey F8 = new HotKey(Key.F8);

  public static HotKey F9 = new HotKey(Key.F9);

  public static HotKey F10 = new HotKey(Key.F10);

  public static HotKey F11 = new HotKey(Key.F11);

  public static HotKey F12 = new HotKey(Key.F12);

  #endregion

  #region Number Keys

  /// <summary>
  /// D0 through D9 map to the Key digit members of the same names, each with no modifier.
  /// </summary>
  public static HotKey D0 = new HotKey(Key.D0);

  public static HotKey D1 = new HotKey(Key.D1);

  public static HotKey D2 = new HotKey(Key.D2);

  public static HotKey D3 = new HotKey(Key.D3);

  public static HotKey D4 = new HotKey(Key.D4);

  public static HotKey D5 = new HotKey(Key.D5);

  public static HotKey D6 = new HotKey(Key.D6);

  public static HotKey D7 = new HotKey(Key.D7);

  public static HotKey D8 = new HotKey(Key.D8);

  public static HotKey D9 = new HotKey(Key.D9);

  #endregion
}
