using System;

namespace telnotia
{
    // One side of a node that connections attach to.
    [Serializable]
    public class ConnectionPoint
    {
        public Node node;
    }
}
