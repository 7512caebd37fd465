/*
 * Connects this body to the child "move" body with a spring joint; the child can only slide
 * vertically and has no gravity.
 */
using UnityEngine;

public class Item_spring : MonoBehaviour
{
    public Rigidbody2D BaseR2d;
    public Rigidbody2D MoveR2d;
    public SpringJoint2D sj2d;
    // Use this for initialization
    void Awake()
    {
        this.BaseR2d = this.GetComponent<Rigidbody2D>();
        this.MoveR2d = this.transform.Find("move").GetComponent<Rigidbody2D>();
        this.MoveR2d.bodyType = RigidbodyType2D.Dynamic;
        this.MoveR2d.gravityScale = 0;
        this.MoveR2d.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
        this.sj2d = this.GetComponent<SpringJoint2D>();
        if (!sj2d) sj2d = this.gameObject.AddComponent<SpringJoint2D>();
        sj2d.connectedBody = MoveR2d;
        sj2d.autoConfigureDistance = true;
        // Damping ratio 1 is critical damping, so the spring settles without oscillating.
        sj2d.dampingRatio = 1;
        sj2d.frequency = 1;
    }

    /// <summary>
    /// distance_sp sets the moving part's local y and hardness becomes the spring frequency.
    /// </summary>
    public void Set(SpringItem data)
    {
        this.MoveR2d.transform.localPosition = new Vector3(this.MoveR2d.transform.localPosition.x, data.distance_sp, this.MoveR2d.transform.localPosition.z);
        this.sj2d.frequency = data.hardness;
    }
}
