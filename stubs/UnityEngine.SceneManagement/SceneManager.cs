// Stand-in for Unity's scene manager: loads a scene on the running machine.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Machine.Current.LoadScene(sceneBuildIndex);
    }
}
