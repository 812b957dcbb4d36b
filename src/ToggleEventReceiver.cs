/*
 * Plays a sound effect each time the attached Toggle turns on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleEventReceiver : MonoBehaviour
{
    /// <summary>
    /// Read inside the listener on each change, so edits after Awake still apply.
    /// </summary>
    public string onClickPlaySEFilename;

    void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(result =>
        {
            // Turning the toggle off plays nothing.
            if (result)
            {
                SoundManager.Instance.PlaySE(string.Format("Sounds/SE/{0}", onClickPlaySEFilename), 0, 1f, 1f);
            }
        });
    }
}
