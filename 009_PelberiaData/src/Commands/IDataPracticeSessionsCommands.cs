/*
 * Declares creation of a practice session from a request and deletion by edit id, which returns a
 * bool.
 */
using System.Threading.Tasks;
using LanvaLix.Editor;

namespace Pelberia.Data.Commands;

public interface IDataPracticeSessionsCommands
{
	Task Create(CreatePracticeSessionRequest practiceSessionRequest);
	
	Task<bool> DeleteByEdit(string editId);
}
