using UnityEngine;

public static class AchievementsController {
	// Hands the achievement to the platform's achievement service, when one is in the scene.
	public static void Unlock(Achievement achievement) {
		if (GameCenterController.Instance) {
			GameCenterController.Instance.ReportAchievement(achievement.ToString());
		}
	}
}
