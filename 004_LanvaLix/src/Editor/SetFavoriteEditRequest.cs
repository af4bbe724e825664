/*
 * Batch of favorite changes, each naming an edit and whether the favorite is set.
 */
namespace LanvaLix.Editor {

    public class SetFavoriteEditRequest {
        public FavoriteEdit[] Favorites { get; set; }
        
    }

    public class FavoriteEdit {
        public string EditId { get; set; }

        public bool IsSet { get; set; }
    }

}
