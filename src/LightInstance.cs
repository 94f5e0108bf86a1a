/*
 * Keeps the attached Light in step with graphics settings: applied at Start, re-applied on quality
 * or sunshaft changes, and unsubscribed on destroy. Quality 1 or below deactivates the object;
 * hard shadows need quality above 2 and SUNSHAFTS above 0.5.
 */
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

public class LightInstance : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
	    QualityCHange(Graphics.Quality);
	    Graphics.OnQualityChange += QualityCHange;
	    Graphics.OnChange += GraphicsOnOnChange;
	}

    private void GraphicsOnOnChange(Graphics.Setting setting, float f)
    {
        // Other settings are ignored.
        if (setting == Graphics.Setting.SUNSHAFTS)
            GetComponent<Light>().shadows = (Graphics.Quality > 2 && Graphics.Get(Graphics.Setting.SUNSHAFTS) > 0.5f) ? LightShadows.Hard : LightShadows.None;
    }

    private void QualityCHange(int quality)
    {
        gameObject.SetActive(quality > 1);
        GetComponent<Light>().shadows = (quality > 2 && Graphics.Get(Graphics.Setting.SUNSHAFTS) > 0.5f) ? LightShadows.Hard : LightShadows.None;
    }

	void OnDestroy ()
	{
	    Graphics.OnQualityChange -= QualityCHange;
	    Graphics.OnChange -= GraphicsOnOnChange;
	}
}
