/*
 * Wraps the hanging line's body and the point a block attaches to.
 */
using UnityEngine;

/// <summary>
/// 线吊障碍
/// </summary>
public class LineForHang : MonoBehaviour
{
    Rigidbody2D r2d;
    public Transform point;
    // Use this for initialization
    private void Awake()
    {
        r2d = this.GetComponentInChildren<Rigidbody2D>();
        // Null if the child path "line/point" is absent.
        point = this.transform.Find("line/point");
    }
    /// <summary>
    /// Force goes along the body's local right axis; a negative value pushes the other way.
    /// </summary>
    public void push(float force)
    {
        this.r2d.AddRelativeForce(Vector3.right * force);
    }
}
