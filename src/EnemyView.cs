/*
 * Checks line of sight over a trigger area. While the player or its head is inside, a ray that
 * only hits obstacleMask layers looks for blockers. The result goes to the AI's visibility flag.
 */
using UnityEngine;

public class EnemyView : MonoBehaviour
{
    public Transform pointOfView;
    public LayerMask obstacleMask;
    public NaturalIntellegent ai;
    private void OnTriggerStay2D(Collider2D other)
    {
        if( other.CompareTag("Player") || other.CompareTag("playerHead"))
        {
            Vector2 direction = other.transform.position - pointOfView.position;

            float distance = direction.magnitude;

            RaycastHit2D hit = Physics2D.Raycast(pointOfView.position, direction, distance, obstacleMask);
            // No hit within the distance, or a hit on the player itself, counts as seen; any other
            // obstacle blocks sight.
            if(hit.collider == null || hit.collider.CompareTag("Player") || hit.collider.CompareTag("playerHead"))
            {
                ai.OnPlayerSeen(other.transform);
                return;
            }
            else
            {
                ai.isPlayerVisibleThisFrame = false;
            }
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            ai.isPlayerVisibleThisFrame = false;
        }
    }
}
