/*
 * A floating text label. Once started, it eases its position toward Target and its scale to zero
 * over 0.75 s plus Time, and destroys itself when the shrink finishes. The Color and Text setters
 * also push their values into the tk2d mesh.
 */
using UnityEngine;

public class BonusLabel : MonoBehaviour
{
    public tk2dTextMesh Mesh;
    private string _text;
    private float _size;
    private Color _color;

    private void Start()
    {
        StartCoroutine(Ease._Vector3(transform.position, Target, 0.75F + Time, EaseType.InOut, delegate(Vector3 position)
        {
            transform.position = position;
        }));
        StartCoroutine(Ease._Vector3(transform.localScale, Vector3.zero, 0.75F + Time, EaseType.InOut, delegate(Vector3 scale)
        {
            transform.localScale = scale;
        }, delegate
        {
            Destroy(gameObject);
        }));
    }

    public Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            _color = value;
            Mesh.color = value;
        }
    }

    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
            Mesh.text = value;
        }
    }

    public float Scale
    {
        set
        {
            // Multiplies rather than replaces, so setting 2 twice makes the mesh four times its
            // current scale.
            Mesh.scale *= value;
        }
    }

    public float Time
    {
        get;
        set;
    }

    public Vector3 Target
    {
        get;
        set;
    }
}
