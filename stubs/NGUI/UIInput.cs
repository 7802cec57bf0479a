// Stand-in for NGUI's input field: while it is the selection and active it takes Input.inputString,
// adding characters, removing one on backspace and submitting on Enter, and runs its handlers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public static UIInput selection;
    public int cursorPosition;
    public List<Action> onChange = new List<Action>(), onSubmit = new List<Action>();
    string text = "";

    public string value
    {
        get => text;
        set
        {
            if (text == value) return;
            text = value;
            onChange.ForEach(handler => handler());
        }
    }

    void Update()
    {
        if (selection != this) return;
        foreach (char c in Input.inputString)
        {
            if (c == '\n' || c == '\r') onSubmit.ForEach(handler => handler());
            else if (c == '\b') value = value.Substring(0, Math.Max(value.Length - 1, 0));
            else value += c;
        }
    }
}
