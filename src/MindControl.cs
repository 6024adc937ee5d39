/*
 * Lets the player possess a soldier. While active, the player object is hidden, the soldier shows
 * the player's head, the camera follows the soldier, and keys and mouse drive its EnemyController
 * instead of its AI. Space, being shot, or eating with E undoes this and launches the player from
 * the head.
 */
using UnityEngine;


public class MindControl : MonoBehaviour
{
    public GameObject originalHead;
    public GameObject playerHead;
    public Transform head;
    private bool isActiveControl;
    private PlayerMovement player;
    private EnemyController controller;
    public Transform deathbodySpawnPoint;
    public GameObject deathbody;
    public GameObject bloodEffect;
    private Transform shootMouse;
    private CameraMove cameraMove;
    private HungerSystem hunger;
    private NaturalIntellegent ai;
    public AudioClip tearSound;
    private AudioSource audioS;
    void Start()
    {
        audioS = GameObject.Find("AudioS").GetComponent<AudioSource>();
        player = GameObject.Find("player").transform.GetChild(0).GetComponent<PlayerMovement>();
        controller = GetComponent<EnemyController>();
        shootMouse = GameObject.Find("ShootMouse").transform.GetChild(0);
        hunger = GameObject.Find("Canvas").GetComponent<HungerSystem>();
        cameraMove = Camera.main.gameObject.GetComponent<CameraMove>();
        ai = GetComponent<NaturalIntellegent>();
    }
    public void DeactiveAndJump()
    {
        // Control is switched off first, so the player object is active again before it is moved
        // and pushed.
        SetActiveControl(false);
        player.JumpFromHead(head.position); 
        controller.MakeSensForBullets();
    }
    void Update()
    {
        if(!isActiveControl)
        {
            return;
        }
        controller.moveDirection = Input.GetKey(KeyCode.D) ? 1 : Input.GetKey(KeyCode.A) ? -1 : 0;
        if (Input.GetKey(KeyCode.Space))
        {
            DeactiveAndJump();
        }
        if (Input.GetMouseButton(0)) 
        {
            controller.target = shootMouse;
            controller.TryToShot();
        }
        // Eating removes this soldier for satiety. CheckForWin runs before the deferred Destroy,
        // so the soldier still counts among the enemies.
        if(Input.GetKey(KeyCode.E))
        {
            audioS.PlayOneShot(tearSound);
            audioS.PlayOneShot(controller.getbulletSound);
            DeactiveAndJump();
            Instantiate(deathbody, deathbodySpawnPoint.position, Quaternion.identity);
            Instantiate(bloodEffect, deathbodySpawnPoint.position, Quaternion.identity);
            hunger.Eat(controller.satietyRegenScore);
            controller.CheckForWin();
            Destroy(gameObject);
        }
    }
    public void SetActiveControl(bool isActive)
    {
        playerHead.SetActive(isActive);
        originalHead.SetActive(!isActive);
        // The player object is switched off while possessing and back on at release. Clearing
        // isClinged lets PlayerHeadClinging attach to a head again.
        player.gameObject.SetActive(!isActive);
        isActiveControl = isActive;
        controller.isPlayerControlled = isActive;
        if (!isActive)
        {
            controller.moveDirection = 0;
            player.isClinged = false;
        }
        cameraMove.target = isActive ? transform : player.transform;
        shootMouse.gameObject.SetActive(isActive);
        ai.enabled = !isActive;
        if(isActive)
        {
            controller.target = shootMouse;
        }
    }
}
