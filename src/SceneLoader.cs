/*
 * Loads the named scene after 11 seconds, or earlier on Space.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public string sceneName;
    
    void Start()
    {
        Invoke("LoadNextScene", 11f);
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            LoadNextScene();
        }
    }
    
    void LoadNextScene()
    {
        // Cancelling the pending Invoke prevents a second load after Space already started one.
        CancelInvoke();
        SceneManager.LoadScene(sceneName);
    }
}
