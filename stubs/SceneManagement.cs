// Stands in for Unity's scene manager: the load happens at the end of the frame (see Host).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadSceneAsync(string sceneName) => Host.RequestScene(sceneName);
    }
}
