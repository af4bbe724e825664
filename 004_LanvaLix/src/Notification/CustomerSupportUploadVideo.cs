/*
 * Carries a customer support request about a game video: the requester's name, the issue, game
 * details and the recipients.
 */
using System.Collections.Generic;

namespace LanvaLix.Notification;

public class CustomerSupportUploadVideo : ApiEntity
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string IssueType { get; set; }
    public string IssueDescription { get; set; }
    public string GameName { get; set; }
    public string GameDate { get; set; }
    public string SupportEmail { get; set; }
    /// <summary>
    /// Nullable, so a request can be made without a numeric game id.
    /// </summary>
    public uint? GameIid { get; set; }
    public List<string> Recipients { get; set; }

}
