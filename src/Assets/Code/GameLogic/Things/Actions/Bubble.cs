/*
 * Shows a temporary camera-facing text bubble. Setting Text truncates the string and resizes the
 * sliced background, and each LateUpdate counts TimeLeft down to destruction while drifting the
 * bubble upward.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Actions
{
    [ExecuteInEditMode]
    public class Bubble : MonoBehaviour
    {
        [SerializeField]
        private tk2dTextMesh text;
        [SerializeField]
        private tk2dSlicedSprite SlicedSprite;
        public string Text
        {
            get
            {
                return text.text;
            }
            set
            {
                var shown = value;
                
                // Anything of 29 characters or more is cut to 29 plus "...", so 32 characters at
                // most.
                if(shown.Length >= 29)
                {
                    shown = value.Substring(0,29) + "...";
                }
                
                text.text = shown;
                // Lerp clamps its t, so width runs from 1 at 3 characters to 4 at 10 or more; 6
                // characters give 1 + 3 × 3/7 ≈ 2.29. Integer division steps the height: 1 below
                // 10 characters, about 1.33 up to 19, about 1.67 up to 29, and 2 beyond.
                var width = Mathf.Lerp(1, 4, ((float)shown.Length - 3) / 7);
                var height = Mathf.Lerp(1, 2f, (shown.Length / 10) / 3f);
                SlicedSprite.scale = new Vector3(width, height);
            }
        }

        public Vector3 velocity;

        public float TimeLeft = 5;

        void LateUpdate()
        {
            // Lifetime uses unscaled time, so bubbles still expire while the game's time scale is
            // zero.
            TimeLeft -= Time.unscaledDeltaTime;
            if (TimeLeft <= 0)
            {
                Destroy(gameObject);
            }

            UpdateTransform();
        }

        private void UpdateTransform()
        {
            if (Camera.main != null)
            {
                transform.localPosition += velocity * Time.deltaTime * 0.3f;
                velocity = Vector3.Lerp(velocity, Vector3.up, Time.deltaTime * 3);
                transform.LookAt(Camera.main.transform, Vector3.up);
                // Scale eases toward 0.25 up close and levels off at 0.5 from half a unit away.
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * Mathf.Clamp(0.5f + Vector3.Distance(transform.position, Camera.main.transform.position), 0.5f, 1.0f) * 0.5f, Time.deltaTime * 4);
            }
        }
    }
}
