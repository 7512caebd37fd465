/*
 * An obstacle held in place by a hinge locked at 0 degrees. It breaks once the joint's smoothed
 * reaction force passes breakForce.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 冰块类
/// </summary>
public class Ice_ForceBreak : Zhangaiwu
{
    private Joint2D j2d;

    /// <summary>
    /// With no connected body the hinge anchors to the world, and the zero limits stop rotation, so
    /// the dynamic body stays in place until it breaks.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (!this.gameObject.GetComponent<Rigidbody2D>())
        {
            this.gameObject.AddComponent<Rigidbody2D>();
        }
        this._r2d = this.gameObject.GetComponent<Rigidbody2D>();
        var hj = this.gameObject.AddComponent<HingeJoint2D>();
        j2d = hj;
        hj.limits = new JointAngleLimits2D() { max = 0, min = 0 };
        hj.useLimits = true;
        this._r2d.bodyType = RigidbodyType2D.Dynamic;
    }

    void Update()
    {

    }
    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        var j2d = this.GetComponent<Joint2D>();
        if (!j2d) return;
        // Moving average with factor 0.1: from 0 with a steady force of 20 it reads 2, then 3.8,
        // so short spikes do not break the ice.
        this.fixedForce = Mathf.Lerp(this.fixedForce, j2d.GetReactionForce(Time.fixedDeltaTime).magnitude, 0.1f);
        if (this.fixedForce > breakForce)
        {
            // Spawns the shard effect one unit forward of the "image" child, then disables the
            // colliders and deactivates the object, which stops further fixed updates.
            j2d.breakForce = 0;
            GameObject shardPrefab = Resources.Load<GameObject>("HelpPrefab/fangkuaisuipian");
            var obj = GameObject.Instantiate<GameObject>(shardPrefab);
            obj.transform.position = this.transform.Find("image").position + Vector3.forward;
            this.OnJointBreak2D();
        }
    }
}
