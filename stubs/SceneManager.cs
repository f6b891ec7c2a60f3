// Stand-in of the Unity engine: scene loading, and TextMeshPro's text as plain strings.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// What builds each scene's objects, registered by the host under the scene's name.
        /// </summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;

        public static string activeScene { get; private set; }

        /// <summary>
        /// Takes effect at the frame's end.
        /// </summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        /// <summary>
        /// Destroys every object that DontDestroyOnLoad does not keep, then builds the scene.
        /// </summary>
        internal static void LoadPending()
        {
            if (pending == null) return;
            Engine.objects.Where(o => o.transform.parent == null && !o.kept).ToList().ForEach(Object.Destroy);
            Engine.Sweep();
            activeScene = pending;
            pending = null;
            scenes[activeScene]();
        }
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text;
    }
}
