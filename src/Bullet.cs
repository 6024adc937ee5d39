/*
 * Moves a projectile along its own down axis and decides what it hit. Ground stops it with dust
 * and a sound, and marks it spent. A player head ends the game unless a possessed soldier fired
 * the shot. A dead body swallows it with a blood effect.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float speed = 20f;
    private Rigidbody2D rb;
    public GameObject dustEffect;
    public GameObject shotBloodEffect;
    private AudioSource source;
    public AudioClip sound;
    private bool toDel;
    void Start()
    {
        source = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody2D>();
        rb.velocity = -transform.up * speed;
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(toDel)
        {
            return;
        }
        if(other.gameObject.tag == "ground")
        {
            Instantiate(dustEffect, transform.position, Quaternion.identity);
            // Clearing the tag retires the round, since the shown scripts react only to the bullet
            // or playerBullet tags.
            gameObject.tag = "Untagged";
            rb.velocity = Vector2.zero;
            source.PlayOneShot(sound);
            toDel = true;
        }
        if(other.gameObject.tag == "playerHead")
        {
            if(gameObject.tag == "playerBullet")
            {
                return;
            }
            HungerSystem hunger = GameObject.Find("Canvas").GetComponent<HungerSystem>();
            if(hunger.isOver)
            {
                return;
            }
            hunger.GameOver();
        }
        if(other.gameObject.tag == "deadbody")
        {
            Instantiate(shotBloodEffect, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}
