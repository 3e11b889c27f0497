/*
 * Fires each clip's camera target add or remove once, on the frame where timeline time crosses
 * that clip's start, so clip length has no effect.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineSupport
{
	public class PC2DAddOrRemoveCameraTargetMixerBehaviour : PlayableBehaviour
	{
        float _currentTime;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
            var inputCount = playable.GetInputCount();
            var director = playable.GetGraph().GetRootPlayable(0);
            var currentTime = (float)director.GetTime();
			
            for (int i=0; i<inputCount; i++)
            {
                ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour> inputPlayable = (ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>)playable.GetInput(i);
                PC2DAddOrRemoveCameraTargetBehaviour input = inputPlayable.GetBehaviour();
                // Example: with a clip at 2.0, a previous time of 1.98 and a current time of 2.01,
                // it fires; moving backward past the start does not, and edit mode never fires.
                if (Application.isPlaying && _currentTime <= input.ClipStartTime && currentTime > input.ClipStartTime)
                {
                    if (input.action == PC2DAddOrRemoveCameraTarget.Add)
                        ProCamera2D.Instance.AddCameraTarget(input.cameraTarget);
                    else
                        ProCamera2D.Instance.RemoveCameraTarget(input.cameraTarget);
                }
            }

            // Kept for the next frame's crossing test.
            _currentTime = currentTime;
		}
    }
}
