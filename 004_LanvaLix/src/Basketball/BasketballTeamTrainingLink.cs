/*
 * Training link shown to teams and scoped by league, conference and division references, with a
 * title, link text, height, order and visibility flag.
 */
namespace LanvaLix.Basketball {

    public class BasketballTeamTrainingLink : ApiEntity {
        public MonikerRef League { get; set; }
        public MonikerRef Conference { get; set; }
        public MonikerRef Division { get; set; }
        public string Title { get; set; }
        public string Link { get; set; }
        public int Height { get; set; }
        public int Order { get; set; }

        public bool IsVisible { get; set; }
    }

}
