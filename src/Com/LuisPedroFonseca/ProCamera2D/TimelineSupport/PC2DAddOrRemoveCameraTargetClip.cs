/*
 * Timeline clip asset that builds one behaviour per clip from the serialized template. It copies
 * in the ClipReference set by the track and resolves the exposed camera target Transform through
 * the graph's resolver. ClipCaps.None offers no blending or other clip capabilities.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineSupport
{
	[Serializable]
	public class PC2DAddOrRemoveCameraTargetClip : PlayableAsset, ITimelineClipAsset
	{
        public TimelineClip ClipReference { get; set; }
		public ExposedReference<Transform> cameraTarget;
		public PC2DAddOrRemoveCameraTargetBehaviour template = new PC2DAddOrRemoveCameraTargetBehaviour();
		
		public ClipCaps clipCaps { get { return ClipCaps.None; } }
		
		public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
		{
			var scriptPlayable = ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>.Create (graph, template);
			var playable = scriptPlayable.GetBehaviour ();
            playable.ClipReference = ClipReference;
			playable.cameraTarget = cameraTarget.Resolve(graph.GetResolver());
			
			return scriptPlayable;
		}
	}
}
