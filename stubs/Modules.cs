// Stand-in for the Unity engine: events, UI and scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityAction onClick;
        public void Click() { if (gameObject.activeInHierarchy) onClick(); }
    }

    public class Toggle : Behaviour
    {
        public bool isOn = true;
        public UnityAction<bool> onValueChanged;
        public void Click() { if (gameObject.activeInHierarchy) onValueChanged(isOn = !isOn); }
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour;
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name);

    public static class SceneManager
    {
        // Each scene's builder returns its root objects.
        public static readonly Dictionary<string, Func<GameObject[]>> scenes = new();
        static Scene _active;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName)
        {
            // The old scene is removed and the new one built at once, unlike Unity, where
            // LoadScene completes in the next frame.
            Engine.live.Where(g => g.transform.parent == null && !Engine.kept.Contains(g)).ToList().ForEach(g => g.Kill());
            _active = new(sceneName);
            scenes[sceneName]().ToList().ForEach(g => Engine.Spawn(g));
        }
    }
}
