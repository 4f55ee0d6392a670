// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: LoadScene replaces the scene at the end of the frame:
// every scene object is destroyed and the host's Host.SceneBuilder builds the scene anew.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Host.RequestScene(sceneBuildIndex);
        }
    }
}
