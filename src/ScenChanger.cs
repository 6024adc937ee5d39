using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene switching for menu buttons and the round's Escape key.
/// </summary>
public class ScenChanger : MonoBehaviour
{
    public void ChangeScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
