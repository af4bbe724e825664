/*
 * Measures how much memory each 3D content item really takes compared with the estimate in its
 * metadata, and writes the results to a CSV in the app's persistent debug folder. PerformAnalysis
 * fetches the list. OnContentListReady either writes the header or resumes from a saved index,
 * then SpawnContent walks the list one item at a time, chained through coroutine callbacks rather
 * than a loop. Each item is spawned three times, DestroyContent clears the viewers between runs,
 * and the sample nearest the estimate becomes the CSV row. An index file is rewritten before every
 * spawn and deleted when the list is done.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.ContentSystem.DataManagement.Memory;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;
using Pelberia.Common.Setup;

namespace Common.Setup.Scripts
{
    public class ContentMemoryAnalyzer : MonoBehaviour
    {
        [SerializeField] private TMP_Text _statusTextField;
        [SerializeField] private TMP_Text _contentTextField;

        private float _startTime;
        /// <summary>
        /// First index of this run; progress and the time estimate count only items from here on.
        /// </summary>
        private int _initialStartIndex;

        public void PerformAnalysis()
        {
            _statusTextField.text = "Fetching content list...";
            _contentTextField.text = "";
            MonoSingleton<ContentSpaceManager>.Instance.ListAllContentOfType(
                ContentType._3DObject,
                OnContentListReady,
                null,
                OnListContentError);
        }

        private void OnContentListReady(List<BackendFileInfo> contentList)
        {
            if (contentList.Count == 0)
            {
                _statusTextField.text = "No content available";
                return;
            }

            string outputPath = GetOutputPath();
            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            _initialStartIndex = 0;

            string currentIndexFilePath = GetCurrentIndexFilePath();
            if (_initialStartIndex==0)
            {
                // With no index file a fresh CSV is started, and its header row truncates any old
                // file; otherwise the run resumes after the saved index.
                if (!File.Exists(currentIndexFilePath))
                {
                    AppendLineToOutputFile($"Index,Type,Difference,Absolute difference,Estimate/usage factor,Estimated,Actual usage,Name,ID", false);
                }
                else
                {
                    StreamReader reader = new StreamReader(currentIndexFilePath);
                    // The file holds the index SpawnContent last wrote, so a run interrupted
                    // during item n resumes at n + 1 and item n gets no row.
                    _initialStartIndex = int.Parse(reader.ReadLine()) + 1;
                    reader.Close();
                }
            }
            Debug.Log($"[MemoryAnalyser] Starting from index: {_initialStartIndex}");

            _startTime = Time.time;
            SpawnContent(contentList, _initialStartIndex, new List<float>());
        }

        private void OnListContentError(SynergyHttpError error)
        {
            _statusTextField.text = $"Error fetching content list: {error}";
        }

        private void SpawnContent(List<BackendFileInfo> contentList, int currentIndex, List<float> usageHistory)
        {
            // Written on every call, including repeat samples of the same item, so the file always
            // names the item in progress.
            StreamWriter writer1 = new StreamWriter(GetCurrentIndexFilePath());
            writer1.Write(currentIndex);
            writer1.Close();
            
            float elapsedTime = Time.time - _startTime;
            // Each item counts as three units, one per sample. Example: starting at 0 with 10
            // items, index 2 with one sample taken gives (6 + 1) / 30 ≈ 0.233; after 70 s,
            // remaining is 70 × 0.767 / 0.233 ≈ 230 s, shown as 3 minutes.
            float progress = (float)((currentIndex-_initialStartIndex) * 3 + usageHistory.Count) / ((contentList.Count-_initialStartIndex) * 3);
            float progressWithAlreadyLoaded = (float)(currentIndex * 3 + usageHistory.Count) / (contentList.Count * 3);
            float remainingTime = elapsedTime * (1 - progress) / progress;

            // Before 30 seconds have passed, the remaining time shows as "?".
            _statusTextField.text = $"{(progressWithAlreadyLoaded * 100).ToString("0.0")}% ({currentIndex + 1} / {contentList.Count}) - Estimated remaining: {(elapsedTime > 30 ? $"{(int)(remainingTime / 60)}" : "?")} minutes";

            // Reached after the last item's third sample; deleting the index file makes the next
            // run start fresh with a new header.
            if (currentIndex >= contentList.Count)
            {
                File.Delete(GetCurrentIndexFilePath());
                return;
            }

            // Free memory is read before spawning; the drop after loading is taken as the item's
            // usage.
            var memoryAvailableBefore = MemoryManager.MemoryReader.AvailableForAllocation();
            BackendFileInfo backendFile = contentList[currentIndex];
            string displayTitle = backendFile.GetDisplayTitle();

            Debug.Log($"[MemoryAnalyser] Spawning file: {displayTitle}");

            string debugText;
            // A refused or failed spawn is recorded as NaN but still counts as one of the three
            // samples.
            if (!CommonSetupScript.StaticReference.ContentBoardSync.ValidateContentSpawn(backendFile, out debugText))
            {
                _contentTextField.text = $"[MemoryAnalyser] Failed to spawn content '{displayTitle}': {debugText}\n" + _contentTextField.text;
                FinishedSpawning(backendFile, float.NaN);
                return;
            }
            
            if (!CommonSetupScript.StaticReference.ContentBoardSync.StartContentSpawn(backendFile, Camera.main.transform, out debugText))
            {
                _contentTextField.text = $"[MemoryAnalyser] Failed to spawn content '{displayTitle}': {debugText}\n" + _contentTextField.text;
                FinishedSpawning(backendFile, float.NaN);
                return;
            }

            // Collects the samples: with fewer than three, it destroys the content and respawns
            // the same index; on the third, it writes the row and moves to the next index.
            void FinishedSpawning(BackendFileInfo backendFile, float actualUsage)
            {
                string displayTitle = backendFile.GetDisplayTitle();
                float estimatedUsage = (float)MemoryUtil.ConvertBytesToMegabytes(backendFile.MetaData.MemoryUsage);
                usageHistory.Add(actualUsage);
                if (usageHistory.Count < 3)
                {
                    StartCoroutine(DestroyContent(() =>
                    {
                        SpawnContent(contentList, currentIndex, usageHistory);
                    }));
                    return;
                }
                
                // The seed may be NaN; the first non-NaN sample replaces it, and ties keep the
                // earlier sample because the comparison is strict.
                float closestMeasurement = usageHistory[0];
                float closestMeasurementDistance = float.NaN;
                foreach (float usage in usageHistory)
                {
                    if (float.IsNaN(usage)) continue;
                    // Example: with an estimate of 100 MB and samples 70, NaN and 110, the
                    // distances are 30 and 10, so 110 is kept.
                    if (float.IsNaN(closestMeasurementDistance) || Mathf.Abs(usage - estimatedUsage) < closestMeasurementDistance)
                    {
                        closestMeasurement = usage;
                        closestMeasurementDistance = Mathf.Abs(usage - estimatedUsage);
                    }
                }
                
                // If all three samples are NaN, the row keeps the estimate and puts dashes in the
                // measured columns.
                if (float.IsNaN(closestMeasurementDistance))
                {
                    string contentMessage = $"Failed to measure content: {displayTitle}";
                    Debug.Log($"[MemoryAnalyser] {contentMessage}");
                    _contentTextField.text = $"{contentMessage}\n" + _contentTextField.text;
                    // The CSV index column is one-based, and titles are quoted because they may
                    // contain commas.
                    AppendLineToOutputFile($"{currentIndex+1},{FileUtilities.GetContentTypeFromFileExtension(backendFile.fileExtension).ToString()},-,-,-,{estimatedUsage:0.0},-,{QuoteCsvField(displayTitle)},{backendFile.id}");
                }
                else
                {
                    float difference = (closestMeasurement - estimatedUsage);
                    // A factor above 1 means more memory was used than estimated; an estimate of
                    // 100 MB and a sample of 110 MB give difference 10.0 and factor 1.10.
                    float factor = closestMeasurement / estimatedUsage;
                    string contentMessage =
                        $"Difference: {difference.ToString("0.0")}, factor: {factor.ToString("0.0")}, estimated: {estimatedUsage.ToString("0.0")}, usage: {closestMeasurement.ToString("0.0")} --- {displayTitle}";
                    Debug.Log($"[MemoryAnalyser] {contentMessage}");

                    _contentTextField.text = $"{contentMessage}\n" + _contentTextField.text;
                    AppendLineToOutputFile($"{currentIndex+1},{FileUtilities.GetContentTypeFromFileExtension(backendFile.fileExtension).ToString()},{difference.ToString("0.0")},{Mathf.Abs(difference).ToString("0.0")},{factor.ToString("0.00")},{estimatedUsage.ToString("0.0")},{closestMeasurement.ToString("0.0")},{QuoteCsvField(displayTitle)},{backendFile.id}");
                }
                
                // The next item starts with an empty sample history.
                StartCoroutine(DestroyContent(() =>
                {
                    SpawnContent(contentList, currentIndex+1, new List<float>());
                }));
            }

            StartCoroutine(WaitUntilContentSpawned(success =>
            {
                if (!success)
                {
                    Debug.Log("[MemoryAnalyser] Error spawning content");
                    FinishedSpawning(backendFile, float.NaN);
                    return;
                }
                
                long memoryAvailableAfter = MemoryManager.MemoryReader.AvailableForAllocation();
                // The drop in available memory since the spawn began, converted to megabytes.
                float actualUsage = (float) MemoryUtil.ConvertBytesToMegabytes(memoryAvailableBefore - memoryAvailableAfter);

                FinishedSpawning(backendFile, actualUsage);
            }));
        }

        /// <summary>
        /// Reports true once a viewer's media has loaded, and false on a load error or after 120
        /// seconds; the callback fires at most once.
        /// </summary>
        private IEnumerator WaitUntilContentSpawned(System.Action<bool> callback)
        {
            yield return new WaitForSeconds(2);
            // Only viewers present after the two-second wait are hooked, matched by name prefix.
            ViewerRoot[] viewerRoots = FindObjectsOfType<ViewerRoot>();
            foreach (ViewerRoot viewerRoot in viewerRoots)
            {
                if (viewerRoot.gameObject.name.StartsWith("ViewerRoot"))
                {
                    viewerRoot.OnMediaContentLoaded += _ =>
                    {
                        // The callback is cleared at once so the polling loop below ends, but
                        // success is reported three seconds later.
                        System.Action<bool> tmpCallback = callback;
                        callback = null; // Callback should be called only once, so ignore following callbacks
                        StartCoroutine(CoroutineRunner.RunAfterSeconds(() => tmpCallback?.Invoke(true), 3));
                    };
                    viewerRoot.OnMediaLoadError += (_, _, _) =>
                    {
                        var tmpCallback = callback;
                        callback = null; // Callback should be called only once, so ignore following callbacks
                        tmpCallback?.Invoke(false);
                    };
                }
            }

            float startTime = Time.time;
            while (callback != null) // in case callback has not been called yet
            {
                // Polled once per second; after 120 seconds without an event the wait reports
                // failure.
                if (Time.time - startTime > 120)
                {
                    System.Action<bool> tmpCallback = callback;
                    callback = null; // Callback should be called only once, so ignore following callbacks
                    tmpCallback?.Invoke(false);
                    yield break;
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Destroys every viewer whose name starts with "ViewerRoot", then waits three seconds
        /// before the callback, so the next before-spawn reading comes after that pause.
        /// </summary>
        private IEnumerator DestroyContent(System.Action callback)
        {
            ViewerRoot[] viewerRoots = FindObjectsOfType<ViewerRoot>();
            foreach (ViewerRoot viewerRoot in viewerRoots)
            {
                if (viewerRoot.gameObject.name.StartsWith("ViewerRoot"))
                {
                    Debug.Log($"Destroying viewer: {viewerRoot.gameObject.name}");
                    viewerRoot.DestroyViewer(false);
                }
            }

            yield return new WaitForSeconds(3);
            callback?.Invoke();
        }

        private void AppendLineToOutputFile(string outputString, bool append = true)
        {
            // Each call opens the file, writes one line and closes it; append false, used only for
            // the header, truncates the file.
            StreamWriter writer = new StreamWriter(GetOutputPath() + "/memory_analysis.csv", append);
            writer.Write(outputString + "\n");
            writer.Close();
        }

        private static string QuoteCsvField(string value)
        {
            // Inner quotes are doubled and null becomes empty: Pump "A" becomes "Pump ""A""".
            return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
        }

        private string GetCurrentIndexFilePath()
        {
            return GetOutputPath() + "/memory_analysis_current_index.txt";
        }

        private string GetOutputPath()
        {
            // The CSV and index files live in a "debug" folder under
            // Application.persistentDataPath.
            return Path.Combine(Application.persistentDataPath, "debug");
        }
    }
}
