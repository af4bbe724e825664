/*
 * Request to create a practice session with title, date, order, folder and edit id, carrying the
 * requests for the events to create inside it.
 */
using Newtonsoft.Json;
using System;
namespace LanvaLix.Editor
{
    public sealed class CreatePracticeSessionRequest
    {
        public string Title { get; set; }
        public DateTime Date { get; set; }
        public uint Order { get; set; }
        public DocumentRef Folder { get; set; }
        public string EditId { get; set; }
        public CreatePracticeSessionEventRequest[] PracticeSessionEvents { get; set; }
    }
}
