/*
 * Checks single node types outside a running flow: each test adds nodes to a FlowGraph in a small
 * scene and steps Engine in 0.05 s frames. RunUntilDone calls Process once and then again after
 * every frame, as a running flow would. Frames only steps, for nodes whose single Process call
 * sets off timed entries that carry on without further calls. Delays count scaled time. Reinit and
 * FastProcess are shown to restart or fast-forward a node, even without its target or Animation.
 * Support.NewRun runs before and after every test.
 */
using System;
using System.Collections.Generic;
using HighlightingSystem;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using Xunit;

namespace ModularClient.Tests
{
    // G2: each node type's own rules, stepped frame by frame in a small scene.
    public class NodeRuleTests : IDisposable
    {
        readonly FlowGraph graph;
        readonly GameObject part;
        public NodeRuleTests()
        {
            Support.NewRun();
            FlowGraph g = null;
            GameObject p = null;
            Support.Scene("Nodes", () =>
            {
                g = new FlowGraph(new GameObject("DataHolder").AddComponent<DataHolder>());
                p = new GameObject("Part");
            });
            graph = g;
            part = p;
        }
        public void Dispose() => Support.NewRun();

        /// <summary>
        /// The 1e-4 margin keeps float build-up from adding a frame: 0.15 s gives exactly three
        /// 0.05 s steps.
        /// </summary>
        static void Frames(float seconds) { for (float t = 0; t < seconds - 1e-4f; t += 0.05f) Engine.Step(0.05f); }

        /// <summary>
        /// For 0.7 s this is one Process call, then 14 steps, each followed by Process.
        /// </summary>
        void RunUntilDone(Node n, float seconds) { n.Process(); for (float t = 0; t < seconds - 1e-4f; t += 0.05f) { Engine.Step(0.05f); n.Process(); } }

        [Fact]
        public void Show_hide_delay_and_highlight_wait_their_delay_in_scaled_time()
        {
            // At scale 0.5 each 0.05 s frame adds 0.025 s. The first 0.7 s falls short of 400 ms,
            // and the extra 0.15 s adds 0.075 s, passing it.
            Time.timeScale = 0.5f;
            var hide = graph.Add<HideObject>();
            hide.target = part;
            hide.delay = 400;
            RunUntilDone(hide, 0.7f);   // 0.35 s of scaled time
            Assert.True(part.activeSelf);
            Assert.False(hide.IsCompleted);
            RunUntilDone(hide, 0.15f);
            Assert.False(part.activeSelf);
            Assert.True(hide.IsCompleted);

            var show = graph.Add<ShowObject>();
            show.target = part;
            show.delay = 200;
            // ShowObject at 200 ms: 0.3 s of frames gives 0.15 s scaled, too short, and 0.15 s
            // more brings 0.225 s, so the part is shown.
            RunUntilDone(show, 0.3f);
            Assert.False(part.activeSelf);
            RunUntilDone(show, 0.15f);
            Assert.True(show.IsCompleted && part.activeSelf);

            var highlight = graph.Add<HighlightUpdate>();
            highlight.target = part;
            highlight.color = Color.red;
            highlight.delay = 200;
            // The first Process adds a Highlighter that flashes the given colour. Once the node
            // completes, the component has been removed.
            highlight.Process();
            Assert.True(part.GetComponent<Highlighter>().flashing);
            Assert.Equal(Color.red, part.GetComponent<Highlighter>().flashColor1);
            RunUntilDone(highlight, 0.45f);
            Assert.True(highlight.IsCompleted);
            Assert.Null(part.GetComponent<Highlighter>());

            var wait = graph.Add<TimeDelay>();
            wait.delay = 100;
            // At scale 0, 1 s of frames adds no time, so the 100 ms wait only ends after the scale
            // returns to 1.
            Time.timeScale = 0;
            RunUntilDone(wait, 1f);
            Assert.False(wait.IsCompleted);
            Time.timeScale = 1;
            RunUntilDone(wait, 0.15f);
            Assert.True(wait.IsCompleted);
        }

        [Fact]
        public void AnimationUpdate_completes_when_its_clip_ends_forward_or_reversed()
        {
            // The clip lasts 0.5 s. Played forward it must end with the state's time at the clip
            // length; reversed, at 0.
            var clip = new AnimationClip { name = "Take", length = 0.5f };
            part.AddComponent<Animation>().AddClip(clip, clip.name);
            var anim = graph.Add<AnimationUpdate>();
            anim.target = part;
            anim.aniClip = clip;
            RunUntilDone(anim, 0.3f);
            Assert.False(anim.IsCompleted);
            Assert.True(part.GetComponent<Animation>().isPlaying);
            // 0.3 s plus 0.35 s passes the 0.5 s clip.
            RunUntilDone(anim, 0.35f);
            Assert.True(anim.IsCompleted);
            Assert.Equal(0.5f, part.GetComponent<Animation>()["Take"].time);

            // Reinit clears completion so the same node can play again, this time reversed.
            anim.Reinit();
            anim.reverseAnimation = true;
            RunUntilDone(anim, 0.7f);
            Assert.True(anim.IsCompleted);
            Assert.Equal(0f, part.GetComponent<Animation>()["Take"].time);
        }

