/*
 * A single scene instance, registered in Awake, that spawns one-shot feedback: floating BonusLabel
 * texts cloned from a template, and full-screen BonusScreenEffect overlays. Each clone is
 * configured before SetActive(true), because both components read their settings in Start.
 */
using Assets.Code;
using Assets.Code.Generic;
using Assets.Code.UI;
using UnityEngine;

public class BonusROOT : MonoBehaviour
{
    [SerializeField]
    private BonusLabel Label;
    [SerializeField]
    private BonusScreenEffect Blood;
    [SerializeField]
    private BonusScreenEffect Danger;

    public static BonusROOT Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Show(Color color, string Text)
    {
        BonusLabel label = ((GameObject)Instantiate(Label.gameObject, Label.transform.position, Quaternion.identity)).GetComponent<BonusLabel>();
        label.Color = color;
        label.Text = Text;
        label.gameObject.SetActive(true);
    }
    public void ShowBlood()
    {
        BonusScreenEffect effect = ((GameObject)Instantiate(Blood.gameObject)).GetComponent<BonusScreenEffect>();
        effect.transform.parent = Blood.transform.parent;
        effect.transform.position = Blood.transform.position;
        effect.gameObject.SetActive(true);
    }
    
    public void ShowDanger(float alpha)
    {
        BonusScreenEffect effect = ((GameObject)Instantiate(Danger.gameObject)).GetComponent<BonusScreenEffect>();
        effect.transform.parent = Blood.transform.parent;
        effect.transform.position = Blood.transform.position;
        // This alpha is the starting opacity that BonusScreenEffect fades from.
        effect.sprite.color = new Color(1, 1, 1, alpha);
        effect.gameObject.SetActive(true);
    }

    public void Show(Color color, string Text, Vector3 pos, float time, float scale)
    {
        var label = Instantiate(Label.gameObject).GetComponent<BonusLabel>();
        label.Color = color;
        label.Time = time;
        label.Text = Text;
        label.Scale = scale;
        label.Target = pos;
        label.gameObject.SetActive(true);
    }

    public void Show(Color color, string text, ActiveThing attacker, bool outwards = false, float scale = 1)
    {
        if (Camera.main != null)
        {
            if (Monosingleton<UICamera>.Exists)
            {
                // Projects the attacker's world position through the main camera into screen space
                // and back out through the UI camera, so the label sits over the attacker on the
                // UI layer. Vector2 drops z, which is then taken from the template.
                Vector2 screemPos = UICamera.Instance.Camera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(attacker.transform.position));
                var label = ((GameObject) Instantiate(Label.gameObject,
                    outwards ? Vector3.zero : new Vector3(screemPos.x, screemPos.y, Label.transform.position.z),
                    Quaternion.identity)).GetComponent<BonusLabel>();
                label.Scale = scale;
                label.Color = color;
                label.Text = text;
                label.gameObject.SetActive(true);
                // Outward labels spawn at the origin and fly to the attacker. Otherwise Target
                // keeps its default of zero, so the label flies from the attacker toward the
                // origin.
                if (outwards)
                {
                    label.Target = screemPos;
                }
            }
            else
            {
                // Without a UI camera or a main camera, the label falls back to the template's
                // position.
                Show(color, text);
            }
        }
        else
        {
            Show(color, text);
        }
    }
}
