/// <summary>
/// Holds string identifiers for five achievements and one leaderboard as const fields; C# inlines
/// const values into the code that uses them, so that code must be recompiled when an identifier
/// changes.
/// </summary>
public static class GooglePlayConstants {
	public const string achievement_out_of_country = "YOUR_ACHIEVEMENT_OUT_OF_COUNTRY_ID";
	public const string achievement_its_a_goal = "YOUR_ACHIEVEMENT_ITS_A_GOAL_ID";
	public const string achievement_need_more_ammo = "YOUR_ACHIEVEMENT_NEED_MORE_AMMO_ID";
	public const string achievement_ambition = "YOUR_ACHIEVEMENT_AMBITION_ID";
	public const string achievement_first_three = "YOUR_ACHIEVEMENT_FIRST_THREE_ID";
	public const string leaderboard_kernel_classic_leaderboard = "YOUR_LEADERBOARD_KERNEL_CLASSIC_ID";
}
