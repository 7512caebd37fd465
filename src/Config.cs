/*
 * Holds level data in JsonUtility-compatible classes. GameItemData keeps one typed sub-object
 * field per item kind. GameItemDataForJson flattens that to the common fields plus a type tag and
 * a JSON string of the matching sub-object. toGameItemData rebuilds the typed field from the tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class LevelData
{
    public string levelId;
    public string BGImage;
    public string BGMusic;
    public List<GameItemDataForJson> levelGameItemData;
}

[Serializable]
public class GameItemData
{
    #region Config
    public string itemName = string.Empty;
    public Vector2 pos = Vector2.zero;
    public int angle = 0;
    public int mass = 1;

    public bool isCtrlObj = false;
    public bool isDynamic = false;
    public GameObjType type;

    public ForceBreak gameItemData_ForceBreak;
    public SpringItem gameItemData_SpringItem;
    public SeesawData gameItemData_SeesawData;
    #endregion

    /// <summary>
    /// Finds the first public field whose type name equals the enum name and whose value is null,
    /// and fills it through Assembly.CreateInstance. That works because these classes are in no
    /// namespace, so the simple name is the full name. Normal matches no field, and an existing
    /// sub-object is kept.
    /// </summary>
    public void SetGameType(GameObjType inputType)
    {
        type = inputType;
        var fields = this.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        foreach (var field in fields)
        {
            if (field.FieldType.Name == type.ToString() && null == field.GetValue(this))
            {
                System.Reflection.Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();
                System.Object obj = ass.CreateInstance(field.FieldType.Name);
                field.SetValue(this, obj);
                break;
            }
        }
    }
}

[Serializable]
public class GameItemDataForJson
{
    #region Config
    public string itemName = string.Empty;
    public Vector2 pos = Vector2.zero;
    public int angle = 0;
    public int mass = 1;

    public bool isCtrlObj = false;
    public bool isDynamic = false;

    public GameObjType type;
    public string typeData;
    #endregion

    /// <summary>
    /// Serializes only the sub-object whose type name matches type; for Normal nothing matches and
    /// typeData stays null.
    /// </summary>
    public GameItemDataForJson(GameItemData data)
    {
        this.itemName = data.itemName;
        this.pos = data.pos;
        this.angle = data.angle;
        this.mass = data.mass;
        this.isCtrlObj = data.isCtrlObj;
        this.isDynamic = data.isDynamic;
        this.type = data.type;
        var fields = data.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        foreach (var field in fields)
        {
            if (field.FieldType.Name == type.ToString())
            {
                typeData = JsonUtility.ToJson(field.GetValue(data));
                break;
            }
        }
    }

    /// <summary>
    /// Normal leaves every sub-object null; each other kind fills only its own field from typeData.
    /// </summary>
    public static GameItemData toGameItemData(GameItemDataForJson input)
    {
        var rValue = new GameItemData();
        rValue.itemName = input.itemName;
        rValue.pos = input.pos;
        rValue.angle = input.angle;
        rValue.mass = input.mass;
        rValue.isCtrlObj = input.isCtrlObj;
        rValue.isDynamic = input.isDynamic;
        rValue.type = input.type;
        switch (rValue.type)
        {
            case GameObjType.Normal:
                break;
            case GameObjType.ForceBreak:
                rValue.gameItemData_ForceBreak = JsonUtility.FromJson<ForceBreak>(input.typeData);
                break;
            case GameObjType.SpringItem:
                rValue.gameItemData_SpringItem = JsonUtility.FromJson<SpringItem>(input.typeData);
                break;
            case GameObjType.SeesawData:
                rValue.gameItemData_SeesawData = JsonUtility.FromJson<SeesawData>(input.typeData);
                break;
        }
        return rValue;
    }
}

/// <summary>
/// Break threshold sub-object, 11 by default.
/// </summary>
public class ForceBreak
{
    public int BreakForce = 11;
}

public class SpringItem
{
    public float distance_sp = 1;
    public float hardness = 1;
}

/// <summary>
/// Hinge limits default to 0–359 degrees and stay off unless useLimit is true.
/// </summary>
public class SeesawData
{
    public bool useLimit = false;
    public float lowAngle = 0;
    public float upperAngle = 359;
}

/// <summary>
/// Each name other than Normal equals the name of its data class.
/// </summary>
public enum GameObjType
{
    Normal,
    ForceBreak,
    SpringItem,
    SeesawData
}
