/// <summary>
/// Reveals a caption by wrapping every character past the display count in a fully transparent
/// white color tag; hidden characters still take their place in the layout, so visible text does
/// not shift as it grows.
/// </summary>
public class RichTextWithCaptionSpeed : TextWithCaptionSpeedParent
{
    protected override void UpdateText(string currentText, int displayCharacterCount)
    {
        text = currentText.Insert(displayCharacterCount, "<color=#ffffff00>") + "</color>";
    }
}
