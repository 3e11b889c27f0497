// Stands in for iTween, the tweening component: only the static calls the game's scripts make. As in the
// library, each tween is an iTween component added to the object it moves, which removes itself when done
// (so Destroy(GetComponent<iTween>()) or iTween.Stop ends it). Nothing is drawn; the values (position,
// scale, rotation, the alpha of sprites and UI graphics) really reach their end over the time given, in
// game time, stepped once a frame by UnityEngine.Engine.Tick. A tween waits while its object is inactive,
// and a new tween of the same kind on the same object takes over from the old one, which first jumps
// to its end.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour {
    enum Kind { Move, Scale, Rotate, Fade, PunchScale, PunchPosition, ShakeScale, ShakePosition }
    enum Motion { To, Punch, Shake }

    // One value that the tween drives: where it starts, where it ends, and how it is written.
    class Channel {
        public Vector3 from, to;
        public Action<Vector3> set;
    }

    static readonly List<iTween> running = new List<iTween>();
    static bool hooked;
    static readonly System.Random shakeRandom = new System.Random(12345);

    Kind kind;
    Motion motion;
    float time, elapsed;
    bool fresh = true, finished;
    readonly List<Channel> channels = new List<Channel>();

    // ---------------------------------------------------------------- the calls

    /// <summary>A Hashtable of name/value pairs: iTween.Hash("scale", v, "time", 1f).</summary>
    public static Hashtable Hash(params object[] args) {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) {
        Clear(target, Kind.Move);
        Transform t = target.transform;
        Launch(target, Kind.Move, Motion.To, time, Chan(t.position, position, v => t.position = v));
    }

    /// <summary>Jumps to position and moves back to where the object was.</summary>
    public static void MoveFrom(GameObject target, Vector3 position, float time) {
        Clear(target, Kind.Move);
        Transform t = target.transform;
        Vector3 home = t.position;
        t.position = position;
        Launch(target, Kind.Move, Motion.To, time, Chan(position, home, v => t.position = v));
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) {
        Clear(target, Kind.Scale);
        Transform t = target.transform;
        Launch(target, Kind.Scale, Motion.To, time, Chan(t.localScale, scale, v => t.localScale = v));
    }

    /// <summary>Jumps to scale and grows or shrinks back to the scale the object had.</summary>
    public static void ScaleFrom(GameObject target, Vector3 scale, float time) {
        Clear(target, Kind.Scale);
        Transform t = target.transform;
        Vector3 home = t.localScale;
        t.localScale = scale;
        Launch(target, Kind.Scale, Motion.To, time, Chan(scale, home, v => t.localScale = v));
    }

    /// <summary>ScaleFrom with its values named: "scale" (Vector3) and "time" (seconds).</summary>
    public static void ScaleFrom(GameObject target, Hashtable args) {
        Vector3 scale = args.ContainsKey("scale") ? (Vector3)args["scale"] : target.transform.localScale;
        float time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        ScaleFrom(target, scale, time);
    }

    /// <summary>Turns to the given world angles, each axis the short way round.</summary>
    public static void RotateTo(GameObject target, Vector3 rotation, float time) {
        Clear(target, Kind.Rotate);
        Transform t = target.transform;
        Vector3 from = t.eulerAngles;
        Vector3 to = new Vector3(from.x + ShortAngle(from.x, rotation.x), from.y + ShortAngle(from.y, rotation.y), from.z + ShortAngle(from.z, rotation.z));
        Launch(target, Kind.Rotate, Motion.To, time, Chan(from, to, v => t.eulerAngles = v));
    }

    /// <summary>Turns by the given angles (a full 360 is a full turn) from where the object is.</summary>
    public static void RotateAdd(GameObject target, Vector3 amount, float time) {
        Clear(target, Kind.Rotate);
        Transform t = target.transform;
        Quaternion start = t.localRotation;
        Launch(target, Kind.Rotate, Motion.To, time, Chan(Vector3.zero, amount, v => t.localRotation = start * Quaternion.Euler(v)));
    }

    /// <summary>Sets the alpha of the object's sprites and UI graphics (children too) to alpha and fades each back to its own.</summary>
    public static void FadeFrom(GameObject target, float alpha, float time) {
        Clear(target, Kind.Fade);
        var list = new List<Channel>();
        foreach (var sr in target.GetComponentsInChildren<SpriteRenderer>()) {
            var r = sr;
            float home = r.color.a;
            Action<Vector3> set = v => { var c = r.color; c.a = v.x; r.color = c; };
            set(new Vector3(alpha, 0f, 0f));
            list.Add(Chan(new Vector3(alpha, 0f, 0f), new Vector3(home, 0f, 0f), set));
        }
        foreach (var g in target.GetComponentsInChildren<Graphic>()) {
            var r = g;
            float home = r.color.a;
            Action<Vector3> set = v => { var c = r.color; c.a = v.x; r.color = c; };
            set(new Vector3(alpha, 0f, 0f));
            list.Add(Chan(new Vector3(alpha, 0f, 0f), new Vector3(home, 0f, 0f), set));
        }
        Launch(target, Kind.Fade, Motion.To, time, list.ToArray());
    }

    /// <summary>Swings the scale out by amount and back to where it was.</summary>
    public static void PunchScale(GameObject target, Vector3 amount, float time) {
        Clear(target, Kind.PunchScale);
        Transform t = target.transform;
        Launch(target, Kind.PunchScale, Motion.Punch, time, Chan(t.localScale, amount, v => t.localScale = v));
    }

    public static void PunchPosition(GameObject target, Vector3 amount, float time) {
        Clear(target, Kind.PunchPosition);
        Transform t = target.transform;
        Launch(target, Kind.PunchPosition, Motion.Punch, time, Chan(t.localPosition, amount, v => t.localPosition = v));
    }

    /// <summary>Shakes the scale by up to amount on each axis, dying down, and ends at the scale it had.</summary>
    public static void ShakeScale(GameObject target, Vector3 amount, float time) {
        Clear(target, Kind.ShakeScale);
        Transform t = target.transform;
        Launch(target, Kind.ShakeScale, Motion.Shake, time, Chan(t.localScale, amount, v => t.localScale = v));
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time) {
        Clear(target, Kind.ShakePosition);
        Transform t = target.transform;
        Launch(target, Kind.ShakePosition, Motion.Shake, time, Chan(t.localPosition, amount, v => t.localPosition = v));
    }

    /// <summary>Stops every tween on the object where it is (punches and shakes settle back first) and removes their components.</summary>
    public static void Stop(GameObject target) {
        foreach (var tw in running.ToArray())
            if (!tw.finished && (object)tw.gameObject == target) tw.Halt();
    }

    // ---------------------------------------------------------------- the running

    static Channel Chan(Vector3 from, Vector3 to, Action<Vector3> set) {
        return new Channel { from = from, to = to, set = set };
    }

    // A new tween takes over from an older one of the same kind on the object: the older one is first
    // brought to its end, before the new one reads its start, so that (say) a second ScaleFrom still
    // returns to the object's own scale and a punch cut short leaves no offset behind.
    static void Clear(GameObject target, Kind kind) {
        foreach (var old in running.ToArray())
            if (!old.finished && old.kind == kind && (object)old.gameObject == target) { old.Apply(1f); old.End(); }
    }

    static void Launch(GameObject target, Kind kind, Motion motion, float time, params Channel[] channels) {
        var tw = target.AddComponent<iTween>();
        tw.kind = kind;
        tw.motion = motion;
        tw.time = Math.Max(0f, time);
        tw.channels.AddRange(channels);
        running.Add(tw);
        if (!hooked) { Engine.Tick += StepAll; hooked = true; }
    }

    static void StepAll() {
        float dt = Time.deltaTime;
        foreach (var tw in running.ToArray()) {
            if (tw.finished) continue;
            if (tw == null) { tw.finished = true; continue; }        // the component or its object was destroyed
            if (!tw.enabled || !tw.gameObject.activeInHierarchy) continue;
            try { tw.Step(dt); }
            catch (Exception e) { tw.End(); Debug.LogError(e.ToString()); }
        }
        running.RemoveAll(tw => tw.finished);
        if (running.Count == 0 && hooked) { Engine.Tick -= StepAll; hooked = false; }
    }

    void Step(float dt) {
        if (fresh) { fresh = false; dt = 0f; }   // counts from the frame after it was started
        elapsed += dt;
        if (elapsed >= time) {
            Apply(1f);
            End();
            return;
        }
        Apply(elapsed / time);
    }

    void Apply(float p) {
        foreach (var c in channels) {
            switch (motion) {
                case Motion.To:
                    c.set(c.from + (c.to - c.from) * EaseOutExpo(p));
                    break;
                case Motion.Punch:
                    c.set(c.from + c.to * Punch(p));
                    break;
                case Motion.Shake:
                    if (p >= 1f) { c.set(c.from); break; }
                    float fade = 1f - p;
                    c.set(c.from + new Vector3(c.to.x * Rand() * fade, c.to.y * Rand() * fade, c.to.z * Rand() * fade));
                    break;
            }
        }
    }

    // Stopped from outside: left where it is, except a punch or shake, which settles back to its rest.
    void Halt() {
        if (motion != Motion.To) Apply(1f);
        End();
    }

    void End() {
        finished = true;
        if (this != null) Destroy(this);
    }

    static float EaseOutExpo(float t) {
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        return 1f - (float)Math.Pow(2.0, -10.0 * t);
    }

    // Starts and ends at zero: a first swing to the full amount, then smaller swings back and forth.
    static float Punch(float p) {
        if (p <= 0f || p >= 1f) return 0f;
        return (float)(Math.Sin(p * 3.0 * Math.PI) * (1.0 - p));
    }

    static float Rand() { return (float)(shakeRandom.NextDouble() * 2.0 - 1.0); }

    static float ShortAngle(float from, float to) {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }
}
