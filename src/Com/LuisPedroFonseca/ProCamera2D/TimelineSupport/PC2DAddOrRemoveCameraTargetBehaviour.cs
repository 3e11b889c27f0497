/*
 * Per-clip data for the camera target track: the target and action from the clip, and
 * ClipStartTime read from the TimelineClip the track assigns. At graph start it renames that clip
 * after its action.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineSupport
{
    [Serializable]
	public class PC2DAddOrRemoveCameraTargetBehaviour : PlayableBehaviour 
	{
        public TimelineClip ClipReference { get; set; }
        public float ClipStartTime { get { return (float)ClipReference.start; } }
        public Transform cameraTarget;
		public PC2DAddOrRemoveCameraTarget action;

		public override void OnGraphStart(Playable playable)
		{
            ClipReference.displayName = action == PC2DAddOrRemoveCameraTarget.Add ? "Add Camera Target" : "Remove Camera Target";

            base.OnGraphStart(playable);
		}
	}
}
