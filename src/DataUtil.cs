/*
 * Locates a LevelData folder beside the project or build, and loads or saves level JSON by id.
 */
using System;
using UnityEngine;
public class DataUtil
{
    /// <summary>
    /// The trailing "Assets" or "minigame_Data" segment is swapped, so ".../Project/Assets" becomes
    /// ".../Project/LevelData". If neither matches, dataPath already exists and is returned
    /// unchanged.
    /// </summary>
    public static string GetLevelDataPathByCreator()
    {
        string path = Application.dataPath;
        path = System.Text.RegularExpressions.Regex.Replace(path, "Assets$", "LevelData");
        path = System.Text.RegularExpressions.Regex.Replace(path, "minigame_Data$", "LevelData");
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        return path;
    }

    public static LevelData LoadLevelDataOnCreator(int levelId)
    {
        // Ids are padded to four digits: 7 reads "0007.txt"; ids above 9999 keep all their digits.
        string levelPath = string.Format("{0}/{1:D4}.txt", GetLevelDataPathByCreator(), levelId);
        string jsonStr = FileUtil.Load(levelPath);
        return JsonUtility.FromJson<LevelData>(jsonStr);
    }

    public static LevelData LoadLevelDataOnMainGame(int levelId)
    {
        // Same naming under Resources, without the extension.
        TextAsset text = Resources.Load<TextAsset>(string.Format("Configs/LevelData/{0:D4}", levelId));
        return JsonUtility.FromJson<LevelData>(text.text);
    }

    /// <summary>
    /// 保存单个关卡的数据
    /// </summary>
    /// <param name="levelId">关卡序号</param>
    /// <param name="levelJson">关卡数据</param>
    public static void SaveLevelData(string levelId, string levelJson)
    {
        // The id string is used as given, with no padding, so a save is read back by the loaders
        // only if the caller passes the four-digit form.
        FileUtil.Write(levelJson, GetLevelDataPathByCreator() + "/" + levelId + ".txt");
    }

}
