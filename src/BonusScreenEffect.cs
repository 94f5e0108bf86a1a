/*
 * Stretches the sliced sprite to the screen's pixel size, fades its colour to transparent white
 * over 0.75 s, then destroys its GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSlicedSprite))]
public class BonusScreenEffect : MonoBehaviour
{
    public tk2dSlicedSprite sprite;

    private void Start()
    {
        sprite = GetComponent<tk2dSlicedSprite>();
        sprite.dimensions = new Vector2(Screen.width, Screen.height);
        StartCoroutine(Ease._Colors(sprite.color, new Color(1,1,1,0), 0.75F, EaseType.InOut, delegate(Color c)
        {
            sprite.color = c;
        }, delegate
        {
            Destroy(gameObject);
        }));
    }
}
