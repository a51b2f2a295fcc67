// Stand-in for the Unity engine: objects, script lifecycle, frames, physics, input, sound, prefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    // A destroyed object equals null, as in Unity.
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);
    public static void DontDestroyOnLoad(Component target) => Engine.kept.Add(target.gameObject);
    public static GameObject Instantiate(GameObject original) => Engine.Spawn(original.Copy(null));
    public static T[] FindObjectsOfType<T>() => Engine.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    internal List<Component> components = new();
    bool _active = true;
    public string tag;

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
    }

    public Transform transform => (Transform)components[0];
    public bool activeSelf => _active;
    public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    internal List<GameObject> Tree() => [this, .. transform.children.SelectMany(c => c.gameObject.Tree())];

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public void SetActive(bool value)
    {
        bool was = activeInHierarchy;
        _active = value;
        if (Engine.live.Contains(this) && was != activeInHierarchy) Notify(value);
    }

    internal void Notify(bool on)
    {
        foreach (var b in components.OfType<MonoBehaviour>().ToList()) {
            if (on && !b.awoken) {
                b.awoken = true;
                b.Call("Awake");
            }
            b.Call(on ? "OnEnable" : "OnDisable");
        }
        transform.children.Where(c => c.gameObject._active).ToList().ForEach(c => c.gameObject.Notify(on));
    }

    internal void SendMessage(string method, object arg = null) => components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call(method, arg));

    internal GameObject Copy(Transform parent)
    {
        var g = (GameObject)MemberwiseClone();
        g.components = components.Select(c => c.Clone(g)).ToList();
        g.transform.children = new();
        g.transform.SetParent(parent);
        transform.children.ForEach(c => c.gameObject.Copy(g.transform));
        return g;
    }

    internal void Kill()
    {
        foreach (var g in Tree()) {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            Engine.live.Remove(g);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component Clone(GameObject g)
    {
        var c = (Component)MemberwiseClone();
        c.gameObject = g;
        return c;
    }
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Transform parent;
    internal List<Transform> children = new();

    public Vector3 position {
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value + parent.position * -1;
    }

    /// <summary>
    /// Keeps localPosition, so the world position shifts, and leaves the child in the old parent's
    /// list. Unity's SetParent keeps the world position by default and moves the child.
    /// </summary>
    public void SetParent(Transform p) => (parent = p)?.children.Add(this);
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        Engine.timers.Add(new Timer(this, methodName, repeatRate, () => Call(methodName)) { time = Time.time + time });

    public void CancelInvoke(string methodName) => Engine.timers.RemoveAll(t => t.owner == this && t.name == methodName);

    internal void Call(string method, object arg = null)
    {
        var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        m?.Invoke(this, m.GetParameters().Length == 0 ? null : [arg]);
    }
}

public class RequireComponent(Type type) : Attribute;

public class HideInInspector : Attribute;

record Timer(Object owner, string name, float rate, Action run)
{
    public float time;
}

public static class Engine
{
    internal static readonly List<GameObject> live = new(), doomed = new();
    internal static readonly HashSet<GameObject> kept = new();
    internal static readonly List<Timer> timers = new();
    static HashSet<(BoxCollider2D, BoxCollider2D)> _touching = new();

    internal static GameObject Spawn(GameObject root)
    {
        live.AddRange(root.Tree());
        if (root.activeInHierarchy) root.Notify(true);
        return root;
    }

    // One frame of 1/60 s on scaled time.
    public static void Frame()
    {
        float dt = Time.timeScale / 60f;
        Time.time += dt;
        // Start and Update run even on a behaviour whose enabled is false. Unity calls neither on
        // a disabled behaviour.
        foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) {
            if (!b.started) {
                b.started = true;
                b.Call("Start");
            }
            b.Call("Update");
        }
        // Physics steps once per frame on the scaled frame time, not at Unity's fixed 0.02 s step.
        Physics(dt);
        foreach (var t in timers.ToList()) {
            while (t.owner != null && timers.Contains(t) && t.time <= Time.time) {
                t.time += t.rate;
                if (t.rate == 0) timers.Remove(t);
                t.run();
            }
        }
        doomed.ForEach(g => g.Kill());
        doomed.Clear();
        Input.pressed.Clear();
    }

    static bool Dynamic(Collider2D c) => c.body != null && !c.body.isKinematic;

    static bool Overlap(BoxCollider2D a, BoxCollider2D b)
    {
        Vector3 p = a.transform.position, q = b.transform.position;
        return Math.Abs(p.x - q.x) * 2 < a.size.x + b.size.x && Math.Abs(p.y - q.y) * 2 < a.size.y + b.size.y;
    }

    static void Physics(float dt)
    {
        foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) {
            if (!body.isKinematic) body.velocity.y -= 9.81f * dt;
            body.transform.position += new Vector3(body.velocity.x, body.velocity.y) * dt;
        }
        var boxes = Object.FindObjectsOfType<BoxCollider2D>();
        var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        foreach (var a in boxes) {
            foreach (var b in boxes.SkipWhile(b => b != a).Skip(1)) {
                // Only box colliders are checked, and only the first frame of an overlap sends a
                // message. Unity also sends Stay and Exit messages.
                if (!(Dynamic(a) || Dynamic(b)) || !Overlap(a, b) || !touching.Add((a, b)) || _touching.Contains((a, b))) continue;
                if (a.isTrigger || b.isTrigger) {
                    a.gameObject.SendMessage("OnTriggerEnter2D", b);
                    b.gameObject.SendMessage("OnTriggerEnter2D", a);
                } else {
                    a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
        }
        _touching = touching;
    }
}

public static class Time
{
    public static float time, timeScale = 1f;
}

public enum KeyCode { Space, Escape, LeftControl, Home, PageUp }

public static class Input
{
    public static readonly HashSet<string> pressed = new();
    public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
    public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
    /// <summary>
    /// True only in the frame of the press, unlike Unity, where GetKey stays true while the key is
    /// held.
    /// </summary>
    public static bool GetKey(KeyCode key) => GetKeyDown(key);
}

public static class Mathf
{
    public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;
}

public static class Random
{
    /// <summary>
    /// NextSingle stays below 1, so the maximum is never returned, unlike Unity's float Range,
    /// which can return it.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + System.Random.Shared.NextSingle() * (maxInclusive - minInclusive);
}

public static class Application
{
    public static bool quitRequested;
    public static void Quit() => quitRequested = true;
}

public static class PlayerPrefs
{
    public static string path = "playerprefs.txt";

    static Dictionary<string, int> Load() =>
        File.Exists(path) ? File.ReadLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new();

    public static int GetInt(string key) => Load().GetValueOrDefault(key);
    public static void DeleteAll() => File.Delete(path);

    public static void SetInt(string key, int value) =>
        File.WriteAllLines(path, Load().Where(p => p.Key != key).Select(p => p.Key + "=" + p.Value).Append(key + "=" + value));
}

public record struct Vector2(float x, float y)
{
    public static Vector2 zero => new(0, 0);
}

/// <summary>
/// Holds only x and y; Unity's Vector3 also has z.
/// </summary>
public record struct Vector3(float x, float y)
{
    public static Vector3 right => new(1, 0);
    public static Vector3 up => new(0, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d);
}

public class Rigidbody2D : Component
{
    public bool isKinematic;
    public Vector2 velocity;
    public float mass = 1f;

    // A force over one 0.02 s physics step.
    public void AddForce(Vector2 force) => velocity = new(velocity.x + force.x / mass * 0.02f, velocity.y + force.y / mass * 0.02f);
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
    internal Rigidbody2D body => BodyOf(transform);
    static Rigidbody2D BodyOf(Transform t) => t == null ? null : t.GetComponent<Rigidbody2D>() ?? BodyOf(t.parent);
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new(1, 1);
}

public class Collision2D
{
    public GameObject gameObject;
}

public class Animator : Behaviour
{
    // Per trigger: its clip's length and the method that the clip's last event calls.
    public Dictionary<string, (float length, string function)> clipEvents = new();
    public string lastTrigger;

    public void SetTrigger(string name)
    {
        lastTrigger = name;
        if (clipEvents.TryGetValue(name, out var clip)) {
            Engine.timers.Add(new Timer(this, name, 0, () => gameObject.SendMessage(clip.function)) { time = Time.time + clip.length });
        }
    }
}

public class AudioClip : Object;

public class AudioSource : Behaviour
{
    public bool mute;
    public float pitch = 1f;

    // The speaker: a sound is its clip's name on the console.
    public void PlayOneShot(AudioClip clip)
    {
        if (!mute) Console.WriteLine("sound: " + clip.name);
    }
}
