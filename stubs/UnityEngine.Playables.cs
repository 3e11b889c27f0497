// Stand-in for Unity's Playables API (namespace UnityEngine.Playables, with UnityEngine's
// ExposedReference<T> and IExposedPropertyTable that it uses). Plain: nothing here plays a graph
// (there is no timeline player); a graph only holds the playables created in it, each with its
// behaviour and its input slots, for the timeline support scripts to read; time stays at 0.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
    }

    /// <summary>A reference to a scene object; with no timeline player it resolves to the object set on it.</summary>
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public T defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            return defaultValue;
        }
    }
}

namespace UnityEngine.Playables
{
    public struct FrameData
    {
    }

    public class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        internal PlayableBehaviour CloneBehaviour() { return (PlayableBehaviour)MemberwiseClone(); }
    }

    /// <summary>One playable of a graph: its behaviour (none for a plain playable), input slots and time.</summary>
    class PlayableNode
    {
        internal readonly PlayableGraphData graph;
        internal readonly PlayableBehaviour behaviour;
        internal readonly Playable[] inputs;

        internal PlayableNode(PlayableGraphData graph, PlayableBehaviour behaviour, int inputCount)
        {
            this.graph = graph;
            this.behaviour = behaviour;
            inputs = new Playable[Math.Max(0, inputCount)];
            graph?.nodes.Add(this);
        }
    }

    class PlayableGraphData
    {
        internal readonly List<PlayableNode> nodes = new List<PlayableNode>();
    }

    public struct Playable
    {
        internal readonly PlayableNode node;

        internal Playable(PlayableNode node) { this.node = node; }

        public int GetInputCount() { return node == null ? 0 : node.inputs.Length; }
        public Playable GetInput(int inputIndex) { return node.inputs[inputIndex]; }
        public PlayableGraph GetGraph() { return new PlayableGraph(node?.graph); }
        /// <summary>Nothing plays a graph here, so a playable's time stays at its start.</summary>
        public double GetTime() { return 0; }
    }

    public struct PlayableGraph
    {
        internal readonly PlayableGraphData data;

        internal PlayableGraph(PlayableGraphData data) { this.data = data; }

        /// <summary>The index-th playable of the graph that is no other playable's input.</summary>
        public Playable GetRootPlayable(int index)
        {
            var nodes = data.nodes;
            var roots = nodes.Where(n => !nodes.Any(o => o.inputs.Any(i => i.node == n)));
            return new Playable(roots.ElementAt(index));
        }

        /// <summary>No scene is bound to a graph here, so it has no resolver.</summary>
        public IExposedPropertyTable GetResolver() { return null; }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        readonly PlayableNode node;

        ScriptPlayable(PlayableNode node) { this.node = node; }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T>(new PlayableNode(graph.data, new T(), inputCount));
        }

        /// <summary>The playable's behaviour is a copy of the template.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T behaviour = template == null ? new T() : (T)template.CloneBehaviour();
            return new ScriptPlayable<T>(new PlayableNode(graph.data, behaviour, inputCount));
        }

        public T GetBehaviour() { return node?.behaviour as T; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable.node); }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.node != null && !(playable.node.behaviour is T))
                throw new InvalidCastException("The playable's behaviour is not a " + typeof(T).Name);
            return new ScriptPlayable<T>(playable.node);
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
