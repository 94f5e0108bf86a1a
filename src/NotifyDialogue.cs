/*
 * Shows a short notice that closes itself after lenght seconds, 1.5 by default. It keeps at most
 * one open by closing the previous notice through last.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.UI;
using UnityEngine;


public class NotifyDialogue : Dialogue
{ public static NotifyDialogue last;
    
    public static NotifyDialogue ShowNotify(string text, float lenght = 1.5f)
    {
        if (last != null) last.Close();

        var dialog = (Instantiate(Resources.Load("UI/Dialogues/NotifyDialogue")) as GameObject).GetComponent<NotifyDialogue>();
        dialog.label.text = text;
        last = dialog;

        // The coroutine runs on the new dialogue and waits in scaled time.
        dialog.StartCoroutine(dialog.CloseLater(lenght));
        return dialog;
    }

    private IEnumerator CloseLater(float time)
    {
        yield return new WaitForSeconds(time);
        Close();
    }
}
