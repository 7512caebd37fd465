/*
 * Applies seesaw angle limits from level data to the hinge on this object.
 */
using UnityEngine;

/// <summary>
/// 跷跷板
/// </summary>
public class Seesaw : MonoBehaviour
{
    private HingeJoint2D hj2d;
    // Use this for initialization
    private void Awake()
    {
        this.hj2d = this.GetComponent<HingeJoint2D>();

    }
    public void Set(SeesawData data)
    {
        this.hj2d.limits = new JointAngleLimits2D() { min = data.lowAngle, max = data.upperAngle };
        // Limits are stored either way but only enforced when useLimit is true.
        this.hj2d.useLimits = data.useLimit;
    }
}
