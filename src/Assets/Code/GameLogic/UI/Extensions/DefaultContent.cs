/*
 * Starts with the single-player content shown and the multiplayer content hidden. It then shrinks
 * to nothing while Button.MiddlePanel is active and grows back otherwise.
 */
using Assets.Code.UI;
using UnityEngine;


namespace Assets.Code.GameLogic.UI.Extensions
{
    public class DefaultContent : MonoBehaviour
    {
        public GameObject SinglePlayer;
        public GameObject MultiPlayer;

        private void Start()
        {
            MultiPlayer.SetActive(false);
            SinglePlayer.SetActive(true);
        }

        private void Update()
        {
            // At 3 units per unscaled second, a full change between 0 and 1 takes about a third of
            // a second.
            if (Button.MiddlePanel != null && Button.MiddlePanel.gameObject.activeSelf)
                transform.localScale = Vector3.MoveTowards(transform.localScale, 
                    Vector3.zero, Time.unscaledDeltaTime * 3);
            else transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, Time.unscaledDeltaTime * 3);
        }
    }
}
