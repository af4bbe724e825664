/*
 * Account record for a logger: identity and contact fields, activity and the created and expiry
 * dates, group and source, training bonus eligibility, tags and password reset state.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Payroll.Annotation;
using LanvaLix.Security;

namespace LanvaLix.Operations;

public class Logger : ApiEntity
{
    public string Username { get; set; }
    public string Last { get; set; }
    public string First { get; set; }
    public string Email { get; set; }
    public string AlternativeEmail { get; set; }
    public bool Active { get; set; }
    public string TimezoneId { get; set; }
    /// <summary>
    /// LoggerGroup is a numeric id, while LoggingGroup below is a permission group reference; the
    /// two are separate fields.
    /// </summary>
    public uint LoggerGroup { get; set; }
    public string Phone { get; set; }
    public string Cellphone { get; set; }
    public string Skype { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string Zip { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Country { get; set; }
    public DateTime Created { get; set; }
    public DateTime Expires { get; set; }
    public LoggerSourceEnum LoggerSource { get; set; }
    public PermissionGroupRef LoggingGroup { get; set; }
    public List<TrainingBonusEligible> TrainingBonusEligible { get; set; }
    /// <summary>
    /// A HashSet, so adding the same tag twice keeps one entry; it is null until it is assigned.
    /// </summary>
    public HashSet<string> Tags { get; set; }
    public PasswordStatus PasswordStatus { get; set; }
    /// <summary>
    /// Nullable, so it can be left without a value.
    /// </summary>
    public DateTime? PasswordResetTokenExpires { get; set; }
}
