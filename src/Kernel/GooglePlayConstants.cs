/*
 * Holds string constants for one leaderboard identifier and five achievement identifiers, kept in
 * a static class so they are read without an instance.
 */
namespace Kernel{
	public static class GooglePlayConstants {
		// Leaderboards
		public const string leaderboard_kernel_classic_leaderboard = "YOUR_CLASSIC_LEADERBOARD_ID";

		// Achievements
		public const string achievement_out_of_country = "YOUR_OUT_OF_COUNTRY_ACHIEVEMENT_ID";
		/// <summary>
		/// Being const, each value is copied into the code that reads it when that code is
		/// compiled.
		/// </summary>
		public const string achievement_its_a_goal = "YOUR_ITS_A_GOAL_ACHIEVEMENT_ID";
		public const string achievement_need_more_ammo = "YOUR_NEED_MORE_AMMO_ACHIEVEMENT_ID";
		public const string achievement_ambition = "YOUR_AMBITION_ACHIEVEMENT_ID";
		public const string achievement_first_three = "YOUR_FIRST_THREE_ACHIEVEMENT_ID";
	}
}
