/*
 * A Unity UI Button that exposes a text property which reads and writes the label of an assigned
 * Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonWithText : Button
{
    [SerializeField]
    Text textObject;

    public string text
    {
        get
        {
            return textObject.text;
        }
        set
        {
            textObject.text = value;
        }
    }
}
