/*
 * Keeps two static balances, Amount and SurvivalAmount, and shows them on the one registered
 * PlayerCurrency. SurvivalAmount is read lazily from PlayerPrefs and written back when set; Amount
 * is not stored here. When either setter receives a new value and an instance exists, it switches
 * the icon, spawns a floating +n or -n popup from a template and rewrites the main label. Update
 * holds debug key chords.
 */
using Assets.Code;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

public class PlayerCurrency : MonoBehaviour
{
    /// <summary>
    /// -1 marks the survival balance as not yet loaded from PlayerPrefs.
    /// </summary>
    private static float _survivalAmount = -1;
    [SerializeField]
    private tk2dTextMesh label;
    [SerializeField]
    private tk2dTextMesh Plus;
    [SerializeField]
    private tk2dTextMesh Minus;

    private static float _amount;
    private static bool _usedCheat;

    public tk2dSprite sprite;


    public static bool UsedCheat
    {
        get { return false; }
        set { }
    }
    public static float SurvivalAmount
    {
        get
        {
            // The balance is loaded on first read. The -0.5 test catches the -1 sentinel, and the
            // stored value is clamped to 0..9999999.
            if (_survivalAmount < -0.5f)
            {
                _survivalAmount = Mathf.Clamp(PlayerPrefs.GetFloat("_survivalPoints", 0), 0, 9999999f);
            }
            return _survivalAmount;
        }
        set
        {
            // An unchanged value does nothing; otherwise the new value is kept in _survivalAmount
            // below, even when no instance exists.
            if (_survivalAmount != value)
            {
                if (Instance != null)
                {
                    Instance.sprite.SetSprite("currency2");
                    // The change is taken between truncated values. For example, 10.7 to 11.2
                    // gives 11 - 10 = 1 and shows "+1", while 10.2 to 10.9 gives 0, so no popup
                    // appears and the main label keeps its old text.
                    var change = (int) value - (int) _survivalAmount;
                    if (change != 0)
                    {
                        var lab = Instantiate(change <= 0 ? Instance.Minus.gameObject : Instance.Plus.gameObject)
                            .GetComponent<tk2dTextMesh>();
                        // Negative changes already print their minus sign, so only gains get a "+"
                        // prefix; losses use the Minus template.
                        lab.text = (change <= 0 ? string.Empty : "+") + change;
                        lab.transform.parent = Instance.transform;
                        lab.transform.localPosition = change <= 0
                            ? Instance.Minus.transform.localPosition
                            : Instance.Plus.transform.localPosition;
                        lab.gameObject.SetActive(true);
                        // The popup rises two units and shrinks to zero over 0.75 s, and the
                        // shrink's completion callback destroys it.
                        lab.StartCoroutine(Ease._Vector3(lab.transform.localPosition,
                            lab.transform.localPosition + Vector3.up*2, 0.75f, EaseType.InOut,
                            delegate(Vector3 position)
                            {
                                lab.transform.localPosition = position;
                            }));
                        lab.StartCoroutine(Ease._Vector3(lab.transform.localScale, Vector3.zero, 0.75f, EaseType.InOut,
                            delegate(Vector3 scale)
                            {
                                lab.transform.localScale = scale;
                            }, delegate { Destroy(lab.gameObject); }));
                        Instance.label.text = string.Empty + (int) value +
                                              (!UsedCheat ? string.Empty : "\nCheated");
                    }
                }

                if (!UsedCheat)
                {
                    // Only this setter writes to PlayerPrefs; Amount's setter persists nothing.
                    PlayerPrefs.SetFloat("_survivalPoints", value);
                    PlayerPrefs.Save();
                }
                _survivalAmount = value;
            }
        }
    }

    public static float Amount
    {
        get
        {
            return _amount;
        }
        set
        {
            // The same popup and label logic as SurvivalAmount, but with the "currency" icon.
            if (_amount != value)
            {
                if (Instance != null)
                {
                    Instance.sprite.SetSprite("currency");
                    var change = (int)value - (int)_amount;
                    if (change != 0)
                    {
                        var lab = Instantiate(change <= 0 ? Instance.Minus.gameObject : Instance.Plus.gameObject).GetComponent<tk2dTextMesh>();
                        lab.text = (change <= 0 ? string.Empty : "+") + change;
                        lab.transform.parent = Instance.transform;
                        lab.transform.localPosition = change <= 0
                            ? Instance.Minus.transform.localPosition
                            : Instance.Plus.transform.localPosition;
                        lab.gameObject.SetActive(true);
                        lab.StartCoroutine(Ease._Vector3(lab.transform.localPosition, lab.transform.localPosition + Vector3.up * 2, 0.75f, EaseType.InOut,
                            delegate(Vector3 position)
                            {
                                lab.transform.localPosition = position;
                            }));
                        lab.StartCoroutine(Ease._Vector3(lab.transform.localScale, Vector3.zero, 0.75f, EaseType.InOut,
                            delegate(Vector3 scale)
                            {
                                lab.transform.localScale = scale;
                            }, delegate { Destroy(lab.gameObject); }));
                        Instance.label.text = string.Empty + (int) value +
                                              (!UsedCheat ? string.Empty : "\nCheated");
                    }
                }
                _amount = value;
            }
        }
    }

    public static PlayerCurrency Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Gameplay.Instance must already exist here. The label starts on Amount and switches to the
    /// survival icon and balance in Survival mode.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        label.text = string.Empty + (int)Amount;
        if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
        {
            Instance.sprite.SetSprite("currency2");
            label.text = string.Empty + (int)SurvivalAmount;
        }
    }

    private void Update()
    {
        // A debug chord: while D and X are held, it deals damage equal to 110 % of the current
        // creature's health every frame. The bare entity test treats a destroyed Unity object as
        // null.
        if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.X) && PlayerController.Instance != null)
        {
            var entity = PlayerController.Instance.CurrentLivingEntity;
            if (entity)
            {
                entity.TakeDamage(entity.Health*1.1f, entity, LivingEntity.DamageType.Normal);
            }
            UsedCheat = true;
        }
        if (Input.GetKey(KeyCode.L) && Input.GetKey(KeyCode.I))
        {
            UsedCheat = true;
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
            {
                SurvivalAmount++;
                return;
            }
            Amount++;
        }
    }
}
