using Pelberia.Data;

namespace Pelberia.Editor.Services.Sport
{
    /// <summary>
    /// Creates instances of <see cref="ISportsContent"/> based on user selected sport
    /// </summary>
    public class SportsContentProviderFactory
    {
        /// <summary>
        /// Gets a <see cref="ISportsContent"/> instance based on the default sport of the current user.
        /// </summary>
        /// <returns>An instance of <see cref="ISportsContent"/></returns>
        public static ISportsContent Get(IUserContext user)
        {
            // Unlike the other factories, this throws when the user has no default sport.
            switch (user.Current.DefaultSport.Name)
            {
                case "Basketball":
                    return new BasketballSportsContentProvider();
                case "Baseball":
                    return new BaseballSportsContentProvider();
                case "Softball":
                    return new SoftballSportsContentProvider();
                case "Hockey":
                    return new HockeySportsContentProvider();
                case "Football":
                    return new FootballSportsContentProvider();
                default:
                    // Unknown sports get a generic provider carrying the sport name.
                    return new GenericSportsContentProvider(user.Current.DefaultSport.Name);
            }
        }
    }
}
