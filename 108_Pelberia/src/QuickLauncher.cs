/*
 * Exposes PlayerPrefs keys for quick-launch options and wraps each key in a property. Booleans are
 * stored as the ints 1 and 0, and strings are stored as they are. The properties do no caching, so
 * every get and set goes straight to PlayerPrefs and sees changes made elsewhere through the same
 * keys.
 */
using UnityEngine;

public class QuickLauncher : MonoBehaviour
{
    /// <summary>
    /// Public so other code can read and write the same PlayerPrefs entries; each string is the
    /// exact stored key, so altering one leaves values saved under the old key unread.
    /// </summary>
    public const string QuickLaunch_Active = "QuickLaunch:Active";
    public const string QuickLaunch_UseNew = "QuickLaunch:UseNew";
    public const string QuickLaunch_EditProcedure = "QuickLaunch:EditProcedure";
    public const string QuickLaunch_NewSpace = "QuickLaunch:NewSpace";
    public const string QuickLaunch_LoadSpace = "QucikLaunch:LoadSpace";
    public const string QuickLaunch_AutoJoin = "QucikLaunch:AutoJoin";
    public const string QuickLaunch_SpaceId = "QucikLaunch:SpaceId";
    public const string QuickLaunch_Password = "QucikLaunch:Password";
    public const string QuickLaunch_AutoLaunchPrevious = "QuickLaunch:AutoLaunchPrevious";
    public const string QuickLaunch_AutoUseNew = "QuickLaunch:AutoUseNew";
    public const string QuickLaunch_AutoEditProcedure = "QuickLaunch:AutoEditProcedure";

    /// <summary>
    /// Read-only here; any stored nonzero int counts as true, and a missing key reads as false.
    /// </summary>
    private bool _active => PlayerPrefs.GetInt(QuickLaunch_Active, 0) != 0;

    private bool _autoLaunchPrevious
    {
        get => PlayerPrefs.GetInt(QuickLaunch_AutoLaunchPrevious, 0) != 0;
        set => PlayerPrefs.SetInt(QuickLaunch_AutoLaunchPrevious, value ? 1 : 0);
    }

    private bool _autoJoin
    {
        // Unlike the other flags, a missing key defaults to 1, so auto-join reads as true until a
        // 0 is stored.
        get => PlayerPrefs.GetInt(QuickLaunch_AutoJoin, 1) != 0;
        set => PlayerPrefs.SetInt(QuickLaunch_AutoJoin, value ? 1 : 0);
    }

    private bool _useNew
    {
        get => PlayerPrefs.GetInt(QuickLaunch_UseNew, 0) != 0;
        set => PlayerPrefs.SetInt(QuickLaunch_UseNew, value ? 1 : 0);
    }

    private bool _autoUseNew
    {
        get => PlayerPrefs.GetInt(QuickLaunch_AutoUseNew, 0) != 0;
        set => PlayerPrefs.SetInt(QuickLaunch_AutoUseNew, value ? 1 : 0);
    }

    private bool _editProcedure
    {
        get => PlayerPrefs.GetInt(QuickLaunch_EditProcedure, 0) != 0;
        set => PlayerPrefs.SetInt(QuickLaunch_EditProcedure, value ? 1 : 0);
    }

    private bool _autoEditProcedure
    {
        get => PlayerPrefs.GetInt(QuickLaunch_AutoEditProcedure, 0) != 0;
        set => PlayerPrefs.SetInt(QuickLaunch_AutoEditProcedure, value ? 1 : 0);
    }

    private string _newSpace
    {
        get => PlayerPrefs.GetString(QuickLaunch_NewSpace);
        set => PlayerPrefs.SetString(QuickLaunch_NewSpace, value);
    }

    private string _loadSpace
    {
        get => PlayerPrefs.GetString(QuickLaunch_LoadSpace);
        set => PlayerPrefs.SetString(QuickLaunch_LoadSpace, value);
    }

    private string _spaceId
    {
        get => PlayerPrefs.GetString(QuickLaunch_SpaceId);
        set => PlayerPrefs.SetString(QuickLaunch_SpaceId, value);
    }

    private string _password
    {
        // Only this string passes an explicit default, null, instead of using the one-argument
        // overload.
        get => PlayerPrefs.GetString(QuickLaunch_Password, null);
        set => PlayerPrefs.SetString(QuickLaunch_Password, value);
    }
}
