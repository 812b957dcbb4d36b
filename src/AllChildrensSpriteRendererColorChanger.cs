/*
 * Tints every SpriteRenderer and Anima2D SpriteMeshInstance under this transform with the
 * serialized color. Each renderer's color is recorded once in Awake and multiplied by the tint, so
 * repeated color changes never compound. A LateUpdate stream pushes the tint only when it differs
 * from the last value applied.
 */
using UnityEngine;
using System.Collections.Generic;
using Anima2D;
using UniRx;
using UniRx.Triggers;

[DisallowMultipleComponent]
public class AllChildrensSpriteRendererColorChanger : MonoBehaviour
{
    [SerializeField]
    private Color color = Color.white;
    /// <summary>
    /// Holds the original colors, captured only for renderers found during Awake. Renderers added
    /// later are never tinted.
    /// </summary>
    private Dictionary<SpriteRenderer, Color> spriteRendererToDefaultColorDictionary = new Dictionary<SpriteRenderer, Color>();
    private Dictionary<SpriteMeshInstance, Color> spriteMeshRendererToDefaultColorDictionary = new Dictionary<SpriteMeshInstance, Color>();

    private void Awake()
    {
        this.transform.FindAllChildrensComponent<SpriteRenderer>(sr => {
            this.spriteRendererToDefaultColorDictionary.Add(sr, sr.color);
        });

        this.transform.FindAllChildrensComponent<SpriteMeshInstance>(smr => {
            this.spriteMeshRendererToDefaultColorDictionary.Add(smr, smr.color);
        });

        this.LateUpdateAsObservable()
            .Select(_ => this.color)
            .DistinctUntilChanged()
            .Subscribe(
                color => {
                    foreach (KeyValuePair<SpriteRenderer, Color> pair in this.spriteRendererToDefaultColorDictionary)
                    {
                        // Unity multiplies colors component-wise. For example, an original of (1,
                        // 0.5, 0.5, 1) times a tint of (0.5, 1, 1, 1) gives (0.5, 0.5, 0.5, 1).
                        pair.Key.color = pair.Value * color;
                    }

                    foreach (KeyValuePair<SpriteMeshInstance, Color> pair in this.spriteMeshRendererToDefaultColorDictionary)
                    {
                        pair.Key.color = pair.Value * color;
                    }
                });
    }
}
