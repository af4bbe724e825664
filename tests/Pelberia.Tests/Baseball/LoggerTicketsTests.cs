/*
 * Builds the internal WebOperationsDataProvider over a faked client whose Ticketing.Ticket
 * commands record the request. It then checks that GetLoggerTickets returns the served ticket and
 * asks with the expected filter.
 */
using System.Reflection;
using Pelberia.Api.Commands.Ticketing;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Ticketing;

namespace Pelberia.Tests.Baseball;

public class LoggerTicketsTests
{
    // The ticket list keeps the filter it was asked with and serves one ticket.
    public class TicketList : DispatchProxy
    {
        /// <summary>
        /// Static, so it keeps the last request across proxy instances and can be read after the
        /// call.
        /// </summary>
        public static GetTicketList? Asked;

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            Asked = (GetTicketList)args![0]!;
            return Task.FromResult(new PagedResponse<Ticket>([new Ticket { Title = "t" }], 1));
        }
    }

    // A logger's tickets are the game's general-admission tickets, checked-out and invalid ones included.
    [Fact]
    public async Task LoggerTicketsAskForEveryGeneralTicketOfTheGame()
    {
        var tickets = DispatchProxy.Create<ITicketingTicketCommands, TicketList>();
        // The dotted path makes client.Ticketing.Ticket return the recording proxy.
        var client = FakeOf.Create<ISynergyClient>(("Ticketing.Ticket", tickets));
        var type = typeof(IdFactory).Assembly.GetType("Pelberia.Baseball.Data.Provider.Web.WebOperationsDataProvider")!;
        var provider = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, [client], null)!;

        var found = await (Task<IEnumerable<Ticket>>)type.GetMethod("GetLoggerTickets")!.Invoke(provider, ["g1", CancellationToken.None])!;

        Assert.Single(found);
        var asked = TicketList.Asked!;
        // Compares the game id, the purchase item type and both inclusion flags in one tuple.
        Assert.Equal(("g1", TurnstileType.General, true, true), (asked.GameId, asked.PurchaseItemType, asked.IncludeCheckedOut, asked.ReturnInvalidTickets));
    }
}
