using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a level's items, keeps the placed colliders and runs the link test once every dropped
/// block sleeps.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager I;

    public RectTransform rectTransformDragFlag;
    public List<Collider2D> c2dInGame = new List<Collider2D>();
    public List<Rigidbody2D> sleepingTestGroup = new List<Rigidbody2D>();
    public bool isCheckSleep = false;
    public Action<List<Collider2D>> linkTestSuccessAction;
    public Coroutine coroutineByLink;

    private void Awake()
    {
        I = this;
    }

    public void LoadLevel(string levelId, bool isMainGame)
    {
        // levelId must be a whole number, because int.Parse throws on anything else.
        var levelData = isMainGame ? DataUtil.LoadLevelDataOnMainGame(int.Parse(levelId)) : DataUtil.LoadLevelDataOnCreator(int.Parse(levelId));
        foreach (var itemJson in levelData.levelGameItemData)
        {
            var item = GameItemDataForJson.toGameItemData(itemJson);
            var obj = Instantiate(Resources.Load<GameObject>("GameItem/" + item.itemName));
            obj.transform.position = item.pos;
            obj.transform.eulerAngles = new Vector3(0, 0, item.angle);
            var r2d = obj.GetComponent<Rigidbody2D>();
            if (r2d)
            {
                r2d.mass = item.mass;
                // Mass is set on every body, but a body is only ever switched to Dynamic here,
                // never back.
                if (item.isDynamic) r2d.bodyType = RigidbodyType2D.Dynamic;
            }
            switch (item.type)
            {
                case GameObjType.ForceBreak:
                    obj.GetComponent<Zhangaiwu>().breakForce = item.gameItemData_ForceBreak.BreakForce;
                    break;
                case GameObjType.SpringItem:
                    obj.GetComponent<Item_spring>().Set(item.gameItemData_SpringItem);
                    break;
                case GameObjType.SeesawData:
                    obj.GetComponent<Seesaw>().Set(item.gameItemData_SeesawData);
                    break;
            }
            if (item.isCtrlObj)
            {
                var block = obj.GetComponent<Block>();
                block.massCache = item.mass;
                block.SetResetPos();
                block.GenerateLineForHang();
                block.SetState(BlockState.DRAG);
            }
        }
    }

    /// <summary>
    /// Covers the dragged block with the marker: red where it overlaps a placed collider, else green.
    /// </summary>
    public void SetDragFlag(Bounds bounds, bool isOverlap)
    {
        rectTransformDragFlag.transform.position = bounds.center;
        rectTransformDragFlag.sizeDelta = bounds.size;
        rectTransformDragFlag.GetComponent<Image>().color = isOverlap ? Color.red : Color.green;
    }

    void Update()
    {
        // With an empty group Exists is false, so once the flag is set the test runs on the next
        // Update.
        if (!isCheckSleep || sleepingTestGroup.Exists(r2d => !r2d.IsSleeping())) return;
        isCheckSleep = false;
        LinkTest();
    }

    /// <summary>
    /// Enlarges the placed colliders so that touching ones overlap, and hands on those that do.
    /// </summary>
    private void LinkTest()
    {
        foreach (var c2d in c2dInGame) c2d.GetComponent<ColliderCtrl>().SetColliderBig();
        var results = new List<Collider2D>();
        // results is refilled by each OverlapCollider call, and a collider counts only if
        // something it overlaps is itself in c2dInGame.
        var overLapC2ds = c2dInGame.FindAll(c2d => c2d.OverlapCollider(new ContactFilter2D(), results) > 0 && results.Exists(c2dInGame.Contains));
        // Sizes are restored before the callback, so the callback sees the colliders at their
        // normal size.
        foreach (var c2d in c2dInGame) c2d.GetComponent<ColliderCtrl>().SetColliderNormal();
        // With no overlap, any running coroutine is left alone.
        if (overLapC2ds.Count == 0) return;
        if (coroutineByLink != null) StopCoroutine(coroutineByLink);
        linkTestSuccessAction(overLapC2ds);
    }
}
