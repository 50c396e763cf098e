/*
 * Exercises DataHolder's load, per-frame update, fast-forward, lookup and check methods on a
 * six-node graph built in the constructor and driven through Engine.Step and Engine.Run. xUnit
 * creates a new instance for each test, so every test starts from an Engine.Reset and a fresh
 * graph. Every static node callback appends a tagged string to seen, so the ordering assertions
 * read back the sequence in which the nodes fired. Dispose nulls those callbacks and resets the
 * engine again, and parallel execution is switched off for the assembly because these tests share
 * static Engine, Time and callback state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using telnotia;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModularClient.Tests
{
    // G1-G4: DataHolder with the real node classes, stepped frame by frame.
    public class FlowRuntimeTests : IDisposable
    {
        readonly DataHolder holder;
        readonly FlowStart flowStart;
        readonly UnitStart unit;
        readonly ActionStart action;
        readonly TimeDelay delay;
        readonly FlowEnd flowEnd;
        readonly HideObjectAsync hideAsync;
        readonly GameObject unitObject, hidden;
        /// <summary>
        /// Holds one tagged entry per callback call, such as "unit:Cover" or "end"; the tests
        /// compare the entries and their order.
        /// </summary>
        readonly List<string> seen = new List<string>();
        readonly ModularClient.Example.FlowGraph graph;

        public FlowRuntimeTests()
        {
            // Runs before any object is created here and runs again in Dispose, so each test's
            // objects are made after a reset.
            Engine.Reset();
            var go = new GameObject("DataHolder");
            holder = go.AddComponent<DataHolder>();
            unitObject = new GameObject("Unit1");
            hidden = new GameObject("Cover");

            // The nodes are added in this order, so the Load test sees ids 0 FlowStart, 1
            // UnitStart, 2 ActionStart, 3 TimeDelay, 4 FlowEnd and 5 HideObjectAsync. An Add given
            // a node connects the new node under it.
            var graph = new ModularClient.Example.FlowGraph(holder);
            flowStart = graph.Add<FlowStart>();
            flowStart.flowName = "Disassemble";
            flowStart.assembleName = "Pump disassembly";
            flowStart.active = true;
            unit = graph.Add<UnitStart>(flowStart);
            unit.unitName = "Cover";
            unit.unitObject = unitObject;
            action = graph.Add<ActionStart>(unit);
            action.actionName = "Unscrew";
            delay = graph.Add<TimeDelay>(action);
            // 500 here is 0.5 s, the wait the update test measures in scaled time.
            delay.delay = 500;
            flowEnd = graph.Add<FlowEnd>(delay);
            hideAsync = graph.Add<HideObjectAsync>(unit); // input-only: a sibling of the unit's child
            hideAsync.hiddenObjects = new[] { hidden };
            // The cover is hidden 0.2 s after the node starts: it is still active after the first
            // 0.04 s and inactive after a further 0.3 s.
            hideAsync.delays = new[] { 0.2f };
            // The local named graph hides the field, so it is stored here for the lookup test,
            // which adds a second flow to it.
            this.graph = graph;

            // These static hooks capture this instance's seen list, so Dispose must clear them.
            FlowStart.onUpdateProcessName = s => seen.Add("process:" + s);
            UnitStart.onUpdateUnitName = s => seen.Add("unit:" + s);
            UnitStart.onUpdateSlider = id => seen.Add("slider:" + id);
            ActionStart.onUpdateActionName = s => seen.Add("action:" + s);
            FlowEnd.onUpdateSliderCompleted = () => seen.Add("end");
        }

        public void Dispose()
        {
            // Every hook set in the constructor is nulled, so a later test that leaves one unset
            // does not write into this disposed instance's list.
            FlowStart.onUpdateProcessName = null;
            UnitStart.onUpdateUnitName = null;
            UnitStart.onUpdateSlider = null;
            ActionStart.onUpdateActionName = null;
            FlowEnd.onUpdateSliderCompleted = null;
            Engine.Reset();
        }

        [Fact]
        public void Load_chains_children_puts_input_only_nodes_as_siblings_and_finds_roots()
        {
            // The expected links follow the constructor's ids: 0→1→2→3→4, with 4 ending the chain
            // at -1. Node 5 is in node 1's siblings and has node 1 as its parent, but it is never
            // a childID.
            holder.Load(false);

            Assert.Equal(new List<int> { 0 }, holder.roots);
            Assert.Equal(1, holder.dic[0].childID);
            Assert.Equal(2, holder.dic[1].childID);
            Assert.Equal(new List<int> { 5 }, holder.dic[1].siblings);
            Assert.Equal(1, holder.dic[5].parentID);
            Assert.Equal(4, holder.dic[3].childID); // FlowEnd has no out-point but is still the child
            Assert.Equal(-1, holder.dic[4].childID);
        }

        [Fact]
        public void Update_runs_nodes_in_order_waits_for_the_delay_in_scaled_time_and_stops_at_time_scale_zero()
        {
            holder.Load(false);
            // The lookup gets lower case while flowName is "Disassemble", so the match must ignore
            // case; the lookup test checks the same with "ASSEMBLE".
            holder.AddActiveFlow(holder.FindStartFlow("disassemble"));

            // At time scale 0 a 0.1 s step fires nothing, not even FlowStart's callback.
            Time.timeScale = 0;
            Engine.Step(0.1f);
            Assert.Empty(seen);

            Time.timeScale = 1;
            // Four 0.01 s frames reach ActionStart. UnitStart reports slider 1 before its unit
            // name.
            for (int i = 0; i < 4; i++) Engine.Step(0.01f);
            Assert.Equal(new[] { "process:Pump disassembly", "slider:1", "unit:Cover", "action:Unscrew" }, seen);
            Assert.True(hidden.activeSelf); // the async sibling runs beside the unit's child

            // 0.3 s at scale 1 passes the hide's 0.2 s but leaves the 0.5 s delay unfinished.
            Engine.Run(0.3f, 0.01f);
            Assert.False(hidden.activeSelf); // hidden after its own 0.2 s
            Assert.DoesNotContain("end", seen); // 0.5 s delay not yet over

            Time.timeScale = 0.5f; // the remaining ~0.2 s of delay takes ~0.4 s of frames
            // 0.3 s at scale 0.5 adds about 0.15 s of scaled time, short of the roughly 0.2 s
            // left. The next 0.2 s adds 0.1 s more, which ends the delay and reaches FlowEnd.
            Engine.Run(0.3f, 0.01f);
            Assert.DoesNotContain("end", seen);
            Engine.Run(0.2f, 0.01f);
            Assert.Equal("end", seen[seen.Count - 1]);
            Assert.True(hideAsync.IsCompleted);
            // Reaching FlowEnd also removes the flow from the active set.
            Assert.Equal(0, holder.GetActiveFlowCount());
        }

        [Fact]
        public void FastUpdate_to_a_unit_then_ResetFlow_clears_every_node()
        {
            holder.Load(false);
            // Fast-forwards the tree rooted at node 0 up to id 2. Nodes before ActionStart report
            // at once, ActionStart does not, and the unit's async sibling hides the cover without
            // its 0.2 s wait.
            holder.FastUpdate(holder.GetTreeByID(0), 2);
            Assert.Equal(new[] { "process:Pump disassembly", "slider:1", "unit:Cover" }, seen);
            Assert.DoesNotContain("action:Unscrew", seen);
            Assert.False(hidden.activeSelf); // the unit's async sibling is fast-forwarded too

            // Running the flow normally for 1 s passes the 0.5 s delay. ResetFlow(0) must then
            // clear IsCompleted on every node, the sibling included.
            holder.AddActiveFlow(holder.GetTreeByID(0));
            Engine.Run(1f, 0.02f);
            Assert.True(flowEnd.IsCompleted);
            holder.ResetFlow(0);
            foreach (var n in holder.nodes) Assert.False(n.IsCompleted);
        }

        [Fact]
        public void Lookups_find_flows_units_and_start_nodes()
        {
            // A second root added before Load gets id 6.
            var second = graph.Add<FlowStart>();
            second.flowName = "Assemble";
            holder.Load(false);

            Assert.Same(holder.dic[6], holder.FindStartFlow("ASSEMBLE"));
            Assert.Null(holder.FindStartFlow("Missing"));
            // Only flowStart is returned because the second flow's active flag is left at its
            // default.
            Assert.Equal(new List<Node> { flowStart }, holder.FindActiveStartNode());
            var units = new List<Node>();
            // FindUnitNodes and FindStartNode return through their ref arguments: units collects
            // the UnitStart under flowStart, and start receives the root reached from flowEnd.
            holder.FindUnitNodes(flowStart, ref units);
            Assert.Equal(new List<Node> { unit }, units);
            Node start = null;
            holder.FindStartNode(flowEnd, ref start);
            Assert.Same(flowStart, start);
            Assert.Same(flowStart, holder.FindTypeOfRootNode(typeof(FlowStart)));
            // The same flowStart output yields false with unit's input point and true with
            // flowEnd's.
            Assert.False(holder.CheckConnectionValidation(unit.inPoint, flowStart.outPoint));
            Assert.True(holder.CheckConnectionValidation(flowEnd.inPoint, flowStart.outPoint));

            holder.AddActiveFlow(holder.dic[0]);
            // ResetDataHolder empties nodes, connections and roots, and it also drops the active
            // flow added just above.
            holder.ResetDataHolder();
            Assert.Empty(holder.nodes);
            Assert.Empty(holder.connections);
            Assert.Empty(holder.roots);
            Assert.Equal(0, holder.GetActiveFlowCount());
        }

        [Fact]
        public void CheckMissings_reports_a_node_without_its_in_point()
        {
            // Clearing ActionStart's input point makes CheckMissings print to Console. Console.Out
            // is swapped for a StringWriter and restored in finally, so a failure cannot leave the
            // runner's output redirected. The report names node 2 and a count of 1.
            action.inPoint = null;
            var output = new StringWriter();
            var old = Console.Out;
            Console.SetOut(output);
            try { holder.CheckMissings(); }
            finally { Console.SetOut(old); }

            Assert.Contains("Missing scripts<node.inpoint>(nodeId:2)", output.ToString());
            Assert.Contains("Missing scripts<node.inpoint or node.outpoint>(1 ea)", output.ToString());
        }
    }
}
