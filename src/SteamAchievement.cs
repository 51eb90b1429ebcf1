/// <summary>
/// Lists achievement identifiers as enum members. They cover sponsor unlocks and maxed sponsors per
/// category and overall, full cosmetic unlock sets, all boosters active, viewer-count milestones,
/// maximum equipment upgrades, angering the streamer, and an all-achievements entry. Values count
/// up from zero in declaration order, so inserting a member shifts every later value.
/// </summary>
public enum SteamAchievement
{
	unlock_sponsor,
	max_sponsor,
	unlock_all_sponsors_fps,
	unlock_all_sponsors_moba,
	unlock_all_sponsors_survival,
	unlock_all_sponsors_fighting,
	unlock_all_sponsors_simulation,
	unlock_all_sponsors_irl,
	unlock_all_sponsors_all,
	max_all_sponsors_fps,
	max_all_sponsors_moba,
	max_all_sponsors_survival,
	max_all_sponsors_fighting,
	max_all_sponsors_simulation,
	max_all_sponsors_irl,
	max_all_sponsors_all,
	unlock_all_hair,
	unlock_all_eyes,
	unlock_all_pupils,
	unlock_all_outfits,
	unlock_all_accessories,
	unlock_all_face_features,
	all_boosters_active,
	viewers_100,
	viewers_1k,
	viewers_10k,
	viewers_100k,
	viewers_1m,
	viewers_100m,
	viewers_1b,
	viewers_10b,
	max_upgrade_equipment_monitor,
	max_upgrade_equipment_keyboard,
	max_upgrade_equipment_mouse,
	max_upgrade_equipment_microphone,
	max_upgrade_equipment_headset,
	max_upgrade_equipment_camera,
	anger_streamer,
	all_achievements
}
