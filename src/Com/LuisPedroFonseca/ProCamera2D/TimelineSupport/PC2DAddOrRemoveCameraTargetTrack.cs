/*
 * Track for the add-or-remove camera target clips. Before building its mixer, it gives each clip
 * asset its TimelineClip, which the behaviours later need for the start time and display name.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineSupport
{
	[TrackClipType(typeof(PC2DAddOrRemoveCameraTargetClip))]
	[TrackColor(1f, 0f, 0.34033394f)]
	public class PC2DAddOrRemoveCameraTargetTrack : TrackAsset
	{
		public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
		{
            foreach (var timelineClip in GetClips())
            {
                var clip = timelineClip.asset as PC2DAddOrRemoveCameraTargetClip;
                if (clip != null)
                {
                    clip.ClipReference = timelineClip;
                }
            }

			return ScriptPlayable<PC2DAddOrRemoveCameraTargetMixerBehaviour>.Create (graph, inputCount);
		}
	}
}
