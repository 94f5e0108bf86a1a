using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    /// <summary>
    /// Survival prompt telling the player what Q does now: lay eggs, call or park the babies, or
    /// mate.
    /// </summary>
    public class MyQuest : MonoBehaviour
    {
        public enum SurvivalQuestState
        {
            None,
            LayEggs,
            Babies,
            Love
        }

        /// <summary>
        /// Seconds the lay-eggs delay is set to on each egg; laying needs it below 1, so eggs
        /// come at least one second apart.
        /// </summary>
        private const float LayEggsDelay = 2f;

        public static MyQuest Instance;

        public GameObject Panel;

        public tk2dTextMesh Label;

        public SurvivalQuestState _currentState;

        /// <summary>
        /// Counts down in seconds; PlayerController lays an egg only while it is below 1.
        /// </summary>
        public float _layEggsDelay;

        private int _lastEggsInside;

        private void Awake()
        {
            Instance = this;
        }

        public void SetState(SurvivalQuestState state)
        {
            _currentState = state;
            Panel.SetActive(state != SurvivalQuestState.None);
            if (state == SurvivalQuestState.LayEggs)
            {
                // A fresh prompt holds laying back for a second, so it is seen before Q works.
                _layEggsDelay = LayEggsDelay;
            }
            Refresh();
        }

        private void Update()
        {
            _layEggsDelay -= Time.deltaTime;

            LivingEntity l = PlayerController.Instance != null ? PlayerController.Instance.CurrentLivingEntity : null;
            if (l != null)
            {
                // Each egg laid restarts the delay.
                if (l.EggsInside < _lastEggsInside)
                {
                    _layEggsDelay = LayEggsDelay;
                }
                _lastEggsInside = l.EggsInside;
            }
            Refresh();
        }

        private void Refresh()
        {
            LivingEntity l = PlayerController.Instance != null ? PlayerController.Instance.CurrentLivingEntity : null;
            switch (_currentState)
            {
                case SurvivalQuestState.LayEggs:
                    var what = l != null && l.SpawnType == LivingEntity.SurvivalSpawnType.LiveBirth ? "give birth" : "lay an egg";
                    Label.text = "Press Q to " + what + " (" + (l != null ? l.EggsInside : 0) + " left)";
                    break;
                case SurvivalQuestState.Babies:
                    // Q flips the family between following and staying.
                    Label.text = l != null && l.StayAtHome ? "Press Q: babies follow you" : "Press Q: babies stay here";
                    break;
                case SurvivalQuestState.Love:
                    Label.text = "Hold Q to mate";
                    break;
                default:
                    Label.text = string.Empty;
                    break;
            }
        }
    }
}
