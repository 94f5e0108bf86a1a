/*
 * Shows its first child only in the chosen game mode, or in every mode when Mode is ALL. In the
 * editor it creates an empty "Root" child if none exists, and it renames itself after its mode
 * whenever it is edited.
 */
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

[ExecuteInEditMode]
public class ModeOnlyUI : MonoBehaviour
{

    public Gameplay.Mode Mode;

    void Update()
    {
        if (!Application.isPlaying && transform.childCount == 0)
        {
            var root = new GameObject("Root");
            root.transform.parent = transform;
            root.transform.localScale = Vector3.one;
            root.transform.localPosition = Vector3.zero;
            root.transform.localRotation = Quaternion.identity;
        }

        transform.GetChild(0).gameObject.SetActive(
            Gameplay.Instance.GameMode == Mode || Mode == Gameplay.Mode.ALL);
    }

    void OnValidate()
    {
        name = "[" + Mode + "] only";
    }

}
