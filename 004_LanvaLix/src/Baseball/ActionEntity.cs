using LanvaLix.Sport;


namespace LanvaLix.Baseball
{
	/// <summary>
	/// Non at-bat action, such as a substitution, within a baseball event stream.
	/// </summary>
	public class ActionEntity: BaseballEntity
	{
		/// <summary>
		/// Gets or sets the type of the event.
		/// </summary>
		/// <value>
		/// The type of the event.
		/// </value>
		public ActionType Event { get; set; }

        /// <summary>
        /// Second classification of the action, kept beside Event.
        /// </summary>
        public ActionType2 Event2 { get; set; }

		/// <summary>
		/// Gets or sets the identifier of the player.
		/// </summary>
		/// <value>
		/// The identifier of the player.
		/// </value>
		public BaseballEventPlayer Player { get; set; }

        /// <summary>
        /// Incoming player when the action is a substitution; otherwise unset.
        /// </summary>
        public BaseballEventPlayer Substitution { get; set; }

		/// <summary>
		/// Gets or sets the ball count.
		/// </summary>
		/// <value>
		/// The count.
		/// </value>
		public int Pitch { get; set; }



    }
}
