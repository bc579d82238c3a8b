/*
 * Mission group ids, where the values 1 and 8 are unassigned; TimeLimit is 2 and Consumption is
 * 13.
 */
namespace Mission
{
	public enum MissionGroupType
	{
		None = 0,
		TimeLimit = 2,
		LightMission,
		DarkMission,
		DailyMission,
		MenuGuide,
		CharacterGallery,
		TrainingPVE = 9,
		BoardGameDaily,
		GuildJoin,
		FeatureUnlock,
		Consumption
	}
}
