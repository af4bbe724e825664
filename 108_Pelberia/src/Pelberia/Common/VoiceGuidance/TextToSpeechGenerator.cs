/*
 * Runs an external text-to-speech generator over a chosen folder. The generator path comes from
 * player prefs, otherwise from a default under the data path, and if that file is absent the user
 * is asked to pick one. The voice folder is then picked, starting from the last one used. Both
 * choices are saved, and the generator is started with its output and error lines forwarded to the
 * Unity log, without waiting for it to exit.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using System.IO;
using BelvoTo.Utilities;

namespace Pelberia.Common.VoiceGuidance
{
    public static class TextToSpeechGenerator
    {
        private static async void GenerateTextToSpeechForFile()
        {
            string generatorLocation = PlayerPrefs.GetString("SynergyTTSGeneratorLocation");
            if (string.IsNullOrEmpty(generatorLocation))
            {
                generatorLocation = Path.Combine(Application.dataPath,
                    "Common/Localisation/.TextToSpeechGenerator/TextToSpeechGenerator.exe");
            }

            if (!File.Exists(generatorLocation))
            {
                generatorLocation = await FileBrowser.OpenSingleFile("Select TTS Generator exe",
                    Directory.GetParent(Application.dataPath).FullName,
                    "exe");
                // Whatever the picker returns is saved, even an empty result, which the next run
                // treats as unset and replaces with the default path.
                PlayerPrefs.SetString("SynergyTTSGeneratorLocation", generatorLocation);
            }
            
            if (string.IsNullOrEmpty(generatorLocation))
            {
                return;
            }

            string loc = PlayerPrefs.GetString("TTSGeneratorInputFileLocation");
            string inputPath = await FileBrowser.OpenFolder("Select voice folder", loc);
            if (string.IsNullOrEmpty(inputPath))
            {
                return;
            }

            PlayerPrefs.SetString("TTSGeneratorInputFileLocation", inputPath);
            // Quoted so a folder path with spaces reaches the generator as one argument.
            inputPath = $"\"{inputPath}\"";

            ProcessStartInfo startInfo = new ProcessStartInfo(generatorLocation, inputPath);
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            Process process = new Process { StartInfo = startInfo };
            process.ErrorDataReceived += (sender, args) =>
            {
                if (!string.IsNullOrEmpty(args.Data))
                {
                    UnityEngine.Debug.LogError(args.Data);
                }
            };
            process.OutputDataReceived += (sender, args) =>
            {
                if (!string.IsNullOrEmpty(args.Data))
                {
                    UnityEngine.Debug.Log(args.Data);
                }
            };
            process.Start();
            // The async reads must begin after Start for the OutputDataReceived and
            // ErrorDataReceived handlers to receive lines.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }
    }
}
