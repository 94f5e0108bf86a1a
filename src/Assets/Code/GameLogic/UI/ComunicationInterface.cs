/*
 * Shows a four-way radial menu while G is held and reports the chosen direction through OnSelect
 * when G is released. On the press frame Update records the mouse position, and on each held frame
 * the offset from that point picks Center or one of the four arm sprites as CurrentSprite, whose
 * setter swaps sprite names to highlight it. Releasing fires OnSelect with the matching Selected
 * value unless the pointer stayed at the centre. All scaling uses unscaled time, so the menu
 * animates even when Time.timeScale is zero.
 */
using System;
using Assets.Code.UI;
using UnityEngine;


namespace Assets.Code.GameLogic.UI
{
    public class ComunicationInterface : MonoBehaviour
    {
        public enum Selected
        {
            Left,
            Right,
            Top,
            Bottom
        }

        /// <summary>
        /// Invoked once per release with the highlighted arm; Start adds a handler that logs each
        /// selection.
        /// </summary>
        public event Action<Selected> OnSelect;

        public Transform anchor;

        [SerializeField] private tk2dBaseSprite Center;
        [SerializeField] private tk2dBaseSprite Left;
        [SerializeField] private tk2dBaseSprite Up;
        [SerializeField] private tk2dBaseSprite Right;
        [SerializeField] private tk2dBaseSprite Down;

        private tk2dBaseSprite _currentSprite;

        /// <summary>
        /// Setting a different sprite strips "-h" from the old one's sprite name and appends it to
        /// the new one's, so only the current arm shows its highlighted variant; reassigning the
        /// same sprite changes nothing, which keeps the suffix from stacking.
        /// </summary>
        private tk2dBaseSprite CurrentSprite
        {
            get { return _currentSprite; }
            set
            {
                if (_currentSprite != value)
                {
                    if (_currentSprite != null)
                        _currentSprite.SetSprite(_currentSprite.CurrentSprite.name.Replace("-h", string.Empty));
                    if (value != null)
                        value.SetSprite(value.CurrentSprite.name + "-h");
                }
                _currentSprite = value;
            }
        }

        private void Start()
        {
            OnSelect += (selected) =>
            {
                Debug.Log(selected.ToString());
            };
        }


        /// <summary>
        /// G state of the previous frame, compared with the current state to detect press and
        /// release edges; it is updated at the end of Update.
        /// </summary>
        private bool Visible;
        private Vector2 _startMousePos;

        private void Update()
        {
            bool held = Input.GetKey(KeyCode.G);

            if (held != Visible)
            {
                if (held) //false to true
                {
                    _startMousePos = Input.mousePosition;
                }
                else //true to false 
                {
                    // On release the arm chosen on the last held frame is reported, and Center
                    // reports nothing.
                    if (_currentSprite != Center && OnSelect != null)
                    {
                        if (_currentSprite == Up)
                            OnSelect(Selected.Top);
                        if (_currentSprite == Left)
                            OnSelect(Selected.Left);
                        if (_currentSprite == Down)
                            OnSelect(Selected.Bottom);
                        if (_currentSprite == Right)
                            OnSelect(Selected.Right);
                    }
                }
            }

            if (held)
            {
                Vector2 diff = ((Vector2) Input.mousePosition) - _startMousePos;
                // Within 20 pixels of the press point the centre is chosen; e.g. an offset of (30,
                // 10) has length about 31.6, normalizes to about (0.95, 0.32), and picks Right
                // because x is positive and dominates.
                if (diff.magnitude < 20)
                    CurrentSprite = Center;
                else
                {
                    diff = diff.normalized;
    
                    // When |x| equals |y| exactly, no branch matches and the previous sprite stays
                    // selected.
                    if (diff.x < 0 && Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
                        CurrentSprite = Left;
                    if (diff.x > 0 && Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
                        CurrentSprite = Right;
                    if (diff.y > 0 && Mathf.Abs(diff.y) > Mathf.Abs(diff.x))
                        CurrentSprite = Up;
                    if (diff.y < 0 && Mathf.Abs(diff.y) > Mathf.Abs(diff.x))
                        CurrentSprite = Down;

                }

                // The current sprite grows toward full size and the others shrink toward 0.8, at 7
                // scale units per unscaled second.
                Center.transform.localScale = Vector3.MoveTowards(
                    Center.transform.localScale, (Center != CurrentSprite)
                        ? Vector3.one*0.8f
                        : Vector3.one, Time.unscaledDeltaTime*7);
                Left.transform.localScale = Vector3.MoveTowards(
                    Left.transform.localScale, (Left != CurrentSprite)
                        ? Vector3.one*0.8f
                        : Vector3.one, Time.unscaledDeltaTime*7);
                Up.transform.localScale = Vector3.MoveTowards(
                    Up.transform.localScale, (Up != CurrentSprite) ? Vector3.one*0.8f : Vector3.one,
                    Time.unscaledDeltaTime*7);
                Right.transform.localScale = Vector3.MoveTowards(
                    Right.transform.localScale, (Right != CurrentSprite)
                        ? Vector3.one*0.8f
                        : Vector3.one,
                    Time.unscaledDeltaTime*7);
                Down.transform.localScale = Vector3.MoveTowards(
                    Down.transform.localScale, (Down != CurrentSprite)
                        ? Vector3.one*0.8f
                        : Vector3.one,
                    Time.unscaledDeltaTime*7);
            }

            // The whole menu scales up to one while held and back to zero after release, which
            // hides it without deactivating it.
            anchor.transform.localScale = Vector3.MoveTowards(anchor.transform.localScale,
                !held ? Vector3.zero : Vector3.one, Time.unscaledDeltaTime*7);

            Visible = held;
        }
    }
}
