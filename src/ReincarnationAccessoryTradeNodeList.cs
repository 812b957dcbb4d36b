/*
 * Serializable wrapper that lets the inspector hold one array of trade nodes per slot.
 */
using UnityEngine;

[System.Serializable]
public class ReincarnationAccessoryTradeNodeList {

    [SerializeField]
    private ReincarnationAccessoryTradeNode[] nodeList;

    public ReincarnationAccessoryTradeNode[] NodeList {
        get {
            return nodeList;
        }
    }
}
