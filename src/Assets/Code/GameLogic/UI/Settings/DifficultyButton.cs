using UnityEngine;
using Assets.Code.Libaries.Generic;

namespace Assets.Code.GameLogic.UI.Settings
{
    /// <summary>
    /// Toggles difficulty between Easy and Normal; any other value goes to Easy on click.
    /// </summary>
    public class DifficultyButton : MonoBehaviour
    {
        private void OnEnable()
        {
            // Sets the label and subscribes Click, which OnDisable removes.
            GetComponent<tk2dTextMesh>().text = JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty.ToString();
            GetComponent<tk2dUIItem>().OnClick += Click;
        }
        private void OnDisable()
        {
            GetComponent<tk2dUIItem>().OnClick -= Click;
        }

        private void Click()
        {
            if (JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty == Gameplay.Difficult.Easy)
            {
                JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty = Gameplay.Difficult.Normal;
            }
            else
            {
                JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty = Gameplay.Difficult.Easy;
            }

            GetComponent<tk2dTextMesh>().text = JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty.ToString();
        }
    }
}
