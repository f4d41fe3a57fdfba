// A stand-in for the Unity packages that the game's scripts call: UI, TextMeshPro, the Input
// System and scene management.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Slider : Component
    {
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}

namespace UnityEngine.InputSystem
{
    // What an input action hands to its On<Action> message: a button's press as 1 or 0, a stick's Vector2.
    public class InputValue
    {
        readonly object value;
        public InputValue(object value) => this.value = value;
        public T Get<T>() => (T)value;
        public bool isPressed => value is float f && f >= 0.5f;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // The scenes of the build, by name, each a method that builds it; the host fills it.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string active;
        public static Action<Scene, LoadSceneMode> sceneLoaded;

        // As in Unity, the scene is loaded at the end of the frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.sceneToLoad = sceneName;
    }
}
