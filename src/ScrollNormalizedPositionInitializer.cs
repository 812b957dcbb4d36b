/*
 * On start, scrolls a ScrollRect so that a chosen child index is at the scroll position, on either
 * axis. It counts the content's children that are active themselves and maps firstIndex to a
 * normalized position between 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollNormalizedPositionInitializer : MonoBehaviour
{
    [SerializeField]
    bool initializeHorizontal = false;
    [SerializeField]
    bool initializeVertical = false;
    [SerializeField]
    int firstIndex = 1;

    void Start()
    {
        var scrollRect = GetComponent<ScrollRect>();
        int activeChildCount = 0;
        // Only children whose own active flag is set are counted; inactive ones are not part of
        // the spread.
        foreach (Transform child in scrollRect.content)
        {
            if (child.gameObject.activeSelf)
            {
                activeChildCount++;
            }
        }

        if (initializeHorizontal)
        {
            // Example: 5 active children and firstIndex 1 give 1 / (5 - 1) = 0.25.
            scrollRect.horizontalNormalizedPosition = firstIndex / (float)(activeChildCount - 1);
        }
        if (initializeVertical)
        {
            // Vertical normalized position 1 is the top, so it is inverted: 5 active children and
            // firstIndex 1 give 1 - 0.25 = 0.75.
            scrollRect.verticalNormalizedPosition = 1 - firstIndex / (float)(activeChildCount - 1);
        }
    }
}
