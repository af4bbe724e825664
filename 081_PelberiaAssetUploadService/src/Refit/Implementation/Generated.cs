#pragma warning disable CS0612
#pragma warning disable CS0618
#pragma warning disable CS1591
#pragma warning disable IDE1006
#nullable disable
namespace Refit.Implementation
{
    using global::System;
    using global::System.Net.Http;
    using global::System.Threading;
    using global::System.Threading.Tasks;

    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Pelberia.Asset.UploadService.ClientRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static class Generated
    {
        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Pelberia.Asset.UploadService.ClientRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class SynergyAssetUploadServiceClientIUploadService : global::Pelberia.Asset.UploadService.Client.IUploadService
        {
            
            /// <inheritdoc />
            public HttpClient Client { get; }

            /// <summary>
            /// Source of the per-method request delegates; every call dereferences it, so it has to
            /// be non-null before the first request.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public SynergyAssetUploadServiceClientIUploadService(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Passed to every delegate, which sends the request through it; the /api/v3 routes
                // are relative, so the client's BaseAddress supplies the host.
                Client = client;
                // Holds the routes read from the interface attributes along with the request
                // settings; this class only forwards to it.
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public async Task<global::Pelberia.Asset.UploadService.Models.V3.Upload> GetUpload(string uploadId, CancellationToken token)
            {
                // Order must mirror the Type array below, because the delegate binds array entries
                // to the interface parameters by position.
                var ______arguments = new object[] { uploadId, token };
                // The (string, CancellationToken) signature is what separates this GetUpload from
                // the overload that also takes excludeFiles; a wrong Type array would select
                // another overload or none.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUpload", new Type[] { typeof(string), typeof(CancellationToken) });
                // The catch below sees cancellations and failed HTTP responses that Refit reports
                // as exceptions.
                try
                {
                    // The delegate returns object; the cast holds because it yields a Task of the
                    // interface method's return type, here the Upload read from GET
                    // /api/v3/upload/{uploadId}. ConfigureAwait(false) lets the continuation run
                    // without returning to the caller's synchronization context.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.Upload>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    // Rethrows the same exception object, so the caller sees its original type,
                    // not a wrapper.
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            public async Task<global::Pelberia.Asset.UploadService.Models.V3.Upload> GetUpload(string uploadId, bool excludeFiles, CancellationToken token)
            {
                // Three entries here, e.g. { "a1", true, token }, matching the three-entry Type
                // array.
                var ______arguments = new object[] { uploadId, excludeFiles, token };
                // excludeFiles has no placeholder in the route template, so Refit sends it as a
                // query string value instead of as part of the path.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUpload", new Type[] { typeof(string), typeof(bool), typeof(CancellationToken) });
                try
                {
                    // Same GET route as the shorter overload; only the added query value differs.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.Upload>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    // Failures pass on unchanged, as in the overload above.
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            public async Task<global::Pelberia.Asset.UploadService.Models.V3.Upload> CreateUpload(global::Pelberia.Asset.UploadService.Models.V3.CreateUploadRequest request, CancellationToken token)
            {
                // No route value here; the request object and token are the only arguments.
                var ______arguments = new object[] { request, token };
                // Resolves to POST /api/v3/upload; how the request object is written into the
                // message follows the interface declaration and the builder's settings.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUpload", new Type[] { typeof(global::Pelberia.Asset.UploadService.Models.V3.CreateUploadRequest), typeof(CancellationToken) });
                try
                {
                    // The returned Upload describes the session the service just created.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.Upload>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    // Any failure, such as a rejected request, surfaces here unchanged.
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            public async Task CancelUpload(string uploadId, CancellationToken token)
            {
                // uploadId fills {uploadId} in /api/v3/upload/{uploadId}/cancel by parameter name.
                var ______arguments = new object[] { uploadId, token };
                // Same Type array as CompleteUpload; only the method name chooses .../cancel over
                // .../complete.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CancelUpload", new Type[] { typeof(string), typeof(CancellationToken) });
                try
                {
                     // Cast to plain Task: finishing without an exception is the whole result, and
                     // nothing is read back.
                     await (
                        (Task)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            public async Task CompleteUpload(string uploadId, CancellationToken token)
            {
                // Only uploadId is sent; the service itself decides whether the session may be
                // completed.
                var ______arguments = new object[] { uploadId, token };
                // The method name is the only thing separating this lookup from CancelUpload's, so
                // passing the wrong name here would cancel the session instead of completing it.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CompleteUpload", new Type[] { typeof(string), typeof(CancellationToken) });
                try
                {
                     // Awaiting here means any exception from the request surfaces inside this
                     // method's try block.
                     await (
                        (Task)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            public async Task<global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFileResponse> CreateUploadFile(string uploadId, global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFileRequest request, CancellationToken token)
            {
                // uploadId goes into the path and request describes the new file, in that order.
                var ______arguments = new object[] { uploadId, request, token };
                // This Type array picks POST /api/v3/upload/{uploadId}/files.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUploadFile", new Type[] { typeof(string), typeof(global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFileRequest), typeof(CancellationToken) });
                try
                {
                    // Yields the CreateUploadFileResponse for the file the service created.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFileResponse>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    // Passes the failure on, e.g. a conflict for a file path that is already
                    // present.
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            public async Task CompleteUploadFile(string uploadId, string fileId, global::Pelberia.Asset.UploadService.Models.V3.CompleteUploadFileRequest request, CancellationToken token)
            {
                // Two path values, uploadId then fileId, followed by the request and the token.
                var ______arguments = new object[] { uploadId, fileId, request, token };
                // Both ids are strings, so the Type array cannot catch them being swapped; the
                // argument order above alone keeps uploadId in {uploadId} and fileId in {fileId}.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CompleteUploadFile", new Type[] { typeof(string), typeof(string), typeof(global::Pelberia.Asset.UploadService.Models.V3.CompleteUploadFileRequest), typeof(CancellationToken) });
                try
                {
                     // Posts to .../files/{fileId}/complete and reads nothing back on success.
                     await (
                        (Task)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            public async Task<global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFilePartResponse> CreateUploadPart(string uploadId, string fileId, global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFilePartRequest request, CancellationToken token)
            {
                // Same leading ids as CompleteUploadFile, followed by the part request.
                var ______arguments = new object[] { uploadId, fileId, request, token };
                // Resolves to POST /api/v3/upload/{uploadId}/files/{fileId}/parts.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUploadPart", new Type[] { typeof(string), typeof(string), typeof(global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFilePartRequest), typeof(CancellationToken) });
                try
                {
                    // Yields the CreateUploadFilePartResponse describing the new part.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFilePartResponse>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            public async Task CompleteUploadPart(string uploadId, string fileId, string partId, global::Pelberia.Asset.UploadService.Models.V3.CompleteUploadFilePartRequest request, CancellationToken token)
            {
                // Three path values, then the request: e.g. ("u1", "f1", "p1", req, token) targets
                // /api/v3/upload/u1/files/f1/parts/p1/complete.
                var ______arguments = new object[] { uploadId, fileId, partId, request, token };
                // Five types, three of them string; as with the file ids, only position keeps
                // uploadId, fileId and partId apart.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CompleteUploadPart", new Type[] { typeof(string), typeof(string), typeof(string), typeof(global::Pelberia.Asset.UploadService.Models.V3.CompleteUploadFilePartRequest), typeof(CancellationToken) });
                try
                {
                     // Plain Task result: success is the absence of an exception.
                     await (
                        (Task)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    // Last of the public methods; the explicit implementations below repeat each
                    // of them for interface callers.
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task<global::Pelberia.Asset.UploadService.Models.V3.Upload> global::Pelberia.Asset.UploadService.Client.IUploadService.GetUpload(string uploadId, CancellationToken token)
            {
                // Interface callers land here; because of the interface's token default,
                // GetUpload(id) runs with CancellationToken.None, a token that is never cancelled.
                var ______arguments = new object[] { uploadId, token };
                // Same lookup as the public GetUpload, so both bodies issue identical requests.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUpload", new Type[] { typeof(string), typeof(CancellationToken) });
                try
                {
                    // Awaits the Upload from GET /api/v3/upload/{uploadId}.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.Upload>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task<global::Pelberia.Asset.UploadService.Models.V3.Upload> global::Pelberia.Asset.UploadService.Client.IUploadService.GetUpload(string uploadId, bool excludeFiles, CancellationToken token)
            {
                // excludeFiles comes second, matching the bool in the Type array.
                var ______arguments = new object[] { uploadId, excludeFiles, token };
                // The bool in this Type array steers the builder away from the two-argument
                // overload.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUpload", new Type[] { typeof(string), typeof(bool), typeof(CancellationToken) });
                try
                {
                    // The result type is the same Upload whichever excludeFiles value is sent.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.Upload>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task<global::Pelberia.Asset.UploadService.Models.V3.Upload> global::Pelberia.Asset.UploadService.Client.IUploadService.CreateUpload(global::Pelberia.Asset.UploadService.Models.V3.CreateUploadRequest request, CancellationToken token)
            {
                // Only the request and the token; the interface's default token applies when a
                // caller omits it.
                var ______arguments = new object[] { request, token };
                // Lookup for POST /api/v3/upload, identical to the public CreateUpload.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUpload", new Type[] { typeof(global::Pelberia.Asset.UploadService.Models.V3.CreateUploadRequest), typeof(CancellationToken) });
                try
                {
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.Upload>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    // An exception here means no Upload reaches the caller.
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task global::Pelberia.Asset.UploadService.Client.IUploadService.CancelUpload(string uploadId, CancellationToken token)
            {
                // uploadId only; it names the session in .../{uploadId}/cancel.
                var ______arguments = new object[] { uploadId, token };
                // The name CancelUpload and (string, CancellationToken) pick the cancel route.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CancelUpload", new Type[] { typeof(string), typeof(CancellationToken) });
                try
                {
                     // Nothing is read back; completion without an exception is the result.
                     await (
                        (Task)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task global::Pelberia.Asset.UploadService.Client.IUploadService.CompleteUpload(string uploadId, CancellationToken token)
            {
                // uploadId only, bound into .../{uploadId}/complete.
                var ______arguments = new object[] { uploadId, token };
                // Differs from the cancel lookup above only in its method name.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CompleteUpload", new Type[] { typeof(string), typeof(CancellationToken) });
                try
                {
                     // A plain Task again: no response body is read.
                     await (
                        (Task)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    // Passes failures on unchanged to the interface caller.
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task<global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFileResponse> global::Pelberia.Asset.UploadService.Client.IUploadService.CreateUploadFile(string uploadId, global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFileRequest request, CancellationToken token)
            {
                // Path value first, then the file request, then the token.
                var ______arguments = new object[] { uploadId, request, token };
                // Resolves to POST .../{uploadId}/files.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUploadFile", new Type[] { typeof(string), typeof(global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFileRequest), typeof(CancellationToken) });
                try
                {
                    // Awaits the CreateUploadFileResponse for the new file.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFileResponse>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task global::Pelberia.Asset.UploadService.Client.IUploadService.CompleteUploadFile(string uploadId, string fileId, global::Pelberia.Asset.UploadService.Models.V3.CompleteUploadFileRequest request, CancellationToken token)
            {
                // uploadId and fileId in path order; swapping them would still pass the type
                // lookup.
                var ______arguments = new object[] { uploadId, fileId, request, token };
                // Resolves to POST .../files/{fileId}/complete.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CompleteUploadFile", new Type[] { typeof(string), typeof(string), typeof(global::Pelberia.Asset.UploadService.Models.V3.CompleteUploadFileRequest), typeof(CancellationToken) });
                try
                {
                     // Success carries no payload; only an exception signals a failure.
                     await (
                        (Task)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task<global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFilePartResponse> global::Pelberia.Asset.UploadService.Client.IUploadService.CreateUploadPart(string uploadId, string fileId, global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFilePartRequest request, CancellationToken token)
            {
                // uploadId, fileId, then the part request and the token, as in the public
                // CreateUploadPart.
                var ______arguments = new object[] { uploadId, fileId, request, token };
                // Resolves to POST .../files/{fileId}/parts.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUploadPart", new Type[] { typeof(string), typeof(string), typeof(global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFilePartRequest), typeof(CancellationToken) });
                try
                {
                    // Awaits the CreateUploadFilePartResponse for the new part.
                    return await (
                        (Task<global::Pelberia.Asset.UploadService.Models.V3.CreateUploadFilePartResponse>)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    throw ______ex;
                }
            }

            /// <inheritdoc />
            async Task global::Pelberia.Asset.UploadService.Client.IUploadService.CompleteUploadPart(string uploadId, string fileId, string partId, global::Pelberia.Asset.UploadService.Models.V3.CompleteUploadFilePartRequest request, CancellationToken token)
            {
                // Five arguments whose first three fill {uploadId}, {fileId} and {partId} in that
                // order.
                var ______arguments = new object[] { uploadId, fileId, partId, request, token };
                // Five-entry Type array matching the explicit CompleteUploadPart signature.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CompleteUploadPart", new Type[] { typeof(string), typeof(string), typeof(string), typeof(global::Pelberia.Asset.UploadService.Models.V3.CompleteUploadFilePartRequest), typeof(CancellationToken) });
                try
                {
                     // No body is read; the call counts as done once this await returns.
                     await (
                        (Task)
                        ______func(Client, ______arguments)
                    ).ConfigureAwait(false);
                }
                catch(Exception ______ex)
                {
                    // Final rethrow: like every method here, the caller receives the exception
                    // object that was caught.
                    throw ______ex;
                }
            }
        }
    }
} 
#pragma warning restore 1591
#pragma warning restore IDE1006
#pragma warning restore CS0618
#pragma warning restore CS0612
