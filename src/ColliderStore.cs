using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inspector references of an item: its collision boxes, its touch area and, for player blocks,
/// the point it hangs by.
/// </summary>
public class ColliderStore : MonoBehaviour
{
    public List<BoxCollider2D> dynamicColliderList;
    public Collider2D touchArea;
    public Transform point;
}
