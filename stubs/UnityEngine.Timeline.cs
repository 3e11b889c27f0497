// Stand-in for Unity's Timeline package (namespace UnityEngine.Timeline). Plain: there is no
// timeline player, so a track is a playable asset holding its clips, and a clip holds its start,
// display name and asset.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public class TimelineClip
    {
        public double start { get; set; }
        public string displayName { get; set; }
        public Object asset { get; set; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        readonly List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() { return clips; }

        /// <summary>A plain mixer with one input slot per clip.</summary>
        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<PlayableBehaviour>.Create(graph, inputCount);
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return CreateTrackMixer(graph, owner, clips.Count);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public Type ClipType { get; }

        public TrackClipTypeAttribute(Type clipClass) { ClipType = clipClass; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public readonly Color color;

        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
    }
}
