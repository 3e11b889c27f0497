// Stands in for ProCamera2D (namespace Com.LuisPedroFonseca.ProCamera2D), the 2D camera package: the camera
// with its follow targets, the shake extension and the transitions extension, as far as the game's scripts
// (and the package's timeline clips kept in src/) call them. Following, shaking and screen transitions are
// only drawing, which does not happen here: these keep their state (the targets followed, the shake under
// way, whether the screen is covered) and nothing moves the camera.
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0414 // state kept for the record, read by nothing here

namespace Com.LuisPedroFonseca.ProCamera2D {
    /// <summary>What a timeline clip does to the camera's targets.</summary>
    public enum PC2DAddOrRemoveCameraTarget { Add, Remove }

    /// <summary>The camera; it keeps the list of transforms it follows.</summary>
    public class ProCamera2D : MonoBehaviour {
        static ProCamera2D instance;
        readonly List<Transform> cameraTargets = new List<Transform>();

        /// <summary>The scene's camera.</summary>
        public static ProCamera2D Instance {
            get {
                if (instance == null) instance = FindObjectOfType<ProCamera2D>();
                return instance;
            }
        }

        void Awake() {
            instance = this;
        }

        public void AddCameraTarget(Transform targetTransform) {
            if (targetTransform != null && !cameraTargets.Contains(targetTransform)) cameraTargets.Add(targetTransform);
        }

        public void RemoveCameraTarget(Transform targetTransform) {
            cameraTargets.Remove(targetTransform);
        }
    }

    /// <summary>Camera shakes by preset name: a one-off shake, or a constant one until it is stopped.</summary>
    public class ProCamera2DShake : MonoBehaviour {
        string constantShakePreset;
        string lastShakePreset;

        public void Shake(string presetName) {
            lastShakePreset = presetName;
        }

        public void ConstantShake(string presetName) {
            constantShakePreset = presetName;
        }

        /// <summary>Ends the constant shake (over duration seconds, with a camera; at once here).</summary>
        public void StopConstantShaking(float duration) {
            constantShakePreset = null;
        }
    }

    /// <summary>
    /// Full-screen transitions: TransitionExit covers the screen with BackgroundColorEnter over DurationExit
    /// seconds, TransitionEnter uncovers it over DurationEnter seconds.
    /// </summary>
    public class ProCamera2DTransitionsFX : MonoBehaviour {
        public float DurationEnter = 0.5f;
        public float DurationExit = 0.5f;
        public Color BackgroundColorEnter = Color.black;

        Color coverColor = Color.black;
        bool covered;

        /// <summary>Takes up a changed BackgroundColorEnter for the transitions that follow.</summary>
        public void UpdateTransitionsColor() {
            coverColor = BackgroundColorEnter;
        }

        public void TransitionExit() {
            covered = true;
        }

        public void TransitionEnter() {
            covered = false;
        }
    }
}
