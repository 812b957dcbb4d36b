/*
 * Swaps the altar model to the prefab of the highest grade reached by the skill level. It keeps
 * the Animator found in that model and, if a skill is running, replays the Open trigger on the new
 * model.
 */
using System;
using UnityEngine;

[Serializable]
public class ShintoAltarGradeUpData
{
    [SerializeField] int level;
    [SerializeField] Transform prefab;

    public int Level
    {
        get
        {
            return level;
        }
    }

    public Transform Prefab
    {
        get
        {
            return prefab;
        }
    }
}

public class ShintoAltarManager : MonoBehaviour
{
    [SerializeField]
    ShintoAltarGradeUpData[] gradeUpDataArray;
    int prevLevel;
    Animator animator;
    bool isUsingSkill;

    public void UpdateSkillLevel(int level)
    {
        if (level == 0)
        {
            return;
        }
        ShintoAltarGradeUpData data = null;
        // The array must be sorted by ascending Level. With grades at 1, 5 and 10, level 7 stops
        // at 10 and picks 5. A level below the first grade leaves data null.
        foreach (ShintoAltarGradeUpData gradeUpData in gradeUpDataArray)
        {
            if (gradeUpData.Level > level)
            {
                break;
            }
            data = gradeUpData;
        }

        // prevLevel starts at 0, so the first non-zero level always builds a model.
        if (prevLevel == data.Level)
        {
            return;
        }

        // Destroy is deferred to the end of the frame, so the old model remains briefly beside the
        // new one.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        Instantiate(data.Prefab, transform).FindChildrensComponent<Animator>((Animator animator) => {
            this.animator = animator;
        });

        prevLevel = data.Level;
        // The new model's animator has not yet received Open, so it is triggered again.
        if (isUsingSkill)
        {
            BeginSkill();
        }
    }

    public void BeginSkill()
    {
        isUsingSkill = true;
        // Needs an animator assigned by UpdateSkillLevel; before a model exists, this call fails.
        animator.SetTrigger("Open");
    }

    public void EndSkill()
    {
        isUsingSkill = false;
        animator.SetTrigger("Close");
    }
}
