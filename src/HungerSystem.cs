/*
 * Drains satiety by one unit per second and shows it as a fill bar. It also owns the end state:
 * game over at zero or on hits, a win panel on request, and restart or exit keys once isOver is
 * set, which other scripts read to stop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HungerSystem : MonoBehaviour
{
    public float satietyScore;
    public float maxSatiety;
    public Image satietyBar;
    public GameObject gameOverPanel;
    public PlayerMovement move;
    public GameObject wonPanel;
    public bool isOver;
    void Start()
    {
        if(PlayerPrefs.HasKey("satiety"))
        {
            satietyScore = PlayerPrefs.GetFloat("satiety");
        }
    }
    public void Win()
    {
        isOver = true;
        wonPanel.SetActive(true);
    }
    public void GameOver()
    {
        move.Dead();
        isOver = true;
        gameOverPanel.SetActive(true);
    }
    void Update()
    {
        if(isOver)
        {
            if(Input.GetKey(KeyCode.R))
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            if(Input.GetKey(KeyCode.Escape))
            {
                GetComponent<ScenChanger>().ChangeScene("Menu");
                // Going to the menu deletes all saved checkpoint data, while R reloads the scene
                // with the save, so the player respawns at the last checkpoint.
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
            }
            return;
        }
        satietyScore -= Time.deltaTime;
        // E.g. 30 of 60 gives a half-filled bar.
        satietyBar.fillAmount = satietyScore / maxSatiety;
        if(satietyScore <= 0)
        {
            GameOver();
        }
    }
    public void Eat(float score)
    {
        satietyScore += score;
        if(satietyScore > maxSatiety)
        {
            satietyScore = maxSatiety;
        }
    }
}
