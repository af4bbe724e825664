
namespace Pelberia.Editor.Model
{
	/// <summary>
	/// Defines a <see cref="TeamSiteReferenceBase"/> instance that encapsulates the model of the edit reference
	/// coming from the team site core API.
	/// </summary>
	public class TeamSiteEditReference : TeamSiteReferenceBase
	{
		///<summary>
		/// Gets or sets the current resource URL.
		/// </summary>
		/// <remarks>
		/// This URL is needed for several URL operations such as Upstream and Downstream.
		/// However, this isn't a real representation of the model <see cref="ModelObject.Path"/>,
		/// which is a site-relative path. This URL is, as of now, a full URL that we need
		/// to overcome until we bump the resource data to current version. Once that happens,
		/// we need to ensure this URL is parsed and handled accordingly.
		/// </remarks>
		public string Url { get; set; }
	}
}
