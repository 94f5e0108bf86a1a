/*
 * Toggles the difficulty between Easy and Normal on click and shows its name in the text mesh on
 * the same object.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    public class DifficultyButton : MonoBehaviour
    {
        private void OnEnable()
        {
            // Sets the label and subscribes Click, which OnDisable removes.
            GetComponent<tk2dTextMesh>().text = Gameplay.Instance.Difficulty.ToString();
            GetComponent<tk2dUIItem>().OnClick += Click;
        }
        private void OnDisable()
        {
            GetComponent<tk2dUIItem>().OnClick -= Click;
        }

        private void Click()
        {
            // Only Easy goes to Normal; any other difficulty, such as Hard, goes to Easy. The
            // Difficulty setter also saves the value to PlayerPrefs.
            if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Easy)
            {
                Gameplay.Instance.Difficulty = Gameplay.Difficult.Normal;
            }
            else
            {
                Gameplay.Instance.Difficulty = Gameplay.Difficult.Easy;
            }

            GetComponent<tk2dTextMesh>().text = Gameplay.Instance.Difficulty.ToString();
        }
    }
}