        [Fact]
        public void Animation_and_unit_nodes_without_their_object_or_Animation_complete_and_fast_forward()
        {
            var clip = new AnimationClip { name = "Take", length = 0.5f };
            var anim = graph.Add<AnimationUpdate>();
            // Without an Animation component the node completes on its own. FastProcess must
            // return with no Animation and again with a null target.
            anim.target = part; // no Animation component
            anim.aniClip = clip;
            RunUntilDone(anim, 0.1f);
            Assert.True(anim.IsCompleted);
            anim.FastProcess();
            anim.target = null;
            anim.FastProcess();

            var unit = graph.Add<UnitStart>();
            // A UnitStart with a clip but no unit object completes on its first Process.
            unit.aniClip = clip; // no unit object
            unit.Process();
            Assert.True(unit.IsCompleted);
            unit.FastProcess();
            unit.Reinit();
        }

        [Fact]
        public void Async_nodes_complete_after_their_longest_delay_when_that_entry_is_empty()
        {
            var names = new List<string>();
            ActionNameUpdateAsync.onActionNameUpdateAsync = n => names.Add(n);
            var async = graph.Add<ActionNameUpdateAsync>();
            // The empty entry has the longest delay. The callback fires only for "first", yet
            // completion waits for the 0.2 s entry.
            async.actionNames = new[] { "first", "" };
            async.timelines = new[] { "a", "b" };
            async.delays = new[] { 0.1f, 0.2f };
            RunUntilDone(async, 0.25f);
            Assert.Equal(new[] { "first" }, names);
            Assert.True(async.IsCompleted);

            var hide = graph.Add<HideObjectAsync>();
            // Likewise, the null object at 0.2 s is skipped, but the node completes only after
            // that entry.
            hide.hiddenObjects = new[] { part, null };
            hide.delays = new[] { 0.1f, 0.2f };
            RunUntilDone(hide, 0.25f);
            Assert.False(part.activeSelf);
            Assert.True(hide.IsCompleted);

            new GameObject("Camera").AddComponent<CameraSmooth>();
            var camera = graph.Add<CameraDirectingAsync>();
            // An empty orbital name, with a CameraSmooth present in the scene.
            camera.orbitals = new[] { "" };
            camera.timelines = new[] { "a" };
            camera.delays = new[] { 0.1f };
            RunUntilDone(camera, 0.15f);
            Assert.True(camera.IsCompleted);
        }

        [Fact]
        public void Async_nodes_fire_each_entry_after_its_delay_and_complete_with_the_last()
        {
            var names = new List<string>();
            ActionNameUpdateAsync.onActionNameUpdateAsync = n => names.Add(n);
            var async = graph.Add<ActionNameUpdateAsync>();
            async.actionNames = new[] { "first", "second", "" };
            async.timelines = new[] { "a", "b", "c" };
            // Delays are not in order. At 0.15 s only the 0.1 s entry has fired. By 0.35 s the 0.3
            // s entry has fired too and the node is complete, though the empty third entry waited
            // only 0.2 s.
            async.delays = new[] { 0.1f, 0.3f, 0.2f };
            async.Process();
            Frames(0.15f);
            Assert.Equal(new[] { "first" }, names);
            Assert.False(async.IsCompleted);
            Frames(0.2f);
            Assert.Equal(new[] { "first", "second" }, names);
            Assert.True(async.IsCompleted);

            var other = new GameObject("Other");
            var hide = graph.Add<HideObjectAsync>();
            hide.hiddenObjects = new[] { part, other };
            // Here the first object has the longer delay: other hides at 0.1 s and part at 0.2 s,
            // when the node also completes.
            hide.delays = new[] { 0.2f, 0.1f };
            hide.Process();
            Frames(0.15f);
            Assert.True(part.activeSelf);
            Assert.False(other.activeSelf);
            Assert.False(hide.IsCompleted);
            Frames(0.1f);
            Assert.False(part.activeSelf);
            Assert.True(hide.IsCompleted);
        }

        [Fact]
        public void A_node_replayed_after_Reinit_starts_again_from_the_beginning()
        {
            var show = graph.Add<ShowObject>();
            show.target = part;
            show.delay = 200;
            // The part starts hidden so that the show can be seen.
            part.SetActive(false);
            RunUntilDone(show, 0.1f);
            show.Reinit();                // restarted half-way: the pending show is dropped
            Assert.False(show.IsCompleted);
            RunUntilDone(show, 0.15f);
            Assert.False(part.activeSelf); // a fresh 0.2 s from the restart
            // 0.1 s more makes about 0.25 s since the restart, past 0.2 s, so the part is shown.
            RunUntilDone(show, 0.1f);
            Assert.True(part.activeSelf);
        }
    }
}
