/*
 * A special item with plain nodes that uses only the shared behaviour of SpecialItemParent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialItem : SpecialItemParent<SpecialItemNode>
{
}
