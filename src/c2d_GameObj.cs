/*
 * Base for placed items. It collects BoxCollider2Ds, records three sizes for each, and registers
 * them with the level's shared collider list. The size setters index the size lists in step with
 * _dynamicColliderList.
 */
using System.Collections.Generic;
using UnityEngine;

public class c2d_GameObj : MonoBehaviour, ColliderCtrl
{
    protected List<BoxCollider2D> _dynamicColliderList;

    protected Collider2D _touchArea;
    public DynamicShape dynamicShape;
    protected ColliderStore cs;
    protected Rigidbody2D _r2d;

    #region 每个BoxCollider2D都需要保存的尺寸信息，以便使用时不会产生相互影响
    protected List<Vector2> _c2dColliderSizeSmall = new List<Vector2>();
    protected List<Vector2> _c2dColliderSizeSource = new List<Vector2>();
    protected List<Vector2> _c2dColliderSizeBig = new List<Vector2>();


    #endregion

    protected virtual void Awake()
    {
        // A ColliderStore on this object is required.
        cs = this.GetComponent<ColliderStore>();
        _dynamicColliderList = cs.dynamicColliderList;
        _touchArea = cs.touchArea;
        // With no list in the store, every BoxCollider2D on this object is used.
        if (_dynamicColliderList == null || _dynamicColliderList.Count == 0)
        {
            _dynamicColliderList = new List<BoxCollider2D>(base.GetComponents<BoxCollider2D>());
        }

        foreach (var item in _dynamicColliderList)
        {
            _c2dColliderSizeSource.Add(item.size);
            // Small is 0.03 less and Big 0.05 more per axis: size (1, 1) gives (0.97, 0.97) and
            // (1.05, 1.05).
            _c2dColliderSizeSmall.Add(new Vector2(item.size.x - 0.03f, item.size.y - 0.03f));
            _c2dColliderSizeBig.Add(new Vector2(item.size.x + 0.05f, item.size.y + 0.05f));
        }
    }

    /// <summary>
    /// List.Add allows duplicates, so calling this twice registers each collider twice, and each
    /// OnDestroy removes one entry.
    /// </summary>
    public void SetToC2dInGame()
    {
        foreach (var item in _dynamicColliderList)
        {
            GameManager.I.c2dInGame.Add(item);
        }
    }
    public void SetColliderNormal()
    {
        for (int i = 0; i < this._dynamicColliderList.Count; i++)
        {
            var bc2d = this._dynamicColliderList[i];
            bc2d.size = this._c2dColliderSizeSource[i];
        }
    }
    protected virtual void OnDestroy()
    {
        foreach (var item in _dynamicColliderList)
        {
            GameManager.I.c2dInGame.Remove(item);
        }
    }
    public void SetColliderSmall()
    {
        for (int i = 0; i < this._dynamicColliderList.Count; i++)
        {
            var bc2d = this._dynamicColliderList[i];
            bc2d.size = this._c2dColliderSizeSmall[i];
        }
    }
    public void SetColliderBig()
    {
        for (int i = 0; i < this._dynamicColliderList.Count; i++)
        {
            var bc2d = this._dynamicColliderList[i];
            bc2d.size = this._c2dColliderSizeBig[i];
        }
    }
}

public enum DynamicShape
{
}

/// <summary>
/// The collider-size calls that the link test makes on a placed item.
/// </summary>
public interface ColliderCtrl
{
    void SetColliderBig();
    void SetColliderNormal();
}
