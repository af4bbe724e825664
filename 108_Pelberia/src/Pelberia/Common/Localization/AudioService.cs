/*
 * Runs the platform's ffmpeg binary to turn audio files into Ogg Vorbis or a waveform image, and
 * loads an Ogg file into a Unity AudioClip. The public conversion methods only build an argument
 * string with quoted, escaped paths and pass it to CallConversion. CallConversion starts the
 * process, polls until it exits and returns null on success or an error text, so callers test the
 * string instead of catching exceptions. ImportAudioClip links Unity's coroutine model to a Task:
 * it starts LoadAudioClip and awaits a TaskCompletionSource. Each branch of that coroutine fills
 * the source with a clip or an error message.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using BelvoTo;
using BelvoTo.Utilities;
using Debug = UnityEngine.Debug;
using Pelberia.Common;
using Pelberia.Common.Setup;
using JetBrains.Annotations;

namespace Pelberia.Common.Localization
{
    public static class AudioService
    {

        /// <summary>
        /// Leaves format detection to ffmpeg, overwrites any existing output (-y) and encodes with
        /// libvorbis.
        /// </summary>
        public static async Task<string> ConvertGenericAudioToOgg(string inputFilePath, string outputFilePath, int sampleRate = 16384)
        {
            var commandArguments ="-loglevel error -y -i \"" + EscapeQuotes(inputFilePath) + "\" -acodec libvorbis \"" + EscapeQuotes(outputFilePath) + "\"";
            return await CallConversion(commandArguments);
        }

        public static async Task<string> ConvertPCMToOgg(string inputFilePath, string outputFilePath, int sampleRate = 16384)
        {
            // Raw PCM has no header, so the input must be described before -i: s16le is signed
            // 16-bit little-endian samples, and -ar gives their rate. TextToSpeechWrapper passes
            // 48000 here to match the PCM it requests. A wrong rate makes the Ogg play at the
            // wrong speed and pitch.
            var commandArguments = $"-loglevel error -f s16le -y -ar {sampleRate} -i \"{EscapeQuotes(inputFilePath)}\" -acodec libvorbis \"{EscapeQuotes(outputFilePath)}\"";
            
            return await CallConversion(commandArguments);
        }
        
        public static async Task<string> GenerateThumbnail(string inputFilePath, string outputFilePath)
        {
            // Downmixes the first audio stream to mono and draws its waveform in black on a
            // 1280x720 picture; -frames:v 1 writes that single frame as the image.
            var commandArguments = "-loglevel error -i \"" + EscapeQuotes(inputFilePath) + 
                                   "\" -filter_complex \"[0:a]aformat=channel_layouts=mono,showwavespic=s=1280x720:colors=black\" -frames:v 1 -pix_fmt argb \"" + 
                                   EscapeQuotes(outputFilePath) + "\"";
            
            return await CallConversion(commandArguments);
        }

        private static string EscapeQuotes(string value)
        {
            // Backslash-escapes double quotes so a path holding a quote can't end its quoted
            // argument early: a"b becomes a\"b. A null value stays null, and the concatenation
            // then inserts nothing.
            return value?.Replace("\"", "\\\"");
        }
        
        private static async Task<string> CallConversion(string commandArguments)
        {
            var toolPath = PlatformSpecificSetup.GetContentProcessingBinaryPath("ffmpeg");
            Process converter = null;

            try
            {
                // Swaps every '/' in the whole argument string, not only in the paths, for the
                // platform separator. On Windows this makes paths with forward slashes use
                // backslashes.
                commandArguments = commandArguments.Replace('/', Path.DirectorySeparatorChar);

                Debug.Log("toolPath " + toolPath + " args: " + commandArguments);

                // Redirecting standard error requires UseShellExecute to be false.
                var processInfo = new ProcessStartInfo(toolPath, commandArguments)
                {
                    UseShellExecute = false, // Do not use the OS shell
                    CreateNoWindow = true, // We don't need a console
                    RedirectStandardError = true // Redirect error output 
                };

                converter = Process.Start(processInfo);
                // Reading of stderr starts before the wait. If the pipe's buffer filled while
                // nothing read it, ffmpeg could block and never exit.
                var errorTask = converter?.StandardError.ReadToEndAsync();

                // Yields between checks instead of blocking the caller's thread while ffmpeg runs.
                while (converter != null && !converter.HasExited)
                {
                    await Task.Yield();
                }

                // Only a non-zero exit code counts as failure. If Process.Start returned null,
                // both this check and the loop are skipped, and the method returns null.
                if (converter != null && converter.ExitCode != 0)
                {
                    var error = await errorTask;
                    return "Failed to convert to ogg: " + error;
                }

                converter?.Dispose();
                converter = null;
            }
            catch (Exception e)
            {
                // Start failures, such as no binary at toolPath, come back as text rather than as
                // a thrown exception.
                return "Failed to convert to ogg " + e;
            }
            finally
            {
                converter?.Dispose();
            }
            // Null means the conversion succeeded.
            return null;
        }

        /// <summary>
        /// Gives (clip, null) on success or (null, message) on failure or cancel. Cancellation is
        /// seen only by the coroutine, between frames, and results in a message rather than a
        /// cancelled task.
        /// </summary>
        public static async Task<(AudioClip, string errorMsg)> ImportAudioClip(string filePath, System.Threading.CancellationToken cancellationToken = default)
        {
            var taskCompletionSource = new TaskCompletionSource<(AudioClip, string)>();
            CoroutineRunner.StartCoroutine(LoadAudioClip(filePath, taskCompletionSource, cancellationToken));
            return await taskCompletionSource.Task;
        }
        
        private static IEnumerator LoadAudioClip(string path, TaskCompletionSource<(AudioClip, string)> taskCompletionSource, System.Threading.CancellationToken cancellationToken)
        {
            var realPath = new Uri(path).AbsoluteUri;

            // Decoding is always requested as Ogg Vorbis, the format produced by the converters
            // above.
            using var unityWebRequest = UnityWebRequestMultimedia.GetAudioClip(realPath, AudioType.OGGVORBIS);
            // UWR dont decode that well and that lead to static sometime
            (unityWebRequest.downloadHandler as DownloadHandlerAudioClip).streamAudio = true;
            var asyncOperation = unityWebRequest.SendWebRequest();

            // Polls once per frame. The token is checked after each yield, so a token cancelled
            // before the call still lets one frame pass.
            while (!asyncOperation.isDone)
            {
                yield return null;

                if (cancellationToken.IsCancellationRequested)
                {
                    // Completes with an ordinary error tuple rather than a cancelled task, so
                    // awaiting callers don't get an exception.
                    unityWebRequest.Abort();
                    unityWebRequest.Dispose();
                    taskCompletionSource.SetResult((null, "Load canceled"));
                    yield break;
                }
            }
            
            switch (unityWebRequest.result)
            {
                case UnityWebRequest.Result.Success:
                    try
                    {
                        var audioClip = DownloadHandlerAudioClip.GetContent(unityWebRequest);
                        
                        // A clip that decodes with no samples or no channels is treated as an
                        // unsupported format.
                        if (audioClip == null || audioClip.samples <= 0 || audioClip.channels <= 0)
                        {
                            var error = $"Could not import audio format {realPath}";
                            Debug.LogError(error);
                            taskCompletionSource.SetResult((null, error));
                            // Leaves the switch so the success result below is not set a second
                            // time.
                            break;
                        }

                        taskCompletionSource.SetResult((audioClip, null));
                    }
                    catch (Exception e)
                    {
                        var error = $"Could not load audio format of {realPath}: {e}";
                        Debug.LogError(error);
                        taskCompletionSource.SetResult((null, error));
                    }
                    break;
                    
                // Reports the in-progress state as an error so the awaiting task doesn't stay
                // pending.
                case UnityWebRequest.Result.InProgress:
                    taskCompletionSource.SetResult((null, "Load of " + realPath + "Did not complete"));
                    break;
                    
                case UnityWebRequest.Result.ConnectionError:
                case UnityWebRequest.Result.ProtocolError:
                case UnityWebRequest.Result.DataProcessingError:
                    // Unity's own error text for connection, protocol or decoding failures, such
                    // as a missing file, becomes the message.
                    var webError = unityWebRequest.error;
                    taskCompletionSource.SetResult((null, webError));
                    break;
                    
                default:
                    taskCompletionSource.SetResult((null, "Unhandled result " +  unityWebRequest.result));
                    break;
            }
            unityWebRequest.Dispose();
        }
    }
}
