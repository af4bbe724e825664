namespace Pelberia.VideoExpress.Model
{
#pragma warning disable CS1591
	/// <summary>
	/// Camera angle IDs by sport. IDs are unique across sports; 9 is not used in Baseball.
	/// </summary>
	public static class CameraAngles
	{
		/// <summary>
		/// Camera angles relevant to the Baseball domain.
		/// </summary>
		public static class Baseball
		{
			public const int Broadcast = 1;
			public const int OtherBroadcast = 2;
			public const int CF = 3;
			public const int LHPOpen = 4;
			public const int RHHOpen = 5;
			public const int RHPOpen = 6;
			public const int LHHOpen = 7;
			public const int HighHome = 8;
			public const int LowHome = 10;
		}

		/// <summary>
		/// Camera angles relevant to the Hockey domain.
		/// </summary>
		public static class Hockey
		{
			/// <summary>
			/// Hockey IDs start at 20 so they never overlap Baseball IDs.
			/// </summary>
			public const int Broadcast = 20;
			public const int OtherBroadcast = 21;
			public const int AllIce = 22;
			public const int Bench = 23;
			public const int BehindGoal1 = 24;
			public const int BehindGoal2 = 25;
			public const int NeutralZone = 26;
		}
	}
#pragma warning restore CS1591
}
