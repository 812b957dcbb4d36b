/*
 * Moves this object to the end of its parent's children on start.
 */
using UnityEngine;

public class SiblingIndexLastSetter : MonoBehaviour
{
    void Start()
    {
        // A parent is required; childCount is one past the last index.
        transform.SetSiblingIndex(transform.parent.childCount);
    }
}
