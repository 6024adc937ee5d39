/*
 * Loses one hit point per bullet of either side, with a damage effect each time and a death effect
 * when it is removed at zero. Each such bullet is destroyed.
 */
using UnityEngine;

public class CrushableByBullets : MonoBehaviour
{
    public int hp;
    public GameObject damageEffect;
    public GameObject deadEffect;
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "bullet" || other.gameObject.tag == "playerBullet")
        {
            Instantiate(damageEffect, transform.position, Quaternion.identity);
            hp--;
            if(hp <= 0)
            {
                Instantiate(deadEffect, transform.position, Quaternion.identity);
                Destroy(gameObject);
            }
            Destroy(other.gameObject);
        }
    }
}
