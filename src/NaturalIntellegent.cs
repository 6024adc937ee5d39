/*
 * Enemy state machine over an EnemyController. Idle stands and turns, Patrol walks briefly, Combat
 * aims and shoots while the player is visible, and Search walks to the last seen x. EnemyView sets
 * isPlayerVisibleThisFrame, which stays set until EnemyView clears it. Idle, Patrol and Search
 * switch to Combat while it is set.
 */
using UnityEngine;

public class NaturalIntellegent : MonoBehaviour
{
    private enum State
    {
        Idle,
        Patrol,
        Combat,
        Search
    }
    [SerializeField] private State currentState;
    private EnemyController controller;
    private Transform playerTransform;
    private Vector3 lastKnownPosition;
    private float stateTimer;
    public bool isPlayerVisibleThisFrame;
    private HungerSystem hunger;
    void Start()
    {
        controller = GetComponent<EnemyController>();
        hunger = GameObject.Find("Canvas").GetComponent<HungerSystem>();
        stateTimer = 3;
    }
    /// <summary>
    /// Stores the player's first child as the combat aim point; the seen transform itself becomes
    /// the target for now.
    /// </summary>
    public void OnPlayerSeen(Transform player)
    {
        playerTransform = player.GetChild(0);
        isPlayerVisibleThisFrame = true;
        controller.target = player;
    }
    void Update()
    {
        switch(currentState)
        {
            case State.Idle:
            {
                HandleIdle();
                break;
            }
            case State.Patrol:
            {
                HandlePatrol();
                break;
            }
            case State.Combat:
            {
                // After the game ends, the soldier acts as idle and no longer shoots.
                if(hunger.isOver)
                {
                    HandleIdle();
                    break;
                }
                HandleCombat();
                break;
            }
            case State.Search:
            {
                HandleSearch();
                break;
            }
        }
    }
    private void HandleIdle()
    {
        if(CheckForPlayer())
        {
            return;
        }
        controller.target = controller.defaultTarget;
        controller.moveDirection = 0;
        stateTimer -= Time.deltaTime;
        if(stateTimer <= 0)
        {
            // Int Random.Range excludes 5, so there is a 1 in 5 chance to patrol for a second in a
            // random direction. Otherwise it turns around and waits a second.
            if(Random.Range(0, 5) == 0)
            {
                stateTimer = 1f;
                controller.moveDirection = Random.value > 0.5f ? 1 : -1;

                currentState = State.Patrol;
            }
            else
            {
                stateTimer = 1f;
                controller.Flip();
                currentState = State.Idle;
            }
        }
    }
    private void HandlePatrol()
    {
        if(CheckForPlayer())
        {
            return;
        }

        // Patrol keeps the direction chosen in Idle until its timer runs out.
        stateTimer -= Time.deltaTime;
        if(stateTimer <= 0)
        {
            stateTimer = 0.5f;
            currentState = State.Idle;
        }
    }
    private void HandleCombat()
    {
        // Target gone, e.g. eaten or destroyed: sight is cleared and the soldier goes idle.
        if(playerTransform == null)
        {
            isPlayerVisibleThisFrame = false;
            currentState = State.Idle;
            return;
        }
        if(!isPlayerVisibleThisFrame)
        {
            // Losing sight records the last position and allows three seconds of search.
            lastKnownPosition = playerTransform.position;
            stateTimer = 3;
            controller.target = controller.defaultTarget;
            currentState = State.Search;
            return;
        }
        controller.target = playerTransform;
        controller.TryToShot();
        float dirX = playerTransform.position.x - controller.transform.position.x;
        // While firing it walks away from the player's side, e.g. a player 4 units to the right
        // gives -1. Facing still follows the target in EnemyController.
        controller.moveDirection = dirX > 0 ? -1 : 1;
    }
    private void HandleSearch()
    {
        if(CheckForPlayer())
        {
            return;
        }
        float dirX = lastKnownPosition.x - controller.transform.position.x;
        controller.moveDirection = dirX > 0 ? 1 : -1;
        stateTimer -= Time.deltaTime;

        // Search ends when its timer runs out or within 0.5 units of the last known x, e.g. 0.3
        // away stops it.
        if(stateTimer <= 0 || Mathf.Abs(dirX) < 0.5f)
        {
            stateTimer = 1;
            currentState = State.Idle;
        }
    }
    private bool CheckForPlayer()
    {
        if(isPlayerVisibleThisFrame)
        {
            currentState = State.Combat;
            return true;
        }
        return false;
    }
    
}
