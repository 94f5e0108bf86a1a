/*
 * A three-column menu of tk2d text buttons, where a Left or Middle button with a NextAnchor opens
 * a panel in the next column. Static MiddlePanel and RightPanel are shared by every button and
 * hold the one open panel per column. Show claims an empty slot and grows the panel; Hide frees
 * the slot, shrinks the panel and then deactivates it. Under ExecuteInEditMode, the edit-time
 * branches copy the GameObject's name into the text, fit the BoxCollider to the renderers and pick
 * NextAnchor. At runtime, hover from tk2dUIItem or the arrow keys fades and grows the text, and "
 * >" marks a button whose panel is open.
 */
using System.Collections.Generic;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

namespace Assets.Code.UI
{
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(tk2dTextMesh))]
    [ExecuteInEditMode]
    [RequireComponent(typeof(tk2dUIItem))]
    public class Button : MonoBehaviour
    {
        /// <summary>
        /// The panel open in the middle column, shared by all buttons and null when none is open.
        /// Show fills it only while it is empty and Hide clears it, so at most one middle panel is
        /// tracked at a time.
        /// </summary>
        public static tk2dCameraAnchor MiddlePanel;
        /// <summary>
        /// The same rule for the right column, which only Middle buttons open.
        /// </summary>
        public static tk2dCameraAnchor RightPanel;

        public Position Pos;
        private Button UpButton;
        private Button DownButton;
        // ReSharper disable once InconsistentNaming
        public bool isFirstButton;
        /// <summary>
        /// The panel this button toggles. In edit mode, OnEnable takes it from the first child's
        /// camera anchor.
        /// </summary>
        public tk2dCameraAnchor NextAnchor;

        public static bool MiddlePanelOpened => MiddlePanel != null;

        /// <summary>
        /// True when this button's panel occupies the slot of the column to its right: MiddlePanel
        /// for Left buttons and RightPanel for Middle ones. Right buttons always read false.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                var ret = false;
                switch (Pos)
                {
                        case Position.Left:
                        if (MiddlePanel == NextAnchor)
                            ret = true;
                        break;
                        case Position.Middle:
                        if (RightPanel == NextAnchor)
                            ret = true;
                        break;
                }
                return ret;
            }
        }

        public bool AutoCollider = true;

        [SerializeField]
        private float colliderScale = 1;
        [HideInInspector]
        [SerializeField]
        private tk2dTextMesh _textMesh;
        [SerializeField]
        private List<Renderer> _additiveRenderers;

        private Bounds bounds;

        private void Update()
        {
            if (!Application.isPlaying)
            {
                _textMesh.text = name;
                if (AutoCollider)
                {
                    bounds = GetComponent<Renderer>().bounds;
                    if (_additiveRenderers != null)
                    {
                        foreach (var additiveRenderer in _additiveRenderers)
                        {
                            bounds.Encapsulate(additiveRenderer.bounds);
                        }
                    }
                    // Pads the combined renderer bounds by one unit in depth and by colliderScale
                    // on every axis; for example, size (4,1,0) with scale 1 gives (5,2,2). The
                    // center is stored relative to the object's world position.
                    GetComponent<BoxCollider>().size = bounds.size+Vector3.forward+Vector3.one*colliderScale;
                    GetComponent<BoxCollider>().center = bounds.center - transform.position;
                }
                return;
            }

            // Unscaled time keeps the hover fade and the 15 % grow running while Time.timeScale is
            // zero. Colour moves at twice the frame time, and scale moves at one unit per second
            // toward its target.
            _textMesh.color = Color.Lerp(_textMesh.color, !_hover ? Color.gray : Color.white, Time.unscaledDeltaTime*2);
            _textMesh.scale = Vector3.MoveTowards(_textMesh.scale, !_hover ? _defaultScale : _defaultScale*1.15f, Time.unscaledDeltaTime);

            if (NextAnchor != null)
            {
                // The " >" suffix follows IsOpened every frame and is added at most once.
                if (IsOpened)
                {
                    if (!_textMesh.text.EndsWith(" >"))
                        _textMesh.text += " >";
                }
                else
                {
                    if (_textMesh.text.EndsWith(" >"))
                        _textMesh.text = _textMesh.text.Replace(" >", string.Empty);
                }
            }


            // With a controller on, the arrow keys move hover to the neighbouring sibling. Nothing
            // happens at either end of the row or when the neighbour has no Button.
            if (Gameplay.Instance.ControllerOn && _hover)
            {
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    if (transform.GetSiblingIndex() == transform.parent.childCount - 1)
                    {
                        Debug.Log("1");
                        return;
                    }
                    var nextSibling = transform.parent.GetChild(transform.GetSiblingIndex() + 1);
                    if (nextSibling != null)
                    {
                        var button = nextSibling.GetComponent<Button>();
                        Debug.Log("3");
                        if (button != null)
                        {
                            OnHoverOff();
                            button.OnHoverOn();
                        }
                    }
                    else
                    {
                        Debug.Log("2");
                    }
                }
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    if (transform.GetSiblingIndex() == 0)
                        return;
                    var prevSibling = transform.parent.GetChild(transform.GetSiblingIndex() - 1);
                    if (prevSibling != null)
                    {
                        var button = prevSibling.GetComponent<Button>();
                        if (button != null)
                        {
                            OnHoverOff();
                            button.OnHoverOn();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the first button hover when a controller turns on, so arrow navigation has a
        /// starting point; turning it off leaves hover as it is.
        /// </summary>
        private void HandleControllerChange(bool controllerOn)
        {
            if (controllerOn && isFirstButton)
            {
                OnHoverOn();
            }
        }

        /// <summary>
        /// At runtime, applies the current controller state at once and then subscribes; OnDisable
        /// removes the handler so a disabled button ignores changes.
        /// </summary>
        private void OnEnable()
        {
            if (Application.isPlaying)
            {
                HandleControllerChange(Gameplay.Instance.ControllerOn);
                Gameplay.Instance.OnControllerChange += HandleControllerChange;
            }
            _textMesh = GetComponent<tk2dTextMesh>();
            GetComponent<tk2dUIItem>().isHoverEnabled = true;
            if (!Application.isPlaying)
            {
                // Edit mode only: the first child's anchor becomes NextAnchor and is placed at the
                // screen centre for a Left button, or 85 % across for a Middle one.
                if (transform.childCount > 0)
                {
                    NextAnchor = transform.GetChild(0).GetComponent<tk2dCameraAnchor>();
                }
                switch (Pos)
                {
                    case Position.Left:
                        if (NextAnchor != null)
                        {
                            NextAnchor.AnchorViewPort = new Vector2(0.5f, 0.5f);
                        }
                        break;
                    case Position.Middle:
                        if (NextAnchor != null)
                        {
                            NextAnchor.AnchorViewPort = new Vector2(0.85f, 0.5f);
                        }
                        break;
                }
                // Multiplying a Color by 0.5 scales all four channels, giving grey at half alpha.
                _textMesh.color = Color.white * 0.5f;
            }
        }

        private void OnDisable()
        {
            if (Application.isPlaying)
            {
                Gameplay.Instance.OnControllerChange -= HandleControllerChange;
            }
        }

        private tk2dTextMesh _tk2DTextMesh;
        private bool _hover;

        private void Awake()
        {
        }
        private Vector3 _defaultScale;
        private Vector3 _defaultPosition;
        private void Start()
        {
            // _defaultScale is captured once here and is the base that hover scaling returns to.
            _tk2DTextMesh = GetComponent<tk2dTextMesh>();
            _defaultScale = _tk2DTextMesh.scale;
            _defaultPosition = transform.localPosition;
            GetComponent<tk2dUIItem>().OnClick += OpenNext;
            GetComponent<tk2dUIItem>().OnHoverOver += OnHoverOn;
            GetComponent<tk2dUIItem>().OnHoverOut += OnHoverOff;
            // A Left button deactivates its own panel and the panels of active Buttons beneath it
            // (GetComponentsInChildren includes this object), so the menu starts closed.
            if (Pos == Position.Left)
            {
                var buttons = GetComponentsInChildren<Button>();
                foreach (var button in buttons)
                {
                    if (button.NextAnchor != null)
                    {
                        button.NextAnchor.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void OnHoverOn()
        {
            _hover = true;
        }

        private void OnHoverOff()
        {
            _hover = false;
        }

        /// <summary>
        /// The click handler. It first hides any other panel blocking this one, then toggles:
        /// opening shows NextAnchor and closes its children's panels so the new panel starts
        /// collapsed, while clicking an open button hides its panel.
        /// </summary>
        private void OpenNext()
        {
            if (NextAnchor != null)
            {
                switch (Pos)
                {
                    // A Left click also always drops the right panel, because that panel belongs
                    // to the middle column being replaced or toggled.
                    case Position.Left:
                        if (MiddlePanel != NextAnchor)
                            Hide(MiddlePanel, Position.Left);
                        if (RightPanel != null)
                            Hide(RightPanel, Position.Middle);
                        break;
                    case Position.Middle:
                        if (RightPanel != NextAnchor)
                            Hide(RightPanel, Position.Middle);
                        break;
                }

                if (!IsOpened)
                {
                    Show(NextAnchor, Pos);
                    var childButtons = NextAnchor.GetComponentsInChildren<Button>();
                    foreach (var childButton in childButtons)
                    {
                        if (childButton.NextAnchor != null)
                            Hide(childButton.NextAnchor, childButton.Pos);
                    }
                }
                else
                {
                    Hide(NextAnchor, Pos);
                }
            }
        }

        /// <summary>
        /// Releases the column slot only if p is its current occupant, then shrinks p. A running
        /// Show ease is stopped first so the two eases do not fight. An object inactive in the
        /// hierarchy cannot start a coroutine, so it is zeroed and deactivated at once instead.
        /// </summary>
        public static void Hide(tk2dCameraAnchor p, Position pos)
        {
            if (pos == Position.Left && MiddlePanel == p)
            {
                MiddlePanel = null;
            }
            if (pos == Position.Middle && RightPanel == p)
            {
                RightPanel = null;
            }
            if (p == null) return;
            p.StopAllCoroutines();
            if (p.gameObject.activeInHierarchy)
            p.StartCoroutine(Ease._Vector3(p.transform.localScale, Vector3.zero, 0.5f, EaseType.InOut,
                delegate(Vector3 scale)
                {
                    p.transform.localScale = scale;
                }, delegate
                {
                    p.gameObject.SetActive(false);
                }));
            else
            {
                p.transform.localScale = Vector3.zero;
                p.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Claims the column slot only when it is empty; otherwise it returns without showing
        /// anything, so callers must hide the occupant first, as OpenNext does. Right is never
        /// accepted. The panel is activated before its 0.5 s grow from zero because a coroutine
        /// needs an active object.
        /// </summary>
        public static void Show(tk2dCameraAnchor p, Position pos)
        {
            if (pos == Position.Left && MiddlePanel == null)
            {
                MiddlePanel = p;
            }
            else if (pos == Position.Middle && RightPanel == null)
            {
                RightPanel = p;
            }
            else return;
            p.StopAllCoroutines();
            p.gameObject.transform.localScale = Vector3.zero;
            p.gameObject.SetActive(true);
            p.StartCoroutine(Ease._Vector3(p.transform.localScale, Vector3.one, 0.5f, EaseType.InOut, delegate (Vector3 scale)
            {
                p.transform.localScale = scale;
            }, delegate
            {
                p.gameObject.SetActive(true);
            }));
        }

        /// <summary>
        /// An instant close with no easing: both panels are zeroed and deactivated, and their slots
        /// are cleared.
        /// </summary>
        public static void CloseAll()
        {
            if (MiddlePanel != null)
            {
                MiddlePanel.transform.localScale = Vector3.zero;
                MiddlePanel.gameObject.SetActive(false);
                MiddlePanel = null;
            }
            if (RightPanel != null)
            {
                RightPanel.transform.localScale = Vector3.zero;
                RightPanel.gameObject.SetActive(false);
                RightPanel = null;
            }
        }

        /// <summary>
        /// The column a button sits in; only Left and Middle have panels to open.
        /// </summary>
        public enum Position
        {
            Left,
            Middle,
            Right
        }
    }
}
