// Stand-in for tk2dUITextInput (2D Toolkit): a text field that keeps its text and focus and shows
// the text on its label. The host types into it.
using System;

public class tk2dUITextInput : UnityEngine.MonoBehaviour
{
    /// <summary>The text mesh that shows the typed text.</summary>
    public tk2dTextMesh inputLabel;

    [NonSerialized] private bool _focused;
    private string _text = string.Empty;

    public string Text
    {
        get { return _text; }
        set
        {
            _text = value ?? string.Empty;
            if (inputLabel != null)
                inputLabel.text = _text;
        }
    }

    public void SetFocus()
    {
        _focused = true;
    }

    public void InputDeselected()
    {
        _focused = false;
    }

    /// <summary>
    /// Host only (not in tk2d): keys typed into the field, appended to Text. Only a focused field
    /// on an active object takes them; returns whether it did.
    /// </summary>
    public bool SimulateTyping(string typed)
    {
        if (!_focused || !isActiveAndEnabled)
            return false;
        Text += typed;
        return true;
    }
}
