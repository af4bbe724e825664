using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client
{
    /// <summary>
    /// Defines the Asset Upload Service interface for managing upload sessions and files.
    /// This service allows creation, retrieval, and management of upload sessions, as well as uploading files and parts.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IUploadService
    {
        /// <summary>
        /// Retrieves information about an existing upload session.
        /// </summary>
        /// <param name="uploadId">The unique identifier of the upload session.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation, with the result being an <see cref="Upload"/> object containing information about the upload session.</returns>
        [Get("/api/v3/upload/{uploadId}")]
        Task<Upload> GetUpload(string uploadId, CancellationToken token = default);

        /// <summary>
        /// Retrieves information about an existing upload session, specifying whether to exclude previous upload files.
        /// </summary>
        /// <param name="uploadId">The unique identifier of the upload session.</param>
        /// <param name="excludeFiles">A flag indicating whether to exclude previous upload files from the response.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation, with the result being an <see cref="Upload"/> object containing information about the upload session.</returns>
        [Get("/api/v3/upload/{uploadId}")]
        Task<Upload> GetUpload(string uploadId, bool excludeFiles, CancellationToken token = default);

        /// <summary>
        /// Creates a new upload session.
        /// Refer to the <see href="https://api.uploads.example/openapi#tag/Channel/paths/~1api~1v3~1upload/post">API referance</see>  for more information.
        /// </summary>
        /// <param name="request">Holds the request object for creating a new upload session.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation, with the result being an <see cref="Upload"/> object containing information about the newly created upload session.</returns>
        /// <exception cref="UploadServiceException">
        /// 400 BadRequest:<br/>
        /// If the supplied request is not valid or contains validation issues.
        /// <br/>
        /// 401 Unauthorized :<br/>
        /// If the requester is not authenticated.
        /// <br/>
        /// 403 Forbidden:<br/>
        /// If the authenticated user does not have the appropriate permission to create an upload session for the specified asset.
        /// <br/>
        /// 500 Server Error: <br/>
        /// If the server encountered an unexpected condition.
        /// </exception>
        [Post("/api/v3/upload")]
        Task<Upload> CreateUpload(CreateUploadRequest request, CancellationToken token = default);

        /// <summary>
        /// Cancels an existing upload session.<br/>
        /// All the uploaded files will be unusable and unavailable.<br/>
        /// Refer to the <see href="https://api.uploads.example/openapi#tag/Upload-Operations/operation/cancelUpload">API referance</see> for more information.
        /// </summary>
        /// <param name="uploadId">The unique identifier of the upload session to cancel.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        /// <exception cref="UploadServiceException">
        /// 400 BadRequest:<br/>
        /// If the supplied request is not valid or contains validation issues.
        /// <br/>
        /// 401 Unauthorized :<br/>
        /// If the requester is not authenticated.
        /// <br/>
        /// 403 Forbidden:<br/>
        /// If the authenticated user does not have the appropriate permission to cancel the specified upload session.
        /// <br/>
        /// 404 Not Found:<br/>
        /// If the upload session id was not found.
        /// <br/>
        /// 500 Server Error: <br/>
        /// If the server encountered an unexpected condition.
        /// </exception>
        [Post("/api/v3/upload/{uploadId}/cancel")]
        Task CancelUpload(string uploadId, CancellationToken token = default);

        /// <summary>
        /// Marks the upload completed.<br/>
        /// This operation is final and cannot be reversed.<br/>
        /// Refer to the <see href="https://api.uploads.example/openapi#tag/Upload-Operations/operation/completeUpload">API referance</see> for more information.
        /// </summary>
        /// <param name="uploadId">The unique identifier of the upload session to complete.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        /// <exception cref="UploadServiceException">
        /// 400 BadRequest:<br/>
        /// If the supplied request is not valid or contains validation issues.
        /// <br/>
        /// 401 Unauthorized :<br/>
        /// If the requester is not authenticated.
        /// <br/>
        /// 403 Forbidden:<br/>
        /// If the authenticated user does not have the appropriate permission to complete the specified upload session.
        /// <br/>
        /// 404 Not Found:<br/>
        /// If the upload session id was not found.
        /// <br/>
        /// 409 Conflict:<br/>
        /// If the upload is live.<br/>
        /// If the upload is not live but all the files are not uploaded<br/>
        /// If there is any file that is not finished operating (being encoded to HLS, DASH ...).
        /// <br/>
        /// 500 Server Error: <br/>
        /// If the server encountered an unexpected condition.
        /// </exception>
        [Post("/api/v3/upload/{uploadId}/complete")]
        Task CompleteUpload(string uploadId, CancellationToken token = default);

        /// <summary>
        /// Creates a file within an upload session.<br/>
        /// Refer to the <see href="https://api.uploads.example/openapi#tag/Upload-Files/operation/createUploadFile">API referance</see> for more information.
        /// </summary>
        /// <param name="uploadId">The unique identifier of the upload session.</param>
        /// <param name="request">Holds the request object for uploading file.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation, with the result being an <see cref="CreateUploadFileResponse"/> object containing information about the newly created file.</returns>
        /// <exception cref="UploadServiceException">
        /// 400 BadRequest:<br/>
        /// If the supplied request is not valid or contains validation issues.
        /// <br/>
        /// 401 Unauthorized :<br/>
        /// If the requester is not authenticated.
        /// <br/>
        /// 403 Forbidden:<br/>
        /// If the authenticated user does not have the appropriate permission to create the file for the specified upload session.
        /// <br/>
        /// 404 Not Found:<br/>
        /// If the upload session id was not found.
        /// <br/>
        /// 409 Conflict:<br/>
        /// If the same file path and source already exists.<br/>
        /// If the upload is already completed and is not live.<br/>
        /// If the upload is cancelled.
        /// <br/>
        /// 500 Server Error: <br/>
        /// If the server encountered an unexpected condition.
        /// </exception>
        [Post("/api/v3/upload/{uploadId}/files")]
        Task<CreateUploadFileResponse> CreateUploadFile(string uploadId, CreateUploadFileRequest request, CancellationToken token = default);

        /// <summary>
        /// Completes the upload for a file initiated by a <see cref="CreateUploadFile(string, CreateUploadFileRequest, CancellationToken)"/> request in an upload session.<br/>
        /// Refer to the <see href="https://api.uploads.example/openapi#tag/Upload-Files/operation/completeUploadFile">API referance</see> for more information.
        /// </summary>
        /// <param name="uploadId">The unique identifier of the upload session.</param>
        /// <param name="fileId">The unique identifier of the file upload.</param>
        /// <param name="request">Holds the request object for completing the upload.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        /// <exception cref="UploadServiceException">
        /// 400 BadRequest:<br/>
        /// If the supplied request is not valid or contains validation issues.
        /// <br/>
        /// 401 Unauthorized :<br/>
        /// If the requester is not authenticated.
        /// <br/>
        /// 403 Forbidden:<br/>
        /// If the authenticated user does not have the appropriate permission to complete the upload for the specified file and the upload session.
        /// <br/>
        /// 404 Not Found:<br/>
        /// If the upload session id or the file id was not found.
        /// <br/>
        /// 409 Conflict:<br/>
        /// If the upload session is live.<br/>
        /// If the file is already finished operating (being encoded to HLS, DASH ...)<br/>
        /// If the upload is already completed and is not live.<br/>
        /// If the upload is cancelled.<br/>
        /// If the etag and the data checksum does not match (start over, files are corrupted).<br/>
        /// If the md5 and the data checksum does not match (start over, files are corrupted).
        /// <br/>
        /// 500 Server Error: <br/>
        /// If the server encountered an unexpected condition.
        /// </exception>
        [Post("/api/v3/upload/{uploadId}/files/{fileId}/complete")]
        Task CompleteUploadFile(string uploadId, string fileId, CompleteUploadFileRequest request, CancellationToken token = default);

        /// <summary>
        /// Creates a part within a file upload.<br/>
        /// Refer to the <see href="https://api.uploads.example/openapi#tag/Upload-Files/operation/createUploadPart">API referance</see> for more information.
        /// </summary>
        /// <param name="uploadId">The unique identifier of the upload session.</param>
        /// <param name="fileId">The unique identifier of the file upload.</param>
        /// <param name="request">Holds the request object for creating a new part within a file upload.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation, with the result being an <see cref="CreateUploadFilePartResponse"/> object containing information about the newly created file part.</returns>
        /// <exception cref="UploadServiceException">
        /// 400 BadRequest:<br/>
        /// If the supplied request is not valid or contains validation issues.
        /// <br/>
        /// 401 Unauthorized :<br/>
        /// If the requester is not authenticated.
        /// <br/>
        /// 403 Forbidden:<br/>
        /// If the authenticated user does not have the appropriate permission to create the file part for the specified file upload and the upload session.
        /// <br/>
        /// 404 Not Found:<br/>
        /// If the upload session id or the file id was not found.
        /// <br/>
        /// 409 Conflict:<br/>
        /// If the same part number already exists.<br/>
        /// If the upload is already completed and is not live.<br/>
        /// If the upload is cancelled.
        /// <br/>
        /// 500 Server Error: <br/>
        /// If the server encountered an unexpected condition.
        /// </exception>
        [Post("/api/v3/upload/{uploadId}/files/{fileId}/parts")]
        Task<CreateUploadFilePartResponse> CreateUploadPart(string uploadId, string fileId, CreateUploadFilePartRequest request, CancellationToken token = default);

        /// <summary>
        /// Completes the upload for part initiated by a <see cref="CreateUploadPart(string, string, CreateUploadFilePartRequest, CancellationToken)"/> request in a file upload.<br/>
        /// Refer to the <see href="https://api.uploads.example/openapi#tag/Upload-Files/operation/completeUploadPart">API referance</see> for more information.
        /// </summary>
        /// <param name="uploadId">The unique identifier of the upload session.</param>
        /// <param name="fileId">The unique identifier of the file upload.</param>
        /// <param name="partId">The unique identifier of the file upload part.</param>
        /// <param name="request">Holds the request object for marking the file complete.</param>
        /// <param name="token">A <see cref="CancellationToken"/> to cancel the request.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        /// <exception cref="UploadServiceException">
        /// 400 BadRequest:<br/>
        /// If the supplied request is not valid or contains validation issues.
        /// <br/>
        /// 401 Unauthorized :<br/>
        /// If the requester is not authenticated.
        /// <br/>
        /// 403 Forbidden:<br/>
        /// If the authenticated user does not have the appropriate permission to complete the upload of the part for the specified file and the upload session.
        /// <br/>
        /// 404 Not Found:<br/>
        /// If the upload session id, the file id or the part id was not found.
        /// <br/>
        /// 409 Conflict:<br/>
        /// If the upload is already completed and is not live.<br/>
        /// If the upload session is cancelled.<br/>
        /// If the part is already finished operating (being encoded to HLS, DASH ...)<br/>
        /// If the etag and the data checksum does not match (start over, files are corrupted).<br/>
        /// If the md5 and the data checksum does not match (start over, files are corrupted).
        /// <br/>
        /// 500 Server Error: <br/>
        /// If the server encountered an unexpected condition.
        /// </exception>
        [Post("/api/v3/upload/{uploadId}/files/{fileId}/parts/{partId}/complete")]
        Task CompleteUploadPart(string uploadId, string fileId, string partId, CompleteUploadFilePartRequest request, CancellationToken token = default);
    }
}
