// Adds nodes and connections to a DataHolder the way the node editor saves them: each node a
// component on the holder's object, with its uid and in / out points.
using telnotia;
using static telnotia.ConnectionInternal;

namespace ModularClient.Example
{
    public class FlowGraph
    {
        readonly DataHolder holder;
        int nextId;
        public FlowGraph(DataHolder holder) { this.holder = holder; }

        /// <summary>A node linked after the given one (as its child, or as a sibling when input-only).</summary>
        public T Add<T>(Node after = null) where T : Node
        {
            var type = typeof(T) == typeof(FlowStart) ? ConnectionType.Output
                : typeof(T) == typeof(FlowEnd) || typeof(T).Name.EndsWith("Async") ? ConnectionType.Input : ConnectionType.Both;
            var n = holder.gameObject.AddComponent<T>();
            n.uid = nextId++;
            n.connectType = type;
            if (type != ConnectionType.Output) n.inPoint = new ConnectionPoint { node = n };
            if (type != ConnectionType.Input) n.outPoint = new ConnectionPoint { node = n };
            holder.nodes.Add(n);
            if (after != null) holder.AddConnection(n.inPoint, after.outPoint, null);
            return n;
        }
    }
}
