// Stand-in for the Unity engine, not Unity's code: scenes are names; loading one alone empties the world.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name);

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly List<Scene> scenes = new List<Scene>();
        static Scene active;

        public static int sceneCount => scenes.Count;

        public static Scene GetSceneAt(int index) => scenes[index];

        public static void SetActiveScene(Scene scene) => active = scene;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Takes effect at once here; Unity's LoadScene completes in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                scenes.Clear();
                GameObject.all.Clear();
                active = new Scene(sceneName);
            }
            scenes.Add(new Scene(sceneName));
        }
    }
}
