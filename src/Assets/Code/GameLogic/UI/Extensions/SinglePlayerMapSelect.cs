/*
 * Marks one single-player map entry as the chosen map and keeps its look in step with that choice.
 * The choice lives in the shared static NewGameClick.SinglePlayerScenename, which is set in Start
 * when IsDefault is ticked and again on every click. Each frame the entry compares that name with
 * its own to swap its sprites and scale itself. In Halloween mode a "-halloween" suffix is added,
 * so "Alpha map" becomes "Alpha map-halloween".
 */
using UnityEngine;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Scenarios.Tutorial;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class SinglePlayerMapSelect : MonoBehaviour
    {

        public SpriteRenderer Selected;
        public SpriteRenderer Unselected;
        public GameObject Lock;

        public bool IsDefault = false;

        tk2dUIItem item;

        public bool CannotBeStartedWithoutTut = false;
        public string SceneName = "Alpha map";

        // Use this for initialization
        void Start()
        {
            if (IsDefault)
            {
                NewGameClick.SinglePlayerScenename = SceneName + (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween ? "-halloween" : string.Empty);
            }
            item = GetComponent<tk2dUIItem>();

            if (CannotBeStartedWithoutTut)
            {
                // Only entries flagged as needing the tutorial are locked here, but the lock icon
                // below follows the item's enabled state whatever the reason.
                item.enabled = TutorialState.Completed;
            }

            if (Lock != null)
            {
                Lock.gameObject.SetActive(!item.enabled);
            }
            item.OnClick += () =>
            {
                NewGameClick.SinglePlayerScenename = SceneName + (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween ? "-halloween" : string.Empty);
            };
        }

        void Update()
        {
            // Must build the name the same way as Start and the click handler, or the chosen entry
            // never shows as selected.
            bool selected = NewGameClick.SinglePlayerScenename == SceneName+(Gameplay.Instance.GameMode == Gameplay.Mode.Halloween ? "-halloween" : string.Empty);
            this.Selected.gameObject.SetActive(selected);
            this.Unselected.gameObject.SetActive(!selected);
            // Scale eases toward 1 when selected and 0.85 otherwise, at 3 units per second of
            // unscaled time, so it keeps moving even when the time scale is zero.
            transform.localScale = Vector3.MoveTowards(transform.localScale, selected ? Vector3.one : Vector3.one * 0.85f, Time.unscaledDeltaTime * 3f);
        }

    }

}
