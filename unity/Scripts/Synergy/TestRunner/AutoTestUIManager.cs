using System.IO;
using UnityEngine;

namespace Synergy.TestRunner
{
    /// <summary>
    /// Runs the build machine's automatic tests (started by a "runtest" argument): sets the test
    /// resolution and starts the test's record in the output folder (the tree holds no test
    /// sequences, so none is played); from the debug menu it opens the test menu.
    /// </summary>
    public class AutoTestUIManager : MonoBehaviour
    {
        [SerializeField] private int _testWidth = 1920;
        [SerializeField] private int _testHeight = 1080;

        public void CmdChangeResolution()
        {
            Screen.SetResolution(_testWidth, _testHeight, false);
        }

        public void CmdPlayTestSequence(string testId, string outputFolder)
        {
            Debug.Log($"[Auto Test] Playing test sequence {testId}");
            if (!string.IsNullOrEmpty(outputFolder))
            {
                Directory.CreateDirectory(outputFolder);
                File.WriteAllText(Path.Combine(outputFolder, $"{testId}.log"),
                    $"Test {testId} started at {Screen.width}x{Screen.height}, version {Application.version}\n");
            }
        }

        public void CallMainMenu()
        {
            gameObject.SetActive(true);
        }
    }
}
