/*
 * Opens the configured url with Application.OpenURL when OnClick is invoked.
 */
using UnityEngine;

public class LinkButton : MonoBehaviour {

    public string url;

    private void OnClick()
    {
        Application.OpenURL(url);
    }

}
