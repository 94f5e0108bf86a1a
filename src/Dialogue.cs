/*
 * Base for popup dialogues. Its static Show methods load a dialogue prefab from Resources, set its
 * label and return it, and every instance registers in a shared list on Awake so that CloseAll can
 * destroy all open ones. Instances survive scene loads, grow from half to full size when they
 * start, and run OnClose when destroyed.
 */
using System;
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.GameLogic.UI;
using Assets.Code.UI;
using UnityEngine;


public class Dialogue : MonoBehaviour
{
    private static List<Dialogue> _dialogues = new List<Dialogue>();
    [SerializeField] public tk2dTextMesh label;
    /// <summary>
    /// Runs on destruction, whether that comes from Close, CloseAll or other code.
    /// </summary>
    public Action OnClose;

    public static Dialogue ShowWait(string text)
    {
        var dialog = (Instantiate(Resources.Load("UI/Dialogues/WaitDialogue")) as GameObject).GetComponent<Dialogue>();
        dialog.label.text = text;
        return dialog;
    }

    public static void ShowFatal(string s)
    {
        // Time scale is reset to 1 before LoadingScreen.Load is handed a callback that creates the
        // fatal dialogue with the message.
        Time.timeScale = 1;
        Debug.Log("fatal error: " + s);
        LoadingScreen.Load("Empty", () =>
        {
            var dialog =
                (Instantiate(Resources.Load("UI/Dialogues/FatalDialogue")) as GameObject).GetComponent<Dialogue>();
            dialog.label.text = s;


        });


    }

    public static Dialogue ShowOk(string text)
    {
        var dialog = (Instantiate(Resources.Load("UI/Dialogues/OkDialogue")) as GameObject).GetComponent<Dialogue>();
        dialog.label.text = text;
        // An OK dialogue also unlocks and shows the cursor so that it can be clicked.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        return dialog;
    }

    public static Dialogue ShowServerList()
    {
        var dialog =
            (Instantiate(Resources.Load("UI/Dialogues/ServerlistDialogue")) as GameObject).GetComponent<Dialogue>();

        return dialog;
    }

    public static Dialogue ShowCreateDialogue()
    {
        var dialog =
            (Instantiate(Resources.Load("UI/Dialogues/ServerCreateDialogue")) as GameObject).GetComponent<Dialogue>();

        return dialog;
    }

    public static Dialogue ShowServerSettings()
    {
        var dialog =
            (Instantiate(Resources.Load("UI/Dialogues/ServerSettingDialogue")) as GameObject).GetComponent<Dialogue>();
        // A row per creature, copied from the dialogue's hidden row, each below the one before.
        var example = dialog.GetComponentInChildren<ServerSettingsCreatureListItem>(true);
        var entities = Resources.LoadAll<LivingEntity>("NPCS");
        for (int i = 0; i < entities.Length; i++)
        {
            var row = Instantiate(example.gameObject, example.transform.parent).GetComponent<ServerSettingsCreatureListItem>();
            // Row i sits i units below the template; e.g. the third creature is 2 units down.
            row.transform.localPosition = example.transform.localPosition + Vector3.down * i;
            row.Entity = entities[i];
            row.gameObject.SetActive(true);
        }

        return dialog;
    }

    void Awake()
    {
        _dialogues.Add(this);
        // Kept across scene loads, so a dialogue stays open until it is closed or CloseAll runs.
        DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDestroy()
    {
        _dialogues.Remove(this);
        if (OnClose != null)
            OnClose();
    }

    protected virtual void Start()
    {
        transform.localScale = Vector3.one/2;
        // The Ease coroutine passes each interpolated scale to the callback, going from half to
        // full size in 0.3 seconds.
        StartCoroutine(Ease._Vector3(transform.localScale, Vector3.one, 0.3f, EaseType.InOut,
            (scale =>
            {
                transform.localScale = scale;
            }), null));
    }

    public virtual void Close()
    {
        Destroy(gameObject);
    }

    public static void CloseAll()
    {
        // Destroy is deferred, so OnDestroy removes entries only after this loop ends and the list
        // does not change mid-iteration; the null check skips entries Unity already treats as
        // destroyed.
        foreach (var dialogue in _dialogues)
        {
            if (dialogue != null)
                Destroy(dialogue.gameObject);
        }
    }


}
