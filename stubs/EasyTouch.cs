// A plain stand-in for the EasyTouch input package, written from what the game's scripts call.
// The host plays the finger through StartDrag, DragTo and EndDrag.
using UnityEngine;
using UnityEngine.Events;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture { }

    public class QuickDrag : MonoBehaviour
    {
        public class OnDrag : UnityEvent<Gesture> { }
        public class OnDragStart : UnityEvent<Gesture> { }
        public class OnDragEnd : UnityEvent<Gesture> { }

        public OnDrag onDrag;
        public OnDragStart onDragStart;
        public OnDragEnd onDragEnd;

        public void StartDrag()
        {
            if (enabled) onDragStart.Invoke(new Gesture());
        }

        /// <summary>Moves the object to the finger's world point, then raises onDrag.</summary>
        public void DragTo(Vector3 point)
        {
            if (!enabled) return;
            transform.position = point;
            onDrag.Invoke(new Gesture());
        }

        public void EndDrag()
        {
            if (enabled) onDragEnd.Invoke(new Gesture());
        }
    }
}
