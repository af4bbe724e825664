/*
 * At Start, puts a version string in a text field, built from an optional prefix and the
 * application's major, minor and build numbers.
 */
using TMPro;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;

public class PrintVersionNumber : MonoBehaviour

{

    [Header("References")]
    [SerializeField] private TextMeshProUGUI _textField;
    [Header("Settings")]
    [SerializeField] private string _numberPreFix = "";

    private void Start() {
        // With an empty prefix the text has two spaces after the colon, e.g. "Version:  1.2.3".
        string versionNumber = $"Version: {_numberPreFix} {ApplicationInformationUtility.Instance.VersionMajor}.{ApplicationInformationUtility.Instance.VersionMinor}.{ApplicationInformationUtility.Instance.VersionBuild}";
        _textField.text = versionNumber;
    }

}
