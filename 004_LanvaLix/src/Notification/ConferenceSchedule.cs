/*
 * Holds the settings for a recurring conference report: the recipients, the date range, the
 * weekdays and time of day, how many days each report covers, the divisions and the report type.
 */
using System;
using LanvaLix.Sport;

namespace LanvaLix.Notification;

public class ConferenceSchedule : ApiEntity
{
    public string Name { get; set; }
    public string FullName { get; set; }

    public string OfficeStaff { get; set; }

    public string PrimaryEmail { get; set; }

    public string SecondaryEmail { get; set; }
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public DayOfWeek[] Days { get; set; }

    public TimeSpan Time { get; set; }

    public int DaysInReport { get; set; }

    public MonikerRef[] Divisions { get; set; }

    public ConferenceScheduleReportType ReportType { get; set; }
}
