/*
 * Runs ffmpeg through ProcessUtil.Execute to re-encode video as 720-pixel-high H.264/AAC MP4 or to
 * extract one frame as a thumbnail, returning null or an error text. ImportVideoClip points an
 * AbstractVideoController at a local file and awaits its prepare-completed callback through a
 * TaskCompletionSource, which a cancellation token can cancel.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Setup;
using SynergyXR.ContentProcessingModule.Util;
using UnityEngine;
using BelvoTo.ContentSystem.Viewers;
using Debug = UnityEngine.Debug;

namespace Pelberia.Common.Localization
{
    public static class VideoService
    {   
        public static async Task<string> ConvertGenericVideoToMp4(string inputFilePath, string outputFilePath)
        {
            // scale=-2:720 fixes the height at 720 and scales the width to keep the aspect ratio,
            // rounded to an even number: 1920x1080 becomes 1280x720 and 1000x750 becomes 960x720.
            // Video is x264 at CRF 23 with the medium preset, and audio is AAC at 128 kbit/s.
            var commandArguments =
                $"-loglevel error -i \"{EscapeQuotes(inputFilePath)}\" -vf \"scale=-2:720\" -c:v libx264 -crf 23 -preset medium -c:a aac -b:a 128k \"{EscapeQuotes(outputFilePath)}\"";
            return await CallConversion(commandArguments, "convert video");
        }

        public static async Task<string> GenerateThumbnail(string inputFilePath, string outputFilePath)
        {
            // select=eq(n\,7) keeps only the frame with index 7, the eighth frame; the comma is
            // escaped so the filter graph doesn't split on it. -vsync vfr stops ffmpeg from
            // duplicating frames to fill the gaps. A clip with fewer than eight frames selects
            // nothing.
            var commandArguments = $"-loglevel error -i \"{EscapeQuotes(inputFilePath)}\" -vf \"scale=-2:720,select=eq(n\\,7)\" -vsync vfr \"{EscapeQuotes(outputFilePath)}\"";
            return await CallConversion(commandArguments, "create thumbnail");
        }

        private static string EscapeQuotes(string value)
        {
            return value?.Replace("\"", "\\\"");
        }

        private static async Task<string> CallConversion(string commandArguments, string message)
        {
            var toolPath = PlatformSpecificSetup.GetContentProcessingBinaryPath("ffmpeg");
            
            try
            {
                // Standard output is discarded; only success and stderr are used.
                var (successful, _, stdErr) = await ProcessUtil.Execute(toolPath, commandArguments, 1800000);

                if (!successful)
                {
                    Debug.LogError("Failed to " + message + ": " + stdErr);
                }
                // Null on success, otherwise the message with ffmpeg's stderr.
                return successful ? null : "Failed to " + message + ": " + stdErr;

            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.Log("Failed to convert video file: " + e.Message);
                return "Failed to " + message + ": " + e.Message;
            }
        }
        
        /// <summary>
        /// Returns null once the controller reports it is prepared, or the exception text if
        /// Prepare throws. If the token is cancelled first, the task is cancelled, so the await
        /// throws.
        /// </summary>
        public static async Task<string> ImportVideoClip(string filePath, AbstractVideoController videoController, CancellationToken cancellationToken = default)
        {
            var taskCompletionSource = new TaskCompletionSource<string>();

            // some providers do this check for us automatically
            videoController.IsPrepared = false;
            
            videoController.URL = "file://" + filePath;

            try
            {
                videoController.Prepare();
                videoController.SetPrepareCompleted(() =>
                {
                    // TrySetResult keeps a late callback, after a cancel or a caught error, from
                    // throwing.
                    taskCompletionSource.TrySetResult(null);
                });
            }
            catch (Exception e)
            {
                taskCompletionSource.SetResult(e.ToString());
            }

            // The registration is disposed once the await finishes, so a later cancel no longer
            // touches this task.
            using (cancellationToken.Register(() => taskCompletionSource.TrySetCanceled()))
            {
                return await taskCompletionSource.Task;
            }
        }
    }
}
