/*
 * Holds a node graph and runs it as timed flows. Node components and Connection components are
 * kept in public lists. Load turns them into Tree records keyed by node uid, each with a parent,
 * one continuing child and a list of sibling branches, and collects the trees with no parent as
 * roots. A start tree, such as one returned by FindStartFlow, is run by passing it to
 * AddActiveFlow. Update then calls Process on each active tree's node every frame and, once that
 * node reports IsCompleted, swaps the tree for its siblings and child, while FastUpdate, ResetFlow
 * and the Find helpers walk the same child chains without waiting on completion.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace telnotia
{
    using static ConnectionInternal;

    /// <summary>
    /// Because of this attribute, Awake and Update also run in edit mode, so Update steps active
    /// trees outside play mode whenever the editor calls it.
    /// </summary>
    [ExecuteInEditMode]
    public class DataHolder : MonoBehaviour
    {
        /// <summary>
        /// Default wiring and look for one node type: which connection points it has, its size, the
        /// width of its labels and its background color.
        /// </summary>
        public struct NodeInitial
        {
            public ConnectionType connectionType;
            public Vector2 bound;
            public int labelWidth;
            public Color backColor;

            public NodeInitial(ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
            {
                this.connectionType = connectionType;
                this.bound = bound;
                this.labelWidth = labelWidth;
                this.backColor = color;
            }
        };

        /// <summary>
        /// Entries follow the same order as NodeType, so a NodeType value's integer position finds
        /// that type's defaults; for example, entry 13 is HideObject and entry 17 is
        /// CameraDirectingAsync.
        /// </summary>
        public NodeInitial[] nodeInitials = new NodeInitial[]
        {
            new NodeInitial( ConnectionType.Output, new Vector2(320.0f, 320.0f), 100, Color.red), // 0.flowstart

            new NodeInitial( ConnectionType.Input, new Vector2(200.0f, 100.0f), 70, Color.red), // 1.flowend

            new NodeInitial( ConnectionType.Both, new Vector2(270.0f, 200.0f), 90, new Color(0.0f, 0.5f, 1.0f, 1.0f)), // 2.unitstart
            new NodeInitial( ConnectionType.Both, new Vector2(220.0f, 100.0f), 70, Color.gray), // 3.unit name update
            new NodeInitial( ConnectionType.Both, new Vector2(200.0f, 90.0f), 70, Color.gray), // 4.unit name remove

            new NodeInitial( ConnectionType.Both, new Vector2(250.0f, 100.0f), 90, new Color(0.14f, 0.64f, 0.41f, 1.0f)), // 5.action start
            new NodeInitial( ConnectionType.Both, new Vector2(250.0f, 120.0f), 90, Color.gray), // 6.action name update
            new NodeInitial( ConnectionType.Both, new Vector2(230.0f, 120.0f), 70, Color.gray), // 7.action name remove

            new NodeInitial( ConnectionType.Both, new Vector2(270.0f, 120.0f), 90, Color.gray), // 8.camera direction
            new NodeInitial( ConnectionType.Both, new Vector2(270.0f, 130.0f), 90, Color.gray), // 9.detail popup update
            new NodeInitial( ConnectionType.Both, new Vector2(280.0f, 130.0f), 90, Color.gray), // 10.animation update
            new NodeInitial( ConnectionType.Both, new Vector2(260.0f, 150.0f), 70, Color.gray), // 11.highlight update

            new NodeInitial( ConnectionType.Both, new Vector2(260.0f, 120.0f), 70, Color.gray), // 12.time delay
            new NodeInitial( ConnectionType.Both, new Vector2(250.0f, 120.0f), 80, Color.gray), // 13.hide object
            new NodeInitial( ConnectionType.Both, new Vector2(230.0f, 120.0f), 70, Color.gray), // 14.show object

            new NodeInitial( ConnectionType.Input, new Vector2(280.0f, 160.0f), 90, new Color(0.0f, 0.64f, 0.69f)), // 15.hideobject async
            new NodeInitial( ConnectionType.Input, new Vector2(300.0f, 160.0f), 90, new Color(0.0f, 0.64f, 0.69f)), // 16.action name update async
            new NodeInitial( ConnectionType.Input, new Vector2(300.0f, 120.0f), 90, new Color(0.0f, 0.64f, 0.69f)) // 17.actioncamera direction async
        };

        [HideInInspector]
        public List<Node> nodes = new List<Node>();

        [HideInInspector]
        public List<Connection> connections = new List<Connection>();

        /// <summary>
        /// Tree record for each node, keyed by its uid; it is rebuilt by Load and read by every
        /// traversal and by Update.
        /// </summary>
        public Dictionary<int, Tree> dic = new Dictionary<int, Tree>();

        /// <summary>
        /// Uids of the trees that no connection points into after Load; FindStartFlow,
        /// FindTypeOfRootNode and FindActiveStartNode search only here.
        /// </summary>
        [HideInInspector]
        public List<int> roots = new List<int>();

        /// <summary>
        /// Trees whose node Update is currently processing; each finished tree is replaced by its
        /// sibling trees and its child tree.
        /// </summary>
        private List<Tree> activeTrees = new List<Tree>();
        /// <summary>
        /// Scratch lists cleared at the start of each Update, so that activeTrees is changed only
        /// after its foreach ends; changing a List while enumerating it throws
        /// InvalidOperationException.
        /// </summary>
        private List<Tree> treesToRemove = new List<Tree>();
        private List<Tree> treesToAdd = new List<Tree>();

        public static Action onRegisterEventHandler;

        private void Awake()
        {
            // hide the holder in the inspector.
            gameObject.hideFlags = HideFlags.HideInInspector;
        }

        /// <summary>
        /// Empties all graph collections and run-time collections at once, including the active
        /// trees, without calling Reinit on any node.
        /// </summary>
        public void ResetDataHolder()
        {
            nodes.Clear();
            connections.Clear();
            dic.Clear();
            roots.Clear();
            activeTrees.Clear();
            treesToRemove.Clear();
            treesToAdd.Clear();
        }

        public void FixTypeOfNodes()
        {
        }

        public Node AddNode(NodeType type, Vector2 position)
        {
            return null;
        }

        /// <summary>
        /// Returns false when some connection already joins the same pair of nodes in the same
        /// direction. The nodes are compared by uid, not by connection point, so a second link
        /// between the two nodes through other points also returns false. Entries with a destroyed
        /// or unset part are skipped, because Unity's == treats destroyed objects as null. Both
        /// arguments must have their node set, since it is read unchecked.
        /// </summary>
        public bool CheckConnectionValidation(ConnectionPoint inPoint, ConnectionPoint outPoint)
        {
            foreach (var conn in connections)
            {
                if (conn == null) continue;
                if (conn.inPoint == null) continue;
                if (conn.inPoint.node == null) continue;
                if (conn.outPoint == null) continue;
                if (conn.outPoint.node == null) continue;
                // already exists connection then return false.
                if (conn.inPoint.node.uid == inPoint.node.uid &&
                    conn.outPoint.node.uid == outPoint.node.uid)
                {
                    return false;
                }
            }
            return true;
        }

        public Connection AddConnection(ConnectionPoint inPoint, ConnectionPoint outPoint, Action<Connection> onClickRemoveConnection)
        {
            // Each connection is a component on the holder's own GameObject, and the list keeps a
            // reference to it; no duplicate check is made here, which is left to
            // CheckConnectionValidation.
            Connection conn = gameObject.AddComponent<Connection>();
            conn.inPoint = inPoint;
            conn.outPoint = outPoint;
            conn.onClickRemoveConnection = onClickRemoveConnection;
            connections.Add(conn);

            return conn;
        }

        public void Draw(Rect area, float zoomScale)
        {
        }

        public void PostGUIArea(Rect area, float zoomScale)
        {
        }

        public Node OnClickCopyNode(Node source)
        {
            return null;
        }

        public void RemoveMissingComponents()
        {
        }

        public void OnClickRemoveNode(NodeInternal n)
        {
        }

        public void RemoveConnection(Connection c)
        {
        }

        public void CloneNodes(Action<Node> onClickCopyNode, Action<Node> onClickRemoveNode, Action<ConnectionPoint> onClickInPoint, Action<ConnectionPoint> onClickOutPoint, bool debugMode)
        {
        }

        public void RemoveNodes()
        {
        }

        /// <summary>
        /// Searches by uid, hands only the first match to OnClickRemoveNode and stops there.
        /// </summary>
        public void RemoveNode(int id)
        {
            foreach (Node n in nodes)
            {
                if (n.uid == id)
                {
                    OnClickRemoveNode(n);
                    break;
                }
            }
        }

        public void OnDebugModeChanged(bool mode)
        {
        }

        public bool ProcessNodeEvents(Event e, Vector2 scaledMousePos, float zoomScale, Rect area)
        {
            return false;
        }

        public void OnSelected(NodeInternal node)
        {
        }

        private void OnAllDeselected()
        {
        }

        public bool FindNodeByID(int id)
        {
            return false;
        }

        public void DeselectAllByFinder()
        {
        }

        private void OnActiveChanged(NodeInternal node)
        {
        }

        private void OnUseReverseChanged(Node node)
        {
        }

        public void RegisterHandler(Node node, Action<Node> onClickCopyNode, Action<Node> onClickRemoveNode, Action<ConnectionPoint> onClickInPoint, Action<ConnectionPoint> onClickOutPoint, bool debugMode)
        {
        }

        public void RegisterHandlers(Action<Node> onClickCopyNode, Action<Node> onClickRemoveNode, Action<ConnectionPoint> onClickInPoint, Action<ConnectionPoint> onClickOutPoint, Action<Connection> onClickRemoveConnection)
        {
        }

        private void OnClickCopyFlow(Node node)
        {
        }

        void GetCopyList(Node node, ref List<Node> list)
        {
        }

        public void SelectByRect(Rect area, Rect rcScaled)
        {
        }

        /// <summary>
        /// Returns the smallest non-negative uid that no node uses, by sorting the uids and walking
        /// them against a counter 0, 1, 2 until one differs. For example, uids {3, 0, 1} sort to
        /// {0, 1, 3}; the counter reaches 2 where 3 sits, so 2 is returned. With {0, 1, 2} no gap
        /// appears and the count, 3, is returned; with no nodes the result is 0.
        /// </summary>
        int CreateUniqueIdentifier()
        {
            List<int> ids = new List<int>();

            foreach (Node n in nodes)
            {
                ids.Add(n.uid);
            }

            ids.Sort();
            int retval = -1;

            int checkId = 0;
            foreach (var id in ids)
            {
                if (id != checkId)
                {
                    retval = checkId;
                    break;
                }
                checkId++;
            }

            if (retval == -1)
            {
                retval = ids.Count;
            }

            return retval;
        }

        void ClearLog()
        {
        }

        /// <summary>
        /// Only reports and changes nothing. It counts null node entries and null connection
        /// entries, which the log calls missing scripts. It also counts nodes whose connection type
        /// needs an in point or out point that is absent, so a Both node lacking both points adds
        /// 2. Per-node lines are logged in red and totals in yellow, using console rich text.
        /// </summary>
        public void CheckMissings()
        {
            ClearLog();

            Debug.LogFormat("Processing to check missing scripts => nodes({0}ea), connections({1}ea)", nodes.Count, connections.Count);

            int nodeMissingCount = 0, nodeInOutMissingCount = 0, conMissingCount = 0;
            foreach (Node n in nodes)
            {
                if (n == null) { nodeMissingCount++; continue; }

                if (n.connectType == ConnectionType.Input || n.connectType == ConnectionType.Both)
                {
                    if (n.inPoint == null)
                    {
                        Debug.LogFormat("<color=red>Missing scripts<node.inpoint>(nodeId:{0}) exists in nodes.</color>", n.uid);
                        nodeInOutMissingCount++;
                    }
                }
                if (n.connectType == ConnectionType.Output || n.connectType == ConnectionType.Both)
                {
                    if (n.outPoint == null)
                    {
                        Debug.LogFormat("<color=red>Missing scripts<node.outpoint>(nodeId:{0}) exists in nodes.</color>", n.uid);
                        nodeInOutMissingCount++;
                    }
                }
                
            }

            foreach (Connection c in connections)
            {
                if (c == null) { conMissingCount++; continue; }
            }

            if (nodeMissingCount > 0)
            {
                Debug.LogFormat("<color=yellow>Missing scripts<node>({0} ea) exists in nodes.</color>", nodeMissingCount);
            }

            if (nodeInOutMissingCount > 0)
            {
                Debug.LogFormat("<color=yellow>Missing scripts<node.inpoint or node.outpoint>({0} ea) exists in nodes.</color>", nodeInOutMissingCount);
            }

            if (conMissingCount > 0)
            {
                Debug.LogFormat("<color=yellow>Missing scripts({0} ea) exists in connections.</color>", conMissingCount);
            }
        }

        public void RemoveMissings()
        {
            Debug.Log("Processing to remove missing scripts. - preparing!");
        }

        //Load tree
        public void Load(bool debuggable)
        {

            // With no nodes it returns before clearing, so dic and roots keep whatever an earlier
            // Load built.
            if (nodes.Count == 0) return;

            dic.Clear();
            roots.Clear();

            //Process individual nodes into trees
            foreach (var n in nodes)
            {
                // Every node gets a tree before any connection is read, so the loop below can
                // index dic by either end; uids must be unique, because Dictionary.Add throws on a
                // repeated key.
                var t = new Tree()
                {
                    nodeID = n.uid,
                    parentID = -1,
                    childID = -1,
                    siblings = new List<int>()
                };
                dic.Add(n.uid, t);
            }

            //Process connections
            foreach (Connection c in connections)
            {
                // The out node is upstream and the in node is downstream, as the parentID
                // assignment below records.
                int outNodeId = c.outPoint.node.uid;
                int inNodeId = c.inPoint.node.uid;

                Node inNode = nodes.Find(x => x.uid == inNodeId);
                // The downstream node becomes the single continuing child when it has an out point
                // of its own or is a FlowEnd; otherwise it is a dead-end branch stored in
                // siblings. If one node feeds two continuing nodes, the later connection
                // overwrites childID. For example, start node 0 linked to node 1, which has an out
                // point, and to node 2, which has none, gives tree 0 childID 1 and siblings {2}.
                if (inNode.outPoint != null || inNode.GetType() == typeof(FlowEnd))
                {
                    dic[outNodeId].childID = inNodeId;
                }
                else
                {
                    dic[outNodeId].siblings.Add(inNodeId);
                }
                // A node fed by several connections keeps only the last one as its parent.
                dic[inNodeId].parentID = outNodeId;
            }

            // add roots
            foreach (var n in dic)
            {
                var t = n.Value;
                // Any tree still at parentID -1 has nothing upstream and becomes a root.
                if (t.parentID == -1)
                {
                    roots.Add(t.nodeID);
                }
            }

            // test tree.
            if (debuggable)
            {
                foreach (var rn in roots)
                {
                    DebugTraverse(dic[rn]);
                }
            }
        }

        /// <summary>
        /// Logs the tree's node, then each sibling, then recurses along childID only, so a
        /// sibling's own chain is not visited; it stops quietly if no node exists for the tree.
        /// </summary>
        private void DebugTraverse(Tree tree)
        {
            Node n = nodes.Find(x => x.uid == tree.nodeID);
            if (n == null) return;
            Debug.LogFormat("main> uid: {0}, type: {1}, parent: {2}, child: {3}, sibling count: {4}", tree.nodeID, n.GetType(), tree.parentID, tree.childID, tree.siblings.Count);
            foreach (var sid in tree.siblings)
            {
                Node siblingNode = nodes.Find(x => x.uid == sid);
                Tree siblingTree = dic[sid];
                Debug.LogFormat("sibling> uid: {0}, type: {1}, parent: {2}", siblingTree.nodeID, siblingNode.GetType(), siblingTree.parentID);
            }

            if (tree.childID != -1) DebugTraverse(dic[tree.childID]);
        }

        /// <summary>
        /// Returns null when no node has the uid; the list is scanned twice, once to test and once
        /// to fetch.
        /// </summary>
        public Node GetNodeByID(int id)
        {
            if (nodes.Exists(x => x.uid == id))
            {
                return nodes.Find(x => x.uid == id);
            }
            return null;
        }

        /// <summary>
        /// Returns null when Load built no tree for the id.
        /// </summary>
        public Tree GetTreeByID(int id)
        {
            Tree tree = null;
            if (dic.TryGetValue(id, out tree))
            {
                return tree;
            }

            return tree;
        }

        /// <summary>
        /// Returns the first root whose node's runtime type is exactly the given type; subclasses
        /// do not match.
        /// </summary>
        public Node FindTypeOfRootNode(Type type)
        {
            foreach (int rootId in roots)
            {
                Node n = GetNodeByID(rootId);
                if (n.GetType() != type) continue;

                return n;
            }

            return null;
        }

        public void TestTry()
        {
        }

        /// <summary>
        /// Only raises the values passed in, so the caller's starting values act as a floor. For
        /// example, starting at 0 and 0 with node rectangles ending at (400, 150) and (250, 300)
        /// leaves 400 and 300.
        /// </summary>
        public void GetMaxPositionOfEdgeNode(ref float maxHorizontal, ref float maxVertical)
        {
            foreach (Node n in nodes)
            {
                if (maxHorizontal < n.rectBack.xMax) maxHorizontal = n.rectBack.xMax;
                if (maxVertical < n.rectBack.yMax) maxVertical = n.rectBack.yMax;
            }
        }

        public List<Vector2> GetPositionsOfFlowStartNodes()
        {
            List<Vector2> list = new List<Vector2>();

            return list;
        }

        public bool Optimize()
        {
            return false;
        }

        /// <summary>
        /// Applies a flow at once: FastProcess runs on the tree's node and its siblings, then the
        /// method recurses down the child chain, with no completion checks or frame waits.
        /// endNodeID names a node to stop before, and that node is not processed; -1 runs to the
        /// end of the chain. For example, chain 0 to 4 to 7 with endNodeID 7 fast-processes 0, 4
        /// and their siblings only.
        /// </summary>
        public void FastUpdate(Tree tree, int endNodeID = -1)
        {
            Node n = GetNodeByID(tree.nodeID);
            if (n == null) return;

            n.FastProcess();

            foreach (var sid in tree.siblings)
            {
                GetNodeByID(sid).FastProcess();
            }

            if (tree.childID == -1) return;

            // completed.
            if (endNodeID != -1 && endNodeID == tree.childID) return;

            Tree childTree = GetTreeByID(tree.childID);
            if (childTree == null) return;

            FastUpdate(childTree, endNodeID);
        }


        /// <summary>
        /// Unless time is paused with timeScale 0, calls Process on the node of every active tree,
        /// and keeps calling it each frame until that node reports IsCompleted. The finished tree
        /// then leaves the list and its sibling trees and child tree join it, so branches run
        /// alongside the main chain from the next frame on. For example, active {A}, where A
        /// completes with siblings {S} and child B, becomes {S, B}.
        /// </summary>
        private void Update()
        {
            if (Time.timeScale == 0) return;

            // start/update/complete roots.
            treesToRemove.Clear();
            treesToAdd.Clear();
            foreach (var tree in activeTrees)
            {
                // update this node.
                Node node = GetNodeByID(tree.nodeID);
                if (node != null)
                {
                    node.Process();

                    // check if completed this node.
                    if (node.IsCompleted)
                    {
                        treesToRemove.Add(tree);

                        foreach (var sid in tree.siblings)
                        {
                            // A -1 in siblings is skipped, in the same way as a sibling with no
                            // tree.
                            if (sid == -1) continue;

                            Tree sTree = GetTreeByID(sid);
                            if (sTree == null) continue;

                            treesToAdd.Add(sTree);
                        }

                        if (tree.childID != -1)
                        {
                            Tree childTree = GetTreeByID(tree.childID);
                            if (childTree != null)
                            {
                                treesToAdd.Add(childTree);
                            }
                        }
                    }
                }
            }

            // remove the root in the list.
            foreach (var tree in treesToRemove)
            {
                activeTrees.Remove(tree);
            }

            // add the sibling or child in the list.
            foreach (var tree in treesToAdd)
            {
                activeTrees.Add(tree);
            }
        }

        /// <summary>
        /// Searches only roots for a node whose type is exactly FlowStart and whose flowName
        /// matches ignoring case, and returns its tree, or null if none matches. The root's
        /// flowName must be set, since Equals is called on it.
        /// </summary>
        public Tree FindStartFlow(string flowName)
        {
            foreach (var rootId in roots)
            {
                Node n = GetNodeByID(rootId);
                if (n == null) continue;
                if (n.GetType() != typeof(FlowStart)) continue;

                FlowStart fs = n as FlowStart;

                if (fs.flowName.Equals(flowName, StringComparison.OrdinalIgnoreCase))
                {
                    var t = GetTreeByID(fs.uid);
                    if (t != null) return t;
                }
            }

            return null;
        }

        public int GetActiveFlowCount()
        {
            return activeTrees.Count;
        }

        /// <summary>
        /// Update starts processing the tree the next time it runs; null is ignored.
        /// </summary>
        public void AddActiveFlow(Tree tree)
        {
            if (tree == null) return;
            activeTrees.Add(tree);
        }

        /// <summary>
        /// Calls Reinit on the node of each active tree but leaves the list as it is;
        /// ClearActiveTrees does the same and then empties the list.
        /// </summary>
        public void ResetActiveTrees()
        {
            foreach (var tree in activeTrees)
            {
                Node node = GetNodeByID(tree.nodeID);
                if (node != null) node.Reinit();
            }
        }

        /// <summary>
        /// Calls Reinit on the node for nodeID, on its siblings and, through recursion, on the
        /// whole child chain below it; the siblings' own chains are not followed.
        /// </summary>
        public void ResetFlow(int nodeID)
        {
            Tree tree = GetTreeByID(nodeID);
            if (tree == null) return;

            Node node = GetNodeByID(tree.nodeID);
            if (node != null) node.Reinit();

            foreach (var sid in tree.siblings)
            {
                Node sibling = GetNodeByID(sid);
                if (sibling != null) sibling.Reinit();
            }

            if (tree.childID != -1)
            {
                ResetFlow(tree.childID);
            }
        }

        public void ClearActiveTrees()
        {
            foreach (var tree in activeTrees)
            {
                Node node = GetNodeByID(tree.nodeID);
                if (node != null) node.Reinit(); // initialize the settings.
            }
            activeTrees.Clear();
        }

        /// <summary>
        /// Returns null, not an empty list, when no root FlowStart has active set.
        /// </summary>
        public List<Node> FindActiveStartNode()
        {
            List<Node> list = null;

            foreach (var rootId in roots)
            {
                Node n = GetNodeByID(rootId);
                if (n == null) continue;
                if (n.GetType() != typeof(FlowStart)) continue;
                var fs = n as FlowStart;

                if (fs.active)
                {
                    if (list == null) list = new List<Node>();
                    list.Add(n);
                }
            }

            return list;
        }

        /// <summary>
        /// Walks from node down the child chain, including node itself, and appends each UnitStart
        /// node to the caller's list, which must not be null; sibling branches are not searched.
        /// </summary>
        public void FindUnitNodes(Node node, ref List<Node> unitNodes)
        {
            if (node.TypeEquals(NodeType.UnitStart)) unitNodes.Add(node);

            Tree tree = GetTreeByID(node.uid);
            if (tree == null) return;

            if (tree.childID == -1) return;
            FindUnitNodes(GetNodeByID(tree.childID), ref unitNodes);
        }

        /// <summary>
        /// Climbs parent links from thisNode until it reaches a FlowStart and stores it in
        /// startNode; if the climb ends first, startNode keeps the value the caller passed in.
        /// </summary>
        public void FindStartNode(Node thisNode, ref Node startNode)
        {
            if (thisNode.TypeEquals(NodeType.FlowStart))
            {
                startNode = thisNode;
                return;
            }

            // keep finding.
            Tree tree = GetTreeByID(thisNode.uid);
            if (tree != null)
            {
                if (tree.parentID != -1)
                {
                    Node parentNode = GetNodeByID(tree.parentID);
                    if (parentNode != null)
                    {
                        FindStartNode(parentNode, ref startNode);
                    }
                }
            }
        }

        /// <summary>
        /// Link record built by Load for one node: parentID is the upstream node, childID is the
        /// single downstream node the flow continues to, and siblings are the downstream branches
        /// that end there; -1 means no parent or no child.
        /// </summary>
        public class Tree
        {
            public int nodeID;
            public int parentID;
            public int childID;
            public List<int> siblings;
        }

        public enum NodeType
        {
            FlowStart,
            FlowEnd,
            UnitStart,
            UnitNameUpdate,
            UnitNameRemove,
            ActionStart,
            ActionNameUpdate,
            ActionNameRemove,
            CameraDirecting,
            DetailPopupUpdate,
            AnimationUpdate,
            HighlightUpdate,
            TimeDelay,
            HideObject,
            ShowObject,
            HideObjectAsync,
            ActionNameUpdateAsync,
            CameraDirectingAsync,
        }

        public static float[] simplifyStep = { 0.6f, 0.3f };
    }
}
