using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Used to get user to select file/directory on the computer.
	/// </summary>
	public interface IFileDialogService
	{
		/// <summary>
		/// Shows a file dialog box asking the user to select a file(s).
		/// </summary>
		/// <param name="allowMultiple">Whether or not the user can select multiple files.</param>
		/// <param name="filterName">
		///	<para>A string like "Source code or plain text"</para>
		/// </param>
		/// <param name="filterExtensions">
		///	<para> The file extensions (eg "xaml" "txt" and "cs")</para>
		/// </param>
		/// <returns>
		/// Array of filepaths selected by the user
		/// </returns>
		/// <example>
		/// Example usage to prompt and get a video file to open  
		/// <code>
		/// string[] result = await __fileDialogService.OpenFileDialog
		///									(allowMultiple:true, 
		///									 filterName: "WMV Files", 
		///									 filterExtensions: new List&lt;string&gt;{ "wmv" }
		///									);
		/// </code>
		/// </example>
		Task<string[]> OpenFileDialog(bool allowMultiple, string filterName, List<string> filterExtensions);
		/// <summary>
		/// Shows a folder dialog box asking the user to select a folder.
		/// </summary>
		/// <returns>
		/// A string holding the folder path for the user's selection.
		/// </returns>
		Task<string> OpenFolderDialog();
	}
}
