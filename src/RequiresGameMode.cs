/*
 * Marks a GameObject with one game Mode value; it has no behaviour.
 */
using static Assets.Code.GameLogic.UI.Settings.Gameplay;
using UnityEngine;

public class RequiresGameMode : MonoBehaviour {
  public Mode Mode;
}
