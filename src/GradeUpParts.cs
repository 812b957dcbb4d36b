/*
 * Swaps a sprite to match a skill level, choosing the highest grade entry whose level the skill
 * has reached.
 */
using UnityEngine;

[System.Serializable]
public class GradeUpData {
    [SerializeField]
    int level;
    public int Level {
        get { return level; }
    }

    [SerializeField]
    Sprite sprite;
    public Sprite Sprite {
        get { return sprite; }
    }
}

[RequireComponent(typeof(SpriteRenderer))]
public class GradeUpParts : MonoBehaviour {

    [SerializeField]
    GradeUpData[] gradeUpDataArray;

    [SerializeField]
    SpriteRenderer spriteRenderer;

    int prevLevel;

    public void UpdateSkillLevel(int level) {
        // Level 0 leaves the sprite as it is.
        if (level == 0) {
            return;
        }

        GradeUpData gradeUpData = null;
        // The scan stops at the first entry above level, so entries must be sorted by ascending
        // level; e.g. entries 1, 5 and 10 with level 7 choose the 5 entry.
        foreach (var data in gradeUpDataArray) {
            if (data.Level <= level) {
                gradeUpData = data;
            } else {
                break;
            }
        }

        // 同じレベルなら更新しない
        if (prevLevel == gradeUpData.Level) {
            return;
        }

        spriteRenderer.sprite = gradeUpData.Sprite;
        prevLevel = gradeUpData.Level;
    }
}
