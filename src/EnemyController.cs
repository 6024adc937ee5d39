/*
 * Runs a soldier body shared by the enemy AI and the possessing player. Each frame it animates the
 * legs, faces and aims the gun and arms at its target, and applies horizontal speed from
 * moveDirection. NaturalIntellegent or MindControl call TryToShot. Player bullets kill it only
 * when it is not possessed, and enemy bullets only while it is possessed or just released.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public float movementSpeed;
    public int moveDirection;
    public float satietyRegenScore;
    private Rigidbody2D rb;
    public Animator legsAnimator;
    public bool isFaceRight;
    
    
    public Transform gun;
    public Transform rightArm;
    public Transform leftArm;
    public float rotationGunSpeed;

    [Header("Shooting")]
    public GameObject bullet;
    public GameObject shotEffect;
    public float fireTimer;
    public float fireRate;
    public float rechargeTime;
    public int cartridgeBulletCount;
    public int currentBulletCount;
    public float spread;

    public Transform pointOfFire;

    public Transform target;
    public Transform defaultTarget;
    public bool isPlayerControlled;

    public bool sensableForBullets;
    private float sensTimer;

    public GameObject ragdoll;

    public Collider2D bulletTrigger;
    public Collider2D headBulletTrigger;

    private AudioSource source;
    public AudioClip shotSound;
    public AudioClip getbulletSound;
    public float recoil = 0.08f;
    void Start()
    {
        source = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody2D>();
        // A saved 0 under this object's name means the soldier was dead at the last checkpoint, so
        // it removes itself. A 1, or no key, keeps it.
        if(PlayerPrefs.HasKey(gameObject.name))
        {
            if(PlayerPrefs.GetInt(gameObject.name) == 0)
            {
                Destroy(gameObject);
            }
        }
    }
    /// <summary>
    /// Maps an angle into -180..180, e.g. 270 becomes -90, so the arm checks can tell which side
    /// the gun points to.
    /// </summary>
    private float NormalizeAngle(float angle)
    {
        while (angle > 180) angle -= 360;
        while (angle < -180) angle += 360;
        return angle;
    }
    private bool isDead;
    /// <summary>
    /// Opens a one-second window, counted down in Update, in which enemy bullets can kill this
    /// soldier while it is not possessed. MindControl calls it on release.
    /// </summary>
    public void MakeSensForBullets()
    {
        sensableForBullets = true;
        sensTimer = 1;
    }
    void Update()
    {
        
        legsAnimator.SetBool("isRunning", moveDirection != 0);

        if(target == null)
        {
            target = defaultTarget;
        }
        if(target != defaultTarget)
        {
            Vector2 direction = target.position - gun.position;

            if (direction.x > 0 && !isFaceRight || direction.x < 0 && isFaceRight)
                Flip();
        }
        else
        {
            if(moveDirection > 0 && !isFaceRight || moveDirection < 0 && isFaceRight)
            {
                Flip();
            }
        }
        
        fireTimer -= Time.deltaTime;
        if(sensableForBullets)
        {
            sensTimer -= Time.deltaTime;
            if(sensTimer <= 0)
            {
                sensableForBullets = false;
            }
        }
        rb.velocity = new Vector2(movementSpeed * moveDirection, rb.velocity.y);
        //--------------------------------
        // НАВЕДЕНИЕ РУКИ И ПИСТОЛЕТА
        //--------------------------------
        
        
        Vector2 aimDirection = target.position - gun.position;
        // The +90 makes the gun's down axis, which bullets fly along, point at the target. E.g. a
        // target straight right gives atan2 0 and rotZ 90, so -up is (1,0).
        float rotZ = Mathf.Atan2(aimDirection.y, aimDirection.x) * Mathf.Rad2Deg + 90f;
        Quaternion targetRot = Quaternion.Euler(0f, 0f, rotZ);

        gun.rotation = Quaternion.Lerp(gun.rotation, targetRot, rotationGunSpeed * Time.deltaTime);
        float normalized = NormalizeAngle(gun.eulerAngles.z);
        float multiplier = 1f;
        // When the gun swings behind the facing side, the left arm angle is scaled. The scaling
        // applies to the 0..360 angle: normalized -120 while facing left is 240, times 0.8 gives
        // 192.
        if(normalized < -90 && normalized > -180 && !isFaceRight)
        {
            multiplier = 0.80f;
        }
        if(normalized > 90 && normalized < 180 && isFaceRight)
        {
            multiplier = 1.4f;
        }
        float angle = gun.eulerAngles.z * multiplier;
        leftArm.eulerAngles = new Vector3(0,0,angle);

        rightArm.eulerAngles = new Vector3(0,0,gun.eulerAngles.z);
    }
    
    public void TryToShot()
    {
        if(fireTimer > 0)
        {
            return;
        }
        float randomAngle = Random.Range(-spread,spread);
        // Spread turns the gun itself, so the bullet inherits the deviation and the aiming Lerp
        // pulls the gun back over the next frames.
        gun.Rotate(0, 0, randomAngle);
        GameObject firedBullet = Instantiate(bullet, pointOfFire.position, gun.rotation);
        if(isPlayerControlled)
        {
            firedBullet.tag = "playerBullet";
        }
        Instantiate(shotEffect, pointOfFire.position, Quaternion.identity);
        source.PlayOneShot(shotSound);
        fireTimer = fireRate;
        currentBulletCount--;
        transform.Translate(gun.up * recoil);
        // An empty magazine refills and adds the reload pause. E.g. fireRate 0.2 with rechargeTime
        // 1.5 delays the next shot by 1.7 seconds.
        if(currentBulletCount <= 0)
        {
            currentBulletCount = cartridgeBulletCount;
            fireTimer += rechargeTime;
        }
    }
    
    public void CheckForWin()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
        // Callers run this before their own Destroy takes effect at frame end, so a count of 1
        // means the caller was the last enemy.
        if(enemies.Length == 1)
        {
            GameObject.Find("Canvas").GetComponent<HungerSystem>().Win();
        }
    }
    public void DeadFromBullet()
    {
        // Body and head triggers can both report one bullet, so the flag keeps the ragdoll, sound
        // and win check from running twice.
        if(isDead)
        {
            return;
        }
        isDead = true;
        AudioSource audioS = GameObject.Find("AudioS").GetComponent<AudioSource>();
        audioS.PlayOneShot(getbulletSound);
        GameObject ragd = Instantiate(ragdoll, transform.position, Quaternion.identity);
        Sprite partsSprite = transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
        ragd.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = partsSprite;
        CheckForWin();
        Destroy(gameObject);
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "playerBullet")
        {
            // IsTouching limits hits to the body and head triggers, not other colliders of the
            // soldier.
            if(other.IsTouching(bulletTrigger) || other.IsTouching(headBulletTrigger))
            {
                if(isPlayerControlled == false)
                {
                    Destroy(other.gameObject);
                    DeadFromBullet();
                }
            }
        }
        if(other.gameObject.tag == "bullet")
        {
            if(other.IsTouching(bulletTrigger) || other.IsTouching(headBulletTrigger))
            {
                // A possessed soldier first ejects the player. That clears isPlayerControlled but
                // opens the sensitivity window, so the next check still passes and the body dies.
                if(isPlayerControlled)
                {
                    GetComponent<MindControl>().DeactiveAndJump();
                }
                if(isPlayerControlled || sensableForBullets)
                {
                    DeadFromBullet();
                }
            }
        }
    }
    public void Flip()
    {
        isFaceRight = !isFaceRight;
        transform.localScale = new Vector3(isFaceRight ? -1 : 1, 1, 1);
    }
}
