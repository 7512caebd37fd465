/*
 * Runs one draggable block through three states: DRAG while it hangs from a swinging line or is
 * held, DYNAMIC_STAR once dropped in a free spot and falling, and DYNAMIC_MASSUP after its first
 * collision. Drag callbacks arrive from a QuickDrag component added in Awake. While in DRAG,
 * LateUpdate either pins the block under the line's point or moves it to the snapped drag
 * position. The static fields beDragBlock and onlyOneHang are shared by all blocks.
 * GenerateLineForHang has to run before a drag starts, since OnDragStart and OnDragEnd switch the
 * line's object on and off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.Events;


public class Block : c2d_GameObj
{
    /// <summary>
    /// Mass restored one physics step after entering DYNAMIC_MASSUP; DYNAMIC_STAR sets the body's
    /// mass to 0 until then.
    /// </summary>
    public float massCache = 1;

    /// <summary>
    /// Starts as DRAG, the enum's first member, even before SetState is called.
    /// </summary>
    private BlockState _state;
    public UnityEngine.Events.UnityAction onDragStart;
    public UnityEngine.Events.UnityAction onDragEnd;

    /// <summary>
    /// Snapped target written by OnDrag and applied by LateUpdate while this block is the one being
    /// dragged.
    /// </summary>
    private Vector3 dragBlockPos = Vector3.zero;
    /// <summary>
    /// Where the block returns to when a drop overlaps a registered collider.
    /// </summary>
    private Vector3 dragBeginPos;

    private Vector2 lastRot;

    private QuickDrag _qDrag;
    /// <summary>
    /// The block currently held, shared by all blocks; LateUpdate compares it with this block to
    /// choose between following the line and following the drag.
    /// </summary>
    private static Block beDragBlock;
    private Transform spriteRenderTrans;
    private int colliderTimes = 0;
    /// <summary>
    /// Set when a block's DRAG setup runs and cleared by BeforeStateChange when that block leaves
    /// DRAG, so only one block gets the hanging setup at a time.
    /// </summary>
    private static bool onlyOneHang = false;
    private LineForHang lineForHang;
    /// <summary>
    /// base.Awake runs first because it fills the collider lists that later drag and state code
    /// indexes. Each QuickDrag event gets a new event object with one listener bound to this block.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        spriteRenderTrans = GetComponentInChildren<SpriteRenderer>().transform;
        _qDrag = this.gameObject.AddComponent<QuickDrag>();
        _qDrag.onDrag = new QuickDrag.OnDrag();
        _qDrag.onDrag.AddListener(OnDrag);
        _qDrag.onDragStart = new QuickDrag.OnDragStart();
        _qDrag.onDragStart.AddListener(OnDragStart);
        _qDrag.onDragEnd = new QuickDrag.OnDragEnd();
        _qDrag.onDragEnd.AddListener(OnDragEnd);
        this._r2d = this.gameObject.GetComponent<Rigidbody2D>();
    }
    private float shockTime;
    private float beginShakeAngle = -90;
    /// <summary>
    /// Restarting while a shake is running resets shockTime, so every running shake uses the new
    /// 0.07 s window.
    /// </summary>
    public void SetCollisionShock(SpriteRenderer sr)
    {
        shockTime = Time.time;
        StartCoroutine(this.CollisionShock(sr));
    }
    /// <summary>
    /// Shakes the sprite vertically for 0.07 s with amplitude (0.07 - t), which falls to zero;
    /// Mathf.Sin reads its argument as radians. At t = 0 and i = 0 the offset is sin(-90) * 0.07 ≈
    /// -0.063. Afterwards the cached position is written back whole.
    /// </summary>
    IEnumerator CollisionShock(SpriteRenderer sr)
    {
        var cache = sr.transform.position;
        int i = 0;
        while (Time.time - shockTime < 0.07f)
        {
            var t = Time.time - shockTime;
            sr.transform.position = new Vector3(sr.transform.position.x, cache.y + Mathf.Sin(beginShakeAngle + i * 80) * (0.07f - t), sr.transform.position.z);
            i++;
            yield return new WaitForEndOfFrame();
        }
        sr.transform.position = cache;
    }


    private Coroutine coroutine;
    /// <summary>
    /// Also destroys the line this block created, since the line is a separate object that would
    /// otherwise remain.
    /// </summary>
    void OnDestroy()
    {

        if (coroutine != null)
        {
            this.StopCoroutine(coroutine);
        }
        if (lineForHang)
        {
            Destroy(lineForHang.gameObject);
        }
    }


    /// <summary>
    /// Places a new line at the block's x and y 6.8, tilts it by a random angle in [-6, 6] degrees,
    /// and pushes it with a force that grows from 40 to 80 with the angle's size, in the angle's
    /// direction. Example: angle -3 gives force 60, pushed as -60.
    /// </summary>
    public void GenerateLineForHang()
    {

        GameObject linePrefab = Resources.Load<GameObject>("HelpPrefab/line");
        this.lineForHang = Instantiate(linePrefab).GetComponent<LineForHang>();
        var pos = this.transform.position;
        this.lineForHang.transform.position = new Vector3(pos.x, 6.8f, 0);
        var theAngle = UnityEngine.Random.Range(-6f, 6f);
        var addForce = Mathf.Lerp(40, 80, Mathf.Abs(theAngle) / 6);
        this.lineForHang.transform.eulerAngles = new Vector3(0, 0, theAngle);
        this.lineForHang.push(addForce * Mathf.Sign(theAngle));
    }

    /// <summary>
    /// Setting both values to the current position keeps a drag that starts before any OnDrag call
    /// from moving the block to the origin.
    /// </summary>
    public void SetResetPos()
    {
        this.dragBlockPos = this.transform.localPosition;
        this.dragBeginPos = this.dragBlockPos;

    }

    /// <summary>
    /// Takes the current local position plus one unit up, rounds each axis half away from zero, and
    /// clamps x to [-15, 15] and y to [3, 5]. Example: (2.4, 1.7) becomes (2.4, 2.7), then (2, 3);
    /// x -2.6 rounds to -3.
    /// </summary>
    private void OnDrag(Gesture g)
    {
        switch (_state)
        {
            case BlockState.DRAG:
                // Full size while held, undoing the 0.6 hanging scale.
                this.transform.localScale = Vector3.one;
                var localPos = this.transform.localPosition;
                localPos += Vector3.up;
                this.dragBlockPos = new Vector3(Mathf.Clamp((int)(localPos.x > 0 ? localPos.x + 0.5 : localPos.x - 0.5), -15, 15),
                    Mathf.Clamp((int)(localPos.y > 0 ? localPos.y + 0.5 : localPos.y - 0.5), 3, 5), 0);
                break;
            case BlockState.DYNAMIC_STAR:
                break;
            case BlockState.DYNAMIC_MASSUP:
                break;
        }
    }
    private void OnDragStart(Gesture g)
    {
        if (onDragStart != null)
        {
            onDragStart();
        }
        beDragBlock = this;
        this.dragBeginPos = transform.localPosition;
        GameManager.I.rectTransformDragFlag.gameObject.SetActive(true);
        this.lineForHang.gameObject.SetActive(false);
    }
    /// <summary>
    /// beDragBlock is cleared first, so LateUpdate stops applying dragBlockPos. In DRAG the drop
    /// snaps with the same rounding as OnDrag but without the one-unit lift. If it overlaps, the
    /// block goes back to where the drag began and hangs again; otherwise it starts falling.
    /// </summary>
    private void OnDragEnd(Gesture g)
    {
        if (onDragEnd != null)
        {
            onDragEnd();
        }
        beDragBlock = null;
        switch (_state)
        {
            case BlockState.DRAG:
                GameManager.I.rectTransformDragFlag.gameObject.SetActive(false);
                var localPos = this.transform.localPosition;
                this.transform.localPosition = new Vector3(Mathf.Clamp((int)(localPos.x > 0 ? localPos.x + 0.5 : localPos.x - 0.5), -15, 15),
                    Mathf.Clamp((int)(localPos.y > 0 ? localPos.y + 0.5 : localPos.y - 0.5), 3, 5), 0);
                if (IsContactOther())
                {
                    this.transform.localPosition = this.dragBeginPos;
                    this.transform.localScale=new Vector3(0.6f,0.6f,0.6f);
                    this.lineForHang.gameObject.SetActive(true);
                }
                else
                {
                    this.SetState(BlockState.DYNAMIC_STAR);
                }
                GameManager.I.isCheckSleep = true;

                break;
            case BlockState.DYNAMIC_STAR:
                break;
            case BlockState.DYNAMIC_MASSUP:
                break;
        }
    }

    /// <summary>
    /// Overlaps every dynamic collider with all others and counts only those in
    /// GameManager.I.c2dInGame, which holds colliders that SetToC2dInGame registered. The block
    /// itself is not counted while hanging, because a block registers only on entering
    /// DYNAMIC_MASSUP.
    /// </summary>
    private bool IsContactOther()
    {
        var overLapCount=0;
        var results = new List<Collider2D>();
        foreach (var item in this._dynamicColliderList)
        {
            item.OverlapCollider(new ContactFilter2D(),results);
            overLapCount+=results.FindAll(GameManager.I.c2dInGame.Contains).Count;
        }
        return overLapCount>0;
    }

    private void QuickEnable(bool enable)
    {
        _qDrag.enabled = enable;
    }

    private void QuickClean()
    {
        _qDrag.onDrag.RemoveAllListeners();
        _qDrag.onDragStart.RemoveAllListeners();
        _qDrag.onDragEnd.RemoveAllListeners();
    }

    /// <summary>
    /// Not held: the Vector3 converts to a Vector4 with w = 0, so the matrix applies rotation and
    /// scale but not translation, which gives cs.point's offset from the block's origin.
    /// Subtracting that offset puts cs.point on the line's point. Held: applies the snapped
    /// position and reports the union of all collider bounds, which needs at least one collider.
    /// </summary>
    void LateUpdate()
    {
        switch (_state)
        {
            case BlockState.DRAG:
                if (beDragBlock != this)
                {
                    var pointWorldPos =   (Vector3) (this.transform.localToWorldMatrix * cs.point.localPosition);
                    this.transform.position =  lineForHang.point.position-pointWorldPos;
                }
                else
                {
                    this.transform.localPosition = dragBlockPos;
                    var overAll = new Bounds(this._dynamicColliderList[0].bounds.center,this._dynamicColliderList[0].bounds.size);
                    for (int i = 1; i < this._dynamicColliderList.Count; i++)
                    {
                        overAll.Encapsulate(_dynamicColliderList[i].bounds);
                    }
                    GameManager.I.SetDragFlag(overAll, this.IsContactOther());
                }
                break;
            case BlockState.DYNAMIC_STAR:
                break;
            case BlockState.DYNAMIC_MASSUP:
                break;
        }
    }

    void FixedUpdate()
    {

    }

    /// <summary>
    /// BeforeStateChange acts on the old state before the new one is set up. If another block
    /// already holds the hang, DRAG skips the shrink-and-trigger setup but _state still becomes
    /// DRAG. DYNAMIC_STAR turns off touch and drag and drops the block as a dynamic body with zero
    /// mass. DYNAMIC_MASSUP registers the colliders so later drops test against them, restores
    /// their sizes and restores the mass one step later.
    /// </summary>
    public void SetState(BlockState NextState)
    {
        BeforeStateChange();
        switch (NextState)
        {
            case BlockState.DRAG:
                if (onlyOneHang) break;
                onlyOneHang = true;
                for (int i = 0; i < this._dynamicColliderList.Count; i++)
                {
                    var bc2d = this._dynamicColliderList[i];
                    bc2d.isTrigger = true;
                    bc2d.size = this._c2dColliderSizeSmall[i];
                }
                this.transform.localScale=new Vector3(0.6f,0.6f,0.6f);
                break;
            case BlockState.DYNAMIC_STAR:
                this._touchArea.enabled = false;
                this.QuickEnable(false);
                this._r2d.bodyType = RigidbodyType2D.Dynamic;
                this._r2d.drag = 1f;
                this._r2d.mass = 0;
                this._r2d.simulated = true;
                this._r2d.velocity = Vector2.zero;
                this._r2d.gravityScale = 1f;
                for (int i = 0; i < this._dynamicColliderList.Count; i++)
                {
                    var bc2d = this._dynamicColliderList[i];
                    bc2d.isTrigger = false;
                }
                GameManager.I.sleepingTestGroup.Add(this._r2d);
                break;
            case BlockState.DYNAMIC_MASSUP:
                this.SetToC2dInGame();
                this._r2d.velocity = Vector3.zero;
                this.SetColliderNormal();
                this._r2d.angularVelocity = 0;
                this.StartCoroutine(this.massUp());
                break;
        }
        _state = NextState;
    }

    /// <summary>
    /// Public, so calling it while in DRAG releases the shared hang lock without any state change.
    /// </summary>
    public void BeforeStateChange()
    {
        switch (_state)
        {
            case BlockState.DRAG:
                onlyOneHang = false;
                break;
            case BlockState.DYNAMIC_STAR:
                break;
        }
    }
    IEnumerator massUp()
    {
        yield return new WaitForFixedUpdate();
        this._r2d.mass = this.massCache;
    }

    /// <summary>
    /// colliderTimes counts trigger entries minus exits, only while in DRAG.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        switch (_state)
        {
            case BlockState.DRAG:
                colliderTimes++;
                break;
            case BlockState.DYNAMIC_STAR:
                break;
            case BlockState.DYNAMIC_MASSUP:

                break;
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        switch (_state)
        {
            case BlockState.DRAG:
                colliderTimes--;
                break;
            case BlockState.DYNAMIC_STAR:
                break;
            case BlockState.DYNAMIC_MASSUP:
                break;
        }
    }


    /// <summary>
    /// Only DYNAMIC_STAR reacts, and it leaves that state at once, so only the first collision
    /// spawns effects. Two contacts no more than 1.1 apart get a single fog at their midpoint; any
    /// other count gets one fog per contact, at z -2. The shake needs at least one contact.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        switch (_state)
        {
            case BlockState.DYNAMIC_STAR:
                this.SetState(BlockState.DYNAMIC_MASSUP);
                GameObject fogPrefab = Resources.Load<GameObject>("HelpPrefab/fog");
                if (col.contacts.Length == 2 && Vector2.Distance(col.contacts[0].point, col.contacts[1].point) <= 1.1)
                {
                    Vector2 avgPos = Vector2.zero;
                    foreach (var contact in col.contacts)
                    {
                        avgPos += contact.point;
                    }
                    avgPos /= 2;
                    var obj = Instantiate<GameObject>(fogPrefab);
                    obj.transform.position = new Vector3(avgPos.x, avgPos.y, -2);
                }
                else
                {
                    foreach (var contact in col.contacts)
                    {
                        var obj = Instantiate<GameObject>(fogPrefab);
                        obj.transform.position = new Vector3(contact.point.x, contact.point.y, -2);
                    }
                }

                this.SetCollisionShock(col.contacts[0].collider.GetComponentInChildren<SpriteRenderer>());
                break;
        }
    }
}

/// <summary>
/// Moves forward only: DRAG, then DYNAMIC_STAR on a free drop, then DYNAMIC_MASSUP on first
/// collision.
/// </summary>
public enum BlockState
{
    DRAG,
    DYNAMIC_STAR,
    DYNAMIC_MASSUP
}
