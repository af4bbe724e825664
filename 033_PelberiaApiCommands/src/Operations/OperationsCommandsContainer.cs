/*
 * Holds the operations command objects in one IOperationsCommandsContainer, covering payroll, game
 * tracking and pipelines, jobs and uploads, data repair, logger training, tracking and reports,
 * chats, annotations, per-sport game data and QA reports. Every command object is injected through
 * the constructor and exposed by a get-only property, so the container is fixed once built. The
 * file also defines EncodingEndArgs, a plain settable holder for an encoding result: a success
 * flag and a list of output locations. OutputLocations starts as null and stays null until a
 * caller assigns a list. The container holds no EncodingEndArgs.
 */
using System.Collections.Generic;
using Pelberia.Api.Commands.Baseball;

namespace Pelberia.Api.Commands.Operations
{
    /// <summary>
    /// A class for encoding job args
    /// </summary>
    public class EncodingEndArgs
    {
        /// <summary>
        ///  Gets or sets the value to determine if the encoding was succesful.
        /// </summary>
        public bool IsEncodingSuccessful { get; set; }
        /// <summary>
        /// A list of output locations.
        /// </summary>
        public List<string> OutputLocations { get; set; }
    }

    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="OperationsCommandsContainer"]/*'/>
    /// </summary>
    public class OperationsCommandsContainer : IOperationsCommandsContainer
    {
        /// <inheritdoc/>
        public IPayrollRecordsCommands PayrollRecords { get; }
        /// <inheritdoc/>
        public IPayrollPeriodsCommands PayrollPeriods { get; }
        /// <inheritdoc/>
        public IGameTrackerCommands GameTracker { get; }
        /// <inheritdoc/>
        public IContainersCommands Containers { get; }
        /// <inheritdoc/>
        public IJobsCommands Jobs { get; }
        /// <inheritdoc/>
        public IUploadJobCommands UploadJobs { get; }
        /// <inheritdoc/>
        public IPlayerDataRepairCommands PlayerDataRepair { get; }
        /// <inheritdoc/>
        public IGameDataRepairCommands GameDataRepair { get; }
        /// <inheritdoc/>
        public ILoggerTrainingCommands LoggerTraining { get; }
        /// <inheritdoc/>
        public ILoggerTrackingCommands LoggerTracking { get; }
        /// <inheritdoc/>
        public Pelberia.Api.Commands.Baseball.IBaseballLoggerTrackingCommands BaseballLoggerTracking { get; }
        /// <inheritdoc/>
        public IEncoderFilesCommands EncoderFiles { get; }
        /// <inheritdoc/>
        public ICustomerCommands Customer { get; }
        /// <inheritdoc/>
        public IGamePipelineCommands GamePipeline { get; }
        /// <inheritdoc/>
        public IGameWorkQueueCommands GameWorkQueue { get; }
        /// <inheritdoc/>
        public IBasketballGamePipelineCommands BasketballGamePipeline { get; }
        /// <inheritdoc/>
        public IBasketballLoggerTrackingCommands BasketballLoggerTracking { get; }

        /// <inheritdoc/>
        public ILoggerReportCommands LoggerReports { get; }

        /// <summary>
        /// GameChats works like the other members: the gameChats argument sets it once, and it is
        /// read-only afterwards.
        /// </summary>
        public IGameChatCommands GameChats { get; }

        /// <summary>
        /// The Batball name stands as written. This member has its own constructor argument and is
        /// separate from the baseball and basketball logger tracking members.
        /// </summary>
        public IBatballLoggerConfigurationsCommands BatballLoggerConfigurations { get; }
        /// <inheritdoc/>
        public IOperationsAnnotationsCommands OperationsAnnotations { get; }

        /// <inheritdoc/>
        public IUploadFileCommands UploadFileCommands { get; }

        /// <inheritdoc/>
        public IBaseballGameDataCommands BaseballGameDataCommands { get; }

        /// <inheritdoc/>
        public ISoftballGameDataCommands SoftballGameDataCommands { get; }

        /// <summary>
        /// QaReportsCommands is both the last constructor argument and the last assignment, so a
        /// member added after it leaves every existing argument position unchanged.
        /// </summary>
        public IQaReportsCommands QaReportsCommands { get; }

        /// <summary>
        /// Twenty-five command objects, one for each property; positional callers must follow this
        /// order. No argument is checked, so a null is stored as given.
        /// </summary>
        public OperationsCommandsContainer(IPayrollRecordsCommands payrollRecords,
            IPayrollPeriodsCommands payrollPeriods,
            IGameTrackerCommands gameTracker,
            IContainersCommands containers,
            IJobsCommands jobs,
            IUploadJobCommands uploadJobs,
            IPlayerDataRepairCommands playerDrt,
            IGameDataRepairCommands gameDrt,
            ILoggerTrainingCommands loggerTraining,
            ILoggerTrackingCommands loggerTracking,
            Pelberia.Api.Commands.Baseball.IBaseballLoggerTrackingCommands baseballLoggerTracking,
            IEncoderFilesCommands encoderFiles,
            ICustomerCommands customer,
            IGamePipelineCommands gamePipeline,
            IGameWorkQueueCommands gameWorkQueue,
            IBasketballGamePipelineCommands basketballGamePipeline,
            IBasketballLoggerTrackingCommands basketballLoggerTracking,
            ILoggerReportCommands loggerReportCommands,
            IGameChatCommands gameChats,
            IBatballLoggerConfigurationsCommands batballLoggerConfigurations,
            IOperationsAnnotationsCommands operationsAnnotationsCommands,
            IUploadFileCommands uploads,
            IBaseballGameDataCommands baseballGameDataCommands,
            ISoftballGameDataCommands softballGameDataCommands,
            IQaReportsCommands qaReportsCommands)

        {
            // Each assignment is the only write its property receives, because the properties have
            // no setter.
            PayrollRecords = payrollRecords;
            PayrollPeriods = payrollPeriods;
            GameTracker = gameTracker;
            Containers = containers;
            Jobs = jobs;
            UploadJobs = uploadJobs;
            // The odd parameter names map by position: playerDrt fills PlayerDataRepair and
            // gameDrt fills GameDataRepair.
            PlayerDataRepair = playerDrt;
            GameDataRepair = gameDrt;
            LoggerTraining = loggerTraining;
            LoggerTracking = loggerTracking;
            // Both the property and the parameter spell out this interface's full namespace. That
            // ties it to the Pelberia.Api.Commands.Baseball type even if a same-named type were
            // found first by ordinary name lookup.
            BaseballLoggerTracking = baseballLoggerTracking;
            EncoderFiles = encoderFiles;
            Customer = customer;
            GamePipeline = gamePipeline;
            GameWorkQueue = gameWorkQueue;
            BasketballGamePipeline = basketballGamePipeline;
            BasketballLoggerTracking = basketballLoggerTracking;
            // The loggerReportCommands argument fills LoggerReports.
            LoggerReports = loggerReportCommands;
            GameChats = gameChats;
            BatballLoggerConfigurations = batballLoggerConfigurations;
            OperationsAnnotations = operationsAnnotationsCommands;
            // The argument named uploads fills UploadFileCommands, which is a different member
            // from the UploadJobs set above.
            UploadFileCommands = uploads;
            BaseballGameDataCommands = baseballGameDataCommands;
            SoftballGameDataCommands = softballGameDataCommands;
            QaReportsCommands = qaReportsCommands;
        }
    }
}
