/*
 * Contract for a layout manager that can suspend and resume layout.
 */
namespace Avalonia.Layout
{
	public interface ISuspendableLayoutManager
	{
		void SuspendLayout();
		void ResumeLayout();
		bool IsLayoutSuspended { get; }
	}
}
