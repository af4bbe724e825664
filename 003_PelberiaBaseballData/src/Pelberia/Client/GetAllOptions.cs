using System;

namespace Pelberia.Client
{
    /// <summary>
    /// Options for GET all client.
    /// </summary>
    public class GetAllOptions
    {
        /// <summary>
        /// By default 512 will be returned in one request.
        /// </summary>
        public const int DefaultPageSize = 512;

        /// <summary>
        /// By default, load data in parallel from many threads.
        /// </summary>
        public const bool DefaultExecuteInParallel = true;

        /// <summary>
        /// By default, a maximum of 10 data loads is executed in parallel.
        /// </summary>
        public const int DefaultMaxParallelCalls = 10;

        /// <summary>
        /// By default, continue await request execution on captured context.
        /// </summary>
        public const bool DefaultContinueOnCapturedContext = true;

        /// <summary>
        /// Default options.
        /// </summary>
        public static readonly GetAllOptions Default = new GetAllOptions();

        /// <summary>
        /// Gets or sets a value indicating the single GET Api call will return no more Take elements.
        /// </summary>
        public int PageSize { get; set; } = DefaultPageSize;

        /// <summary>
        /// Gets or sets amount of parallel requests in gel all. Default value is <see cref="DefaultMaxParallelCalls"/>.
        /// </summary>
        public int MaxParallelCalls { get; set; } = DefaultMaxParallelCalls;

        /// <summary>
        /// Gets or sets a value indicating whether to execute last request one by one, that is got more data only when current page is done.
        /// Default value is <c>false</c>.
        /// </summary>
        public bool ExecLastRequestSequentially { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether continue await request execution on captured context. Default value is <c>true</c>.
        /// </summary>
        public bool ContinueOnCapturedContext { get; set; } = DefaultContinueOnCapturedContext;
    }
}
