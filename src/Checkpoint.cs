/*
 * Saves progress when the player touches it: which soldiers are alive, its own position as the
 * respawn point, and current satiety. It then plays a sound, spawns an effect and removes itself.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public int generalSoldersCount;
    public GameObject effect;
    private HungerSystem hunger;
    private AudioSource audioS;
    public AudioClip sound;
    void Start()
    {
        audioS = GameObject.Find("AudioS").GetComponent<AudioSource>();
        hunger = GameObject.Find("Canvas").GetComponent<HungerSystem>();
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player") == false)
        {
            return;
        }
        audioS.PlayOneShot(sound);
        // In the first second of a level the player stands on the checkpoint it respawned at, so
        // that checkpoint is used up without overwriting the save.
        if(Time.timeSinceLevelLoad < 1)
        {
            Instantiate(effect, transform.position, Quaternion.identity);
            Destroy(gameObject);
            return;
        }
        // Every numbered soldier key is first set to dead, then each enemy still present is marked
        // alive under its object name. On reload, an EnemyController whose name reads 0 destroys
        // itself.
        for(int i = 1; i <= generalSoldersCount; i++)
        {
            PlayerPrefs.SetInt("s" + i.ToString(), 0);
        }
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
        foreach(var item in enemies)
        {
            if(item != null)
            {
                PlayerPrefs.SetInt(item.name, 1);
            }
        }
        PlayerPrefs.SetFloat("checkPointPosX", transform.position.x);
        PlayerPrefs.SetFloat("checkPointPosY", transform.position.y);
        PlayerPrefs.SetFloat("satiety", hunger.satietyScore);
        PlayerPrefs.Save();
        Instantiate(effect, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
