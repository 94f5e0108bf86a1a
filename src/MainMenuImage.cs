/*
 * Runs a slideshow of child sprites. Each frame, every sprite's RGB eases toward Dark while the
 * middle panel is open and toward Light otherwise. Alpha moves toward 1 for the selected sprite
 * and toward 0 for all others. Every 7 seconds the selection advances and wraps to the first
 * sprite. Unscaled time keeps the slideshow running even when timeScale is 0.
 */
using System.Collections.Generic;
using Assets.Code.UI;
using UnityEngine;

public class MainMenuImage : MonoBehaviour {

    private tk2dCameraAnchor anchor;

	void Start ()
	{
	    Sprites = new List<SpriteRenderer>();
	    anchor = GetComponent<tk2dCameraAnchor>();
        Sprites.AddRange(GetComponentsInChildren<SpriteRenderer>());
	}

    public Color Dark;
    public Color Light;
    private float time;
    private int selected;
	void Update ()
	{ 
        bool panelOpened = Button.MiddlePanelOpened;
	    for (int i = 0; i < Sprites.Count; i++)
	    {
	        Color tmpColor = Sprites[i].color;

	        Color desireColor = Color.Lerp(tmpColor, panelOpened ? Dark : Light, Time.unscaledDeltaTime*4f);
            tmpColor.r = desireColor.r;
            tmpColor.g = desireColor.g;
            tmpColor.b = desireColor.b;

	        // At a rate of 4 per second, a full fade from 0 to 1 takes 0.25 seconds.
	        tmpColor.a = Mathf.MoveTowards(tmpColor.a, i == selected ? 1 : 0, Time.unscaledDeltaTime*4f);

	        Sprites[i].color = tmpColor;
	    }

	    time += Time.unscaledDeltaTime;
	    if (time > 7f)
	    {
	        time = 0f;
	        selected++;
	        if (selected >= Sprites.Count)
	        {
	            selected = 0;
	        }
	    }
	}

    private List<SpriteRenderer> Sprites;
}
