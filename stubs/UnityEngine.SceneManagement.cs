// Stand-in for Unity's scene manager (namespace UnityEngine.SceneManagement). A load takes effect on
// the next frame, where Engine.Step runs the scene builder that the host registered.
namespace UnityEngine.SceneManagement {

    public struct Scene {
        public string name;
    }

    public static class SceneManager {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static void LoadSceneAsync(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
