using UnityEngine;

/// <summary>
/// Unity serializes these public fields by name, so renaming one loses its stored value.
/// </summary>
[System.Serializable]
public class CharacterData
{
    public int id;
    public string prefabName; // character prefab name
    public int nameId; // nameId to find from language data
    public int explanationId;
}

[System.Serializable]
public class SubEnemyData : ChooseData
{
    public int id;
    public string prefabName; // character prefab name
    public int stageCount;
    public bool isNormal; // is sub enemy is normal
    /// <summary>
    /// Defaults to -1 whenever loaded data leaves it unset, a value outside any zero-based index.
    /// </summary>
    public int position = -1;
}

[System.Serializable]
public class EnemyData
{
    public int id;
    public string prefabName; // character prefab name
    public int nameId; // nameId to find from language data
}

[System.Serializable]
public class AreaData
{
    public int id;
    public int nameId;
}

[System.Serializable]
public class StageData
{
    public int id;
    public int areaId;
    public int stageCount;
    public string skyName;
    public string groundName;
    public string groundFarName;
    public bool isAreaBoss;
}

[System.Serializable]
public class DailyBonusData
{
    public int id;
    public int bonusDataId;
}
