// Stand-in for the Unity engine's scene manager: a scene is loaded at the end of the frame by the
// builder the host registered under its name (see Player.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Player.RequestScene(sceneName); }
    }
}
