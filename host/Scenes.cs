using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One builder per scene: each creates the objects the scene holds, with the inspector values and the
/// Button listeners that no script adds itself. A scene without a builder loads empty.
/// </summary>
public static partial class Scenes {
    static readonly Dictionary<string, Action> builders = new Dictionary<string, Action> {
        ["Title"] = Title,
        ["Lobby"] = Lobby,
        ["Game"] = Game,
        ["Tutorial"] = Tutorial,
    };

    public static bool Build(string name) {
        if (!builders.TryGetValue(name, out var build)) return false;
        build();
        return true;
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Transform parent = null, bool active = true, params Type[] components) {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component =>
        Obj(name, parent, active, typeof(T)).GetComponent<T>();

    static Text Label(string name, Transform parent, string text, bool active = true) {
        var t = Add<Text>(name, parent, active);
        t.text = text;
        return t;
    }

    /// <summary>A clip array sized by an enum, each a blank placeholder named after its value.</summary>
    static AudioClip[] Clips<TEnum>(int count) where TEnum : Enum =>
        Enumerable.Range(0, count).Select(i => new AudioClip { name = Enum.GetName(typeof(TEnum), i) ?? i.ToString() }).ToArray();

    /// <summary>Fills each reference the builder left unset on the behaviours under root: with an object
    /// named after the field (under root first), else with the scene's instance of the field's component type.</summary>
    static void Fill(GameObject root) {
        var all = Engine.AllObjects();
        foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(mb) is UnityEngine.Object o && o) continue;
                    bool isGo = f.FieldType == typeof(GameObject);
                    if (!isGo && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
                    var named = root.GetComponentsInChildren<Transform>(true).Concat(all.Select(g => g.transform))
                        .FirstOrDefault(c => string.Equals(c.name, f.Name, StringComparison.OrdinalIgnoreCase));
                    object value = named == null ? null : isGo ? named.gameObject : named.GetComponent(f.FieldType);
                    if (value == null && !isGo) value = all.SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => f.FieldType.IsInstanceOfType(c));
                    if (value != null) f.SetValue(mb, value);
                }
    }

    // ---- Title ----

    static void Title() {
        var audio = Add<AudioManager>("AudioManager");
        audio.UseDontDestroyOnLoad = true;
        audio.music = Clips<BGMType>(Enum.GetValues(typeof(BGMType)).Length);
        audio.sfx = Clips<SFXType>((int)SFXType.MAX);
        audio.BGMAudio = Add<AudioSource>("BGMAudio", audio.transform);
        audio.SFXAudio = Add<AudioSource>("SFXAudio", audio.transform);
        audio.sfxPitchAudioSource = Add<AudioSource>("sfxPitchAudioSource", audio.transform);
        var parameter = Add<GameParameter>("GameParameter");
        parameter.UseDontDestroyOnLoad = true;
        parameter.CouponArray = new[] { new Coupon { CouponName = "HEXDUNGEON", CoinAmount = 1000, GemAmount = 10, StartDate = "2026-01-01", ExpireDate = "2099-12-31" } };

        // The services live on from the Title, as the app's first scene makes them once.
        Add<ADManager>("ADManager").UseDontDestroyOnLoad = true;
        Add<InAppPurchaser>("InAppPurchaser").UseDontDestroyOnLoad = true;
        Add<AnalyticsManager>("AnalyticsManager").UseDontDestroyOnLoad = true;
        var social = Add<SocialServiceManager>("SocialServiceManager");
        (social.UseDontDestroyOnLoad, social.UseGPGS) = (true, true);

        Add<Camera>("Main Camera").tag = "MainCamera";
        var canvas = Obj("Canvas", null, true, typeof(Canvas), typeof(GraphicRaycaster)).transform;
        Add<Image>("logoPanel", canvas, false);
        var panel = Obj("TitlePanel", canvas, false, typeof(Image)).transform;
        Add<Image>("DragonEye", panel);
        Add<Image>("TitleLogoImage", panel);
        Add<ParticleSystem>("FlameParticle", panel);
        Label("TouchToStartText", panel, "TOUCH TO START");
        Label("LoadingText", panel, "LOADING...");
        var screen = Add<Image>("ScreenPanel", canvas, false);
        screen.color = new Color(0, 0, 0, 0);

        var title = Add<TitleManager>("TitleManager");
        Fill(title.gameObject);
    }
}
