using UnityEngine;

namespace telnotia
{
    // A link from one node's out-point to another node's in-point.
    public class ConnectionInternal : MonoBehaviour
    {
        public enum ConnectionType
        {
            Input,
            Output,
            Both,
        }

        [HideInInspector] public ConnectionPoint inPoint;
        [HideInInspector] public ConnectionPoint outPoint;

        public virtual void Draw()
        {
        }
    }
}
