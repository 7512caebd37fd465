/*
 * Base for obstacles: registers the colliders with the level at Start, forwards each physics step
 * to OnFixedUpdate for subclasses, and on breaking disables the colliders and deactivates the
 * object.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 障碍物基类
/// </summary>
public class Zhangaiwu : c2d_GameObj
{
    protected float force = 0;
    /// <summary>
    /// Smoothed force kept by subclasses and compared with breakForce.
    /// </summary>
    protected float fixedForce = 0;

    /// <summary>
    /// At the default 0, any positive smoothed force breaks the obstacle.
    /// </summary>
    public float breakForce = 0;

    // Use this for initialization
    void Start()
    {
        SetToC2dInGame();
    }

    protected virtual void OnJointBreak2D()
    {
        var j2d = this.GetComponent<Joint2D>();
        // Distance from the origin is the reaction force's magnitude.
        force = Vector2.Distance(Vector2.zero, j2d.reactionForce);
        foreach (var item in this._dynamicColliderList)
        {
            item.enabled = false;

        }
        // Deactivation leaves the colliders in c2dInGame; they are removed only on destroy.
        this.gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        OnFixedUpdate();
    }

    protected virtual void OnFixedUpdate()
    {
    }

    /// <summary>
    /// Gizmos calls draw only during gizmo drawing; draws the joint's reaction force from the
    /// object's position when it is nonzero.
    /// </summary>
    public void DrawForce()
    {
        var j2d = this.GetComponent<Joint2D>();
        if (!j2d) return;
        this.force = Vector2.Distance(Vector2.zero, j2d.reactionForce);
        if (this.force != 0)
        {
            Gizmos.DrawRay(this.transform.position, j2d.reactionForce);
        }

    }

    void OnDrawGizmos()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
