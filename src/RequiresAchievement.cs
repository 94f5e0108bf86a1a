/*
 * Marks a GameObject with one Achievement value; it has no behaviour.
 */
using static SteamStatsAndAchievements;
using UnityEngine;

public class RequiresAchievement : MonoBehaviour {
  public Achievement Achievement;
}
