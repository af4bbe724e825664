/*
 * Runs one upload job through the asset upload client. It builds an upload configuration from the
 * job's destination and files, then either creates a new session, retrying until creation
 * succeeds, or resumes the session named by the job's UploadId. It starts the session and waits
 * for it to finish while an UploadReporter relays progress, and cancelling the job's token asks
 * the session to cancel. On failure, the files reported as failed are marked failed, a final
 * Failed update is sent and the exception is rethrown; on success, a final Complete update is
 * sent.
 */
using Serilog.Events;
using Pelberia.Asset.UploadService.Client;
using Pelberia.Asset.UploadService.Models.V3;
using Pelberia.Video.Express.Client;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;
using UploadConfiguration = Pelberia.Asset.UploadService.Client.UploadConfiguration;
using UploadType = Pelberia.Asset.UploadService.Models.V3.UploadType;

namespace Pelberia.VideoExpress.Services
{
    public class UploadProcess : IUploadProcess
    {
        private readonly IUploadManager _uploadManager;
        private readonly IVideoExpressApiService _videoExpressApiService;
        private readonly IConfigurationService _configurationService;

        public UploadProcess(IUploadManager uploadManager, IVideoExpressApiService videoExpressApiService, IConfigurationService configurationService)
        {
            _uploadManager = uploadManager;
            _videoExpressApiService = videoExpressApiService;
            _configurationService = configurationService;
        }

        public async Task<bool> Upload(UploadJob job, Action<UploadProgressArgs> onUploadProgressUpdated)
        {
            job.StartTime = DateTime.Now;
            // A job without an UploadId has no session yet, while one that has an id resumes its
            // earlier session.
            var createNewUploadSession = job.UploadId == null;
            var cancellationToken = job.CancellationTokenSource.Token;

            // AWS only routes: aws:us-east-1 -> s3://us-east-1
            var uploadJob = new UploadConfiguration
            {
                UploadType = UploadType.VideoExpress,
                UploadJobId = job.UploadJobID,
                Destination = job.UploadDestination.Server.Replace("aws:", "s3://") + "/" + job.UploadDestination.Path,
                UploadId = job.UploadId
            };

            // Prepare master list
            foreach (UploadFileJob file in job.FileJobs)
            {
                // Each file is keyed as job id, slash, file id; for example, file 7 of job 12
                // gives "12/7".
                uploadJob.AddFile(file.SourceFile.FullName, $"{job.UploadJobID}/{file.UploadFileID}");
            }

            // Create or resume the upload session
            IAssetUpload assetUpload;

            if (createNewUploadSession)
            {
                // Failed creation attempts are logged as errors through the job while the retry
                // policy keeps trying, and the job's token is passed in so that cancellation can
                // end the retries.
                assetUpload = await AsyncRetryPolicies.RetryForever(
                    async (ct) => await _uploadManager.Create(uploadJob, ct),
                    (ex) => job.Log(LogEventLevel.Error, "Failed to create asset upload session", ex),
                    cancellationToken);
            }
            else
            {
                // Resume the old job
                assetUpload = _uploadManager.Add(uploadJob.Build(), true);
            }

            using (assetUpload)
            using (var uploadReporter = new UploadReporter(job, assetUpload, onUploadProgressUpdated, _configurationService, _videoExpressApiService))
            {
                // Start the upload
                assetUpload.Start();

                await UploadCompleted(job, assetUpload, uploadReporter, cancellationToken);
            }

            // Reaching this line means the session finished without an exception, because failures
            // leave through the rethrow in UploadCompleted; so this method never returns false.
            return true;
        }

        private static async Task UploadCompleted(UploadJob job, IAssetUpload assetUpload, UploadReporter uploadReporter, CancellationToken cancellationToken)
        {
            // The registration lives only while the wait runs, so a cancellation that comes after
            // completion no longer triggers a cancel of the session.
            using (cancellationToken.Register(() => CancelAssetUpload(job, assetUpload)))
            {
                try
                {
                    await assetUpload.Wait(cancellationToken);
                }
                catch (Exception e)
                {
                    job.Log(LogEventLevel.Verbose, "Upload failed", e);

                    // Mark the file as failed as soon as the assetUpload reports it failure
                    foreach (var part in uploadReporter.GetFailedFileIDs())
                    {
                        // Failed IDs are matched against job id, underscore, file id; for example,
                        // "12_7" matches file 7 of job 12.
                        job.FileJobs.LockAndFirstOrDefault(
                            x => ($"{job.UploadJobID}_{x.UploadFileID}") == part)
                            ?.Fail("One or more parts failed try again", FileErrorType.Unknown);
                    }

                    await uploadReporter.GetFinalUpdate(UploadJobStatus.Failed);

                    throw e;
                }

                await uploadReporter.GetFinalUpdate(UploadJobStatus.Complete);
            }
        }

        private static async Task CancelAssetUpload(UploadJob job, IAssetUpload assetUpload)
        {
            try
            {
                // The cancel runs with no token so it cannot itself be cancelled, and any error is
                // only logged as a warning so that this callback does not throw.
                await assetUpload.Cancel(CancellationToken.None);
            }
            catch (Exception e)
            {
                job.Log(LogEventLevel.Warning, "Failed to cancel upload", e);
            }
        }
    }
}
