/*
 * Exposes every operations command group through a single get-only property, so callers get
 * payroll, jobs, tracking, pipeline, repair, upload and report commands from one object. The
 * Baseball using directive brings in sport-specific command types that some properties use.
 */
using Pelberia.Api.Commands.Baseball;

namespace Pelberia.Api.Commands.Operations;

/// <summary>
/// None of the properties has a setter, so the implementation decides which instances callers
/// receive.
/// </summary>
public interface IOperationsCommandsContainer
{
    IPayrollRecordsCommands PayrollRecords { get; }
    IPayrollPeriodsCommands PayrollPeriods { get; }
    IGameTrackerCommands GameTracker { get; }
    IContainersCommands Containers { get; }
    /// <summary>
    /// This is the non-generic ILoggerTrackingCommands, fixed to the base LoggerTracking;
    /// sport-specific tracking has its own property below.
    /// </summary>
    ILoggerTrackingCommands LoggerTracking { get; }
    IBaseballLoggerTrackingCommands BaseballLoggerTracking { get; }
    IGameChatCommands GameChats { get; }
    IJobsCommands Jobs { get; }
    IUploadJobCommands UploadJobs { get; }
    IPlayerDataRepairCommands PlayerDataRepair { get; }
    IGameDataRepairCommands GameDataRepair { get; }
    ILoggerTrainingCommands LoggerTraining { get; }
    IEncoderFilesCommands EncoderFiles { get; }
    ICustomerCommands Customer { get; }
    IGamePipelineCommands GamePipeline { get; }
    IGameWorkQueueCommands GameWorkQueue { get; }
    IBasketballGamePipelineCommands BasketballGamePipeline { get; }
    IBasketballLoggerTrackingCommands BasketballLoggerTracking { get; }
    ILoggerReportCommands LoggerReports { get; }
    IBatballLoggerConfigurationsCommands BatballLoggerConfigurations { get; }
    IOperationsAnnotationsCommands OperationsAnnotations { get; }
    /// <summary>
    /// The last four property names end in Commands, unlike the others, and code that calls them
    /// must use those names.
    /// </summary>
    IUploadFileCommands UploadFileCommands { get; }
    IBaseballGameDataCommands BaseballGameDataCommands { get; }
    ISoftballGameDataCommands SoftballGameDataCommands { get; }
    IQaReportsCommands QaReportsCommands { get; }
}
