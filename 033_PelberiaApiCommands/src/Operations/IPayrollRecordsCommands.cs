using LanvaLix;
using LanvaLix.Payroll;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

/// <summary>
/// Designed to handle the requests regarding the Period and the Payroll Record
/// </summary>
public interface IPayrollRecordsCommands
    : IReadWriteCommands<PayrollRecord>
{
    /// <summary>
    /// /// Returns all the payrollRecords that corresponds to a specific PayrollPeriod.
    /// </summary>
    /// <param name="payrollPeriodId">Unique identifier of the payroll period family to filter records.</param>
    Task<Response<List<PayrollRecord>>> GetAllRecordsForPeriod(string sportId, string payrollPeriodId);

    /// <summary>
    /// Search for payroll records and period based on specification parameters.
    /// Parameters: LoggerIID > GameIID > PeriodIID > Date
    /// </summary>
    /// <param name="searchParams">specification for search</param>
    /// <param name="skip">number of rows to skip</param>
    /// <param name="take">number of rows to return</param>
    Task<PagedResponse<PayrollRecord>> Search(PayrollSearchParams searchParams, int? skip = null, int? take = null);

    /// <summary>
    /// Paged records for one sport between startDate and endDate.
    /// </summary>
    Task<PagedResponse<PayrollRecord>> GetPayrollRecordsForDateRange(string sportId, DateTime startDate, DateTime endDate, int? skip = null, int? take = null);

    /// <summary>
    /// Applies an adjustment to one record, addressed by its id.
    /// </summary>
    Task SetAdjustment(string recordId, PaymentAdjustment adjustment);

    Task UpdateLoggerNote(string recordId, string loggerNote);

    /// <summary>
    /// Sets the released flag on the records of one sport and period.
    /// </summary>
    Task UpdatePayrollRecordsReleased(string sportId, string periodId, bool released);

    /// <summary>
    /// Each tuple pairs a parsed record with a list of strings for that record.
    /// </summary>
    Task<Response<List<Tuple<PayrollRecord, List<string>>>>> ProcessCsv(string csv);
}
