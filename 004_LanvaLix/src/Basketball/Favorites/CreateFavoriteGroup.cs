using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Basketball.Favorites
{ 
	/// <summary>
	/// Request to create a favorite group. Both members are marked Required for data-annotation
	/// validation.
	/// </summary>
	public class CreateFavoriteGroup
	{
		/// <summary>
		/// User-visible name of the favorite group.
		/// </summary>
		[Required]
		public string Name { get; set; } = null;
		
		/// <summary>
		/// Required by lower-levels but unrelated to the site user-facing feature.
		/// </summary>
		[Required]
		public FavoriteGroupType Type { get; set; } = default(FavoriteGroupType);
		
	}

	/// <summary>
	/// Deletes the given favorite group....
	/// </summary>
	public class DeleteFavoriteGroup
	{
		/// <summary>
		/// The group ID to be deleted.
		/// </summary>
		[Required]
		[RegularExpression(@"[a-z0-9\$\-_\.\+!\*'\(\)]{24}", ErrorMessage="invalid ObjectID format.")]
		public string GroupId { get; set; } = null;
		
	}

	/// <summary>
	/// The favorite group with a DocumentRef ID.
	/// </summary>
	public class FavoriteGroupSummary : DocumentRef
	{
		/// <summary>
		/// The type of the favorite group.
		/// </summary>
		[Required]
		public FavoriteGroupType Type { get; set; } = default(FavoriteGroupType);
		
		/// <summary>
		/// User-visible name of the group.
		/// </summary>
		[Required]
		public string Name { get; set; } = null;
		
		/// <summary>
		/// Summary data describing the number of favorited items in the group.
		/// </summary>
		public int ItemsCount { get; set; } = 0;
		
	}

	/// <summary>
	/// The GroupId pattern is unanchored, so any value holding 24 matching characters anywhere
	/// passes validation.
	/// </summary>
	public class RenameFavoriteGroup
	{
		/// <summary>
		/// The group ID to rename.
		/// </summary>
		[Required]
		[RegularExpression(@"[a-z0-9\$\-_\.\+!\*'\(\)]{24}", ErrorMessage="invalid ObjectID format.")]
		public string GroupId { get; set; } = null;
		
		/// <summary>
		/// New name of the group.
		/// </summary>
		[Required]
		public string Name { get; set; } = null;
		
	}

    /// <summary>
    /// One action within a bulk favorite update.
    /// </summary>
    public class FavoriteUpdate
    {
        /// <summary>
        /// The group to be updated
        /// </summary>
        public string GroupId { get; set; } = null;
        /// <summary>
        /// The memberId to be modified
        /// </summary>
        public string MemberId { get; set; } = null;
        /// <summary>
        /// &#x60;Add&#x60; or &#x60;Remove&#x60;
        /// </summary>
        public FavoriteUpdateAction Action { get; set; } = default(FavoriteUpdateAction);

    }

	/// <summary>
	/// Bulk change request; Updates defaults to null, so an omitted list arrives as null rather
	/// than empty.
	/// </summary>
	public class UpdateFavoriteGroup
	{
		/// <summary>
		/// A sequence of favorite modification requests.
		/// </summary>
		public FavoriteUpdate[] Updates { get; set; } = null;
		
	}
}
