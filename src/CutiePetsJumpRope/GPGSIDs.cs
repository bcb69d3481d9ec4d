/*
 * Constant identifiers for game services: six achievement IDs, one leaderboard ID and the app
 * package name. Because these are const strings, their values are copied into each caller at
 * compile time, so changing one requires rebuilding every assembly that uses it.
 */
namespace CutiePetsJumpRope
{
	public static class GPGSIDs
	{
		public const string achievement_bunny_hops = "ACHIEVEMENT_ID_PLACEHOLDER_BUNNY_HOPS";
		public const string achievement_jump_guru = "ACHIEVEMENT_ID_PLACEHOLDER_JUMP_GURU";
		public const string achievement_jump_rope_pro = "ACHIEVEMENT_ID_PLACEHOLDER_JUMP_ROPE_PRO";
		public const string achievement_platypus_platypus_platypus = "ACHIEVEMENT_ID_PLACEHOLDER_PLATYPUS";
		public const string achievement_schoolyard_champion = "ACHIEVEMENT_ID_PLACEHOLDER_SCHOOLYARD_CHAMPION";
		public const string achievement_youre_hopless = "ACHIEVEMENT_ID_PLACEHOLDER_YOURE_HOPLESS";
		public const string leaderboard_sweatiest_plats = "LEADERBOARD_ID_PLACEHOLDER_SWEATIEST_PLATS";
		public const string package_name = "com.brinelor.cutiepets.jumprope";
	}
}
