/*
 * Attaches the player to a soldier's head on contact and hands control to that soldier's
 * MindControl.
 */
using UnityEngine;

public class PlayerHeadClinging : MonoBehaviour
{
    private PlayerMovement move;
    void Start()
    {
        move = GetComponent<PlayerMovement>();
    }
    private void OnTriggerEnter2D(Collider2D other) 
    {
        // jumpDisableTimer blocks grabbing the head just left, and isClinged blocks a second grab
        // while already attached.
        if(other.gameObject.tag == "head" && move.jumpDisableTimer <= 0 && move.isClinged == false && gameObject.activeSelf)
        {
            move.isClinged = true;
            other.transform.parent.gameObject.GetComponent<MindControl>().SetActiveControl(true);
        }
    }
}
