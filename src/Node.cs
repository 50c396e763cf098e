/*
 * Base node for the sequence graph. It wraps the NodeInternal double-underscore helpers with
 * initialization, cloning, drawing and input handling, and exposes Action callbacks for an owner
 * to set. Initialize sets the node up, then links its input and/or output connection point back to
 * this node according to the connection type. Draw and then PostDraw render the node, showing
 * detail only above zoom thresholds in simplifySteps. ProcessEvents forwards input and raises
 * onSelected. Subclasses in this code override Process, FastProcess and Reinit to do their step's
 * work.
 */
using System;
using UnityEngine;

namespace telnotia
{
        public class Node : NodeInternal
        {
                /// <summary>
                /// The owner sets these callbacks. Where one is raised, it receives this node, and
                /// a null callback is skipped.
                /// </summary>
                public Action<Node> onClickCopyNode;
                public Action<Node> onClickRemoveNode;
                public Action<Node> onSelected;
                public Action<Node> onActiveChanged;
                public Action<Node> onUseReverseChanged;

                public Node() {}

                public virtual void Initialize(int id, Vector2 position, object nodeType, ConnectionInternal.ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
                {
                        __Initialize(id, position, nodeType, connectionType, bound, labelWidth, color);

                        // Only the sides that the connection type provides get a back-reference:
                        // Input sets inPoint, Output sets outPoint, and Both sets both.
                        if (connectType == ConnectionInternal.ConnectionType.Both || connectType == ConnectionInternal.ConnectionType.Input)
                                inPoint.node = this;

                        if (connectType == ConnectionInternal.ConnectionType.Both || connectType == ConnectionInternal.ConnectionType.Output)
                                outPoint.node = this;

                        ResetSnapSides();
                }

                protected virtual void ProcessContextMenu()
                {
                
                }
                
                public override void PostClone()
                {
                        base.PostClone();

                        // A clone gets its snap sides reset, just as a freshly initialized node
                        // does.
                        ResetSnapSides();
                }

                #region "Draw Methods"

                public void DrawSeparator()
                {
                        // The default separator color is an opaque mid grey, with 0.35 on each
                        // color channel.
                        DrawSeparator(new Color(0.35f, 0.35f, 0.35f, 1f));
                }
                
                public void DrawSeparator(Color color)
                {
                }

                protected void OnClickCopyNode()
                {
                }

                protected void OnClickRemoveNode()
                {
                        if (onClickRemoveNode != null)
                                onClickRemoveNode(this);
                }
                
                #endregion

                public void OnDebugModeChanged(bool mode)
                {
                        // Draw reads debugMode and only enters the debug branch when the zoom is
                        // above simplifySteps[0].
                        debugMode = mode;
                }

                protected override void InitStyles() 
                {
                        base.InitStyles();
                }

                public override void Draw(float zoomScale, float[] simplifySteps)
                {
                        base.Draw(zoomScale, simplifySteps);

                        // !IMPORTANT : because the original draw function doesn't draw boxedstyle when the zoomscale is lower than simplifysteps[1] and startdrag is true. 
                        if (zoomScale > simplifySteps[1])
                        {
                                // Points and the title area are drawn only when the zoom is above
                                // simplifySteps[1]. For example, with steps {0.5, 0.75}, a zoom of
                                // 0.8 draws them and a zoom of 0.6 does not.
                                __DrawPoints();

                                #region "Title"
                                GUILayout.BeginArea(rectTitle);
                                GUILayout.Space(2);
                                GUILayout.EndArea();
                                #endregion
                        }

                        // The property area is opened at every zoom level, and EndArea must close
                        // it after its contents.
                        GUILayout.BeginArea(rectProp);
                        if (debugMode && zoomScale > simplifySteps[0])
                        {
                                GUI.enabled = false;
                                GUI.enabled = true;
                        }
                        __DrawMiscellanious_0(zoomScale, simplifySteps);
                        GUILayout.EndArea();

                        __DrawMiscellanious_1();
                }

                public void PostDraw(float zoomScale, float[] simplifySteps)
                {
                        // Below the first simplify step PostDraw returns early, so
                        // ProcessContextMenu is not passed to the helper.
                        if (zoomScale < simplifySteps[0]) return;

                        __PostDraw(ProcessContextMenu);
                }

                private void OnProcessSelected()
                {
                        if (onSelected != null)
                                onSelected(this);
                }

                public bool ProcessEvents(Event e, Vector2 scaledMousePosition, float zoomScale)
                {
                        // This returns the helper's result. OnProcessSelected is passed in so that
                        // a selection raises onSelected.
                        return __ProcessEvents(e, scaledMousePosition, zoomScale, OnProcessSelected);
                }

                public Node Clone(int uniqueIdentifier, object dataHolderObject)
                {
                        // Passing the runtime type makes the clone the same subclass. The as cast
                        // yields null if the helper returns something that is not a Node.
                        return __Clone(GetType(), uniqueIdentifier, dataHolderObject) as Node;
                }
        }
}
