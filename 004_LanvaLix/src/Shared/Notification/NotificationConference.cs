/*
 * A flat form of a conference notification schedule. The conference is an int id, and the
 * interval, divisions, leagues and report type are strings. The time of day is a DateTime here,
 * where ConferenceSchedule uses a TimeSpan, a DayOfWeek array and enum values.
 */
using System;
using LanvaLix.Notification;

namespace LanvaLix.Shared.Notification;

public class NotificationConference
{
    public int ConferenceId { get; set; }
    public string ConferenceName { get; set; }
    public string ConferenceFullName { get; set; }
    public string NameOfOfficeStaff { get; set; }
    public string PrimaryEmail { get; set; }
    public string SecondaryEmail { get; set; }
    public DateTime NotificationStartDate { get; set; }
    public DateTime NotificationEndDate { get; set; }
    public string NotificationInterval { get; set; }
    public DateTime Time { get; set; }
    public int NoOfDays { get; set; }
    public string Divisions { get; set; }
    public string Leagues { get; set; }
    public string ReportType { get; set; }
}
