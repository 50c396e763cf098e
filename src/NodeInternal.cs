/*
 * Holds the state shared by every flow node. __Initialize sets identity, layout and which
 * connection points exist, Process and Reinit set and clear the completion flags, and __Clone
 * copies a node as a new component on the DataHolder's game object.
 */
using System;
using UnityEngine;

namespace telnotia
{
    using static ConnectionInternal;

    // Base of every flow node: identity, in / out points, completion state and the editor's
    // drawing entry points (drawing happens in the node editor only; at runtime these do nothing).
    public class NodeInternal : MonoBehaviour
    {
        [HideInInspector] public int uid;
        [HideInInspector] public object nodeType;
        [HideInInspector] public ConnectionType connectType;
        [HideInInspector] public ConnectionPoint inPoint;
        [HideInInspector] public ConnectionPoint outPoint;
        [HideInInspector] public Rect rectBack;
        [HideInInspector] public Rect rectTitle;
        [HideInInspector] public Rect rectProp;
        [HideInInspector] public int labelWidth;
        [HideInInspector] public Color backColor;
        [HideInInspector] public bool debugMode;
        [HideInInspector] public bool onlyOnce;

        public bool IsCompleted { get; set; }

        protected void __Initialize(int id, Vector2 position, object nodeType, ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
        {
            uid = id;
            this.nodeType = nodeType;
            connectType = connectionType;
            rectBack = new Rect(position.x, position.y, bound.x, bound.y);
            this.labelWidth = labelWidth;
            backColor = color;
            // An Output node gets no in-point, an Input node gets no out-point, and Both gets the
            // two. Unlike in __Clone, node is left unset on these points.
            inPoint = connectionType == ConnectionType.Output ? null : new ConnectionPoint();
            outPoint = connectionType == ConnectionType.Input ? null : new ConnectionPoint();
        }

        public bool TypeEquals(DataHolder.NodeType type)
        {
            // Compares only the class name with the enum member's name, so NodeType.X matches any
            // class named X.
            return GetType().Name == type.ToString();
        }

        public virtual void Process()
        {
            // The base node finishes at once; Reinit clears the flag again.
            IsCompleted = true;
        }

        public virtual void FastProcess()
        {
        }

        public virtual void Reinit()
        {
            IsCompleted = false;
            // onlyOnce is cleared as well, which returns it to its default.
            onlyOnce = false;
        }

        protected void ResetSnapSides() { }
        public virtual void PostClone() { }
        protected virtual void InitStyles() { }
        protected virtual void DrawProperties() { }
        public virtual void PostGUIArea(float zoomScale) { }
        public virtual void Draw(float zoomScale, float[] simplifySteps) { }
        protected void __DrawPoints() { }
        protected void __DrawMiscellanious_0(float zoomScale, float[] simplifySteps) { }
        protected void __DrawMiscellanious_1() { }
        protected void __PostDraw(Action processContextMenu) { }
        protected bool __ProcessEvents(Event e, Vector2 scaledMousePosition, float zoomScale, Action onSelected) { return false; }

        protected NodeInternal __Clone(Type type, int uniqueIdentifier, object dataHolderObject)
        {
            // When the object is not a DataHolder, null is returned and no component is added.
            var holder = dataHolderObject as DataHolder;
            if (holder == null) return null;
            // type must derive from NodeInternal, or this cast throws.
            var clone = (NodeInternal)holder.gameObject.AddComponent(type);
            clone.uid = uniqueIdentifier;
            // rectTitle, rectProp, debugMode, onlyOnce and IsCompleted are not copied and keep
            // their defaults on the clone.
            clone.nodeType = nodeType;
            clone.connectType = connectType;
            clone.rectBack = rectBack;
            clone.labelWidth = labelWidth;
            clone.backColor = backColor;
            // The clone gets new points that refer back to it. node is null when the clone is not
            // a Node.
            clone.inPoint = inPoint == null ? null : new ConnectionPoint { node = clone as Node };
            clone.outPoint = outPoint == null ? null : new ConnectionPoint { node = clone as Node };
            // PostClone runs only after every copied field is set.
            clone.PostClone();
            return clone;
        }
    }
}
