// Заглушка движка Unity (a stand-in for the Unity engine): сцены и список сборки.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }
    }

    // Список сборки: имя, индекс по порядку добавления и код, который строит объекты сцены
    public static class BuildSettings
    {
        internal static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();

        public static void Add(string name, Action build) => Scenes.Add((name, build));
    }

    public static class SceneManager
    {
        private static Scene _activeScene = new Scene { name = "", buildIndex = -1 };
        private static string _pending;

        public static Scene GetActiveScene() => _activeScene;

        // Сцена сменится в начале следующего кадра
        public static void LoadScene(string sceneName)
        {
            _pending = sceneName;
        }

        internal static void LoadPending()
        {
            if (_pending == null)
                return;

            string name = _pending;
            _pending = null;
            int index = BuildSettings.Scenes.FindIndex(s => s.name == name);
            if (index < 0)
            {
                // Unity reports a scene missing from the build settings as an error, whereas the
                // stub writes a plain Debug.Log message.
                Debug.Log($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }

            Frames.Objects.ToList().ForEach(o => o.DestroyNow());
            _activeScene = new Scene { name = BuildSettings.Scenes[index].name, buildIndex = index };
            BuildSettings.Scenes[index].build();
        }

        internal static void Reset()
        {
            BuildSettings.Scenes.Clear();
            _activeScene = new Scene { name = "", buildIndex = -1 };
            _pending = null;
        }
    }
}
