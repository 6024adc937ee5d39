/*
 * Moves a player creature that sticks to ground-tagged surfaces. On contact it turns gravity off,
 * stores the surface normal, aligns the body to it and walks along the tangent. Space held on a
 * surface charges a jump along the normal, S in the air punches down once, and input in the air
 * adds sideways force. It stops once HungerSystem reports the game over.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 5f;
    public float rotationSpeed = 10f;
    private int inputX;

    [Header("Jump")]
    public float maxJumpForce = 200f;
    public float minJumpForce = 5f;
    public float maxJumpDownTime = 2.5f;
    public float jumpDisableTimer = 0;
    private Rigidbody2D rb;
    public bool isGrounded;
    public Vector2 surfaceNormal = Vector2.up;
    private Animator animator;
    public HungerSystem hunger;
    public bool isClinged;
    private void Start()
    {
        // A saved checkpoint position replaces the scene's start position.
        if(PlayerPrefs.HasKey("checkPointPosX") && PlayerPrefs.HasKey("checkPointPosY"))
        {
            float x = PlayerPrefs.GetFloat("checkPointPosX");
            float y = PlayerPrefs.GetFloat("checkPointPosY");
            transform.position = new Vector2(x,y);
        }
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
    }
    public void Dead()
    {
        rb.velocity = Vector2.zero;
        // Restoring gravity lets the stopped body drop off the surface it clung to.
        rb.gravityScale = 1;
    }
    private float holdJumpTime;
    private bool isPunchedDown;
    private void Update()
    {
        if(hunger.isOver)
        {
            return;
        }
        
        inputX = Input.GetKey(KeyCode.D) ? 1 : Input.GetKey(KeyCode.A) ? -1 : 0;
        animator.SetBool("isRunning", inputX != 0);
        if (Input.GetKeyDown(KeyCode.Space) && isGrounded)
        {
            holdJumpTime = Time.time;
        }
        // Zero holdJumpTime marks no press started on the ground; a release in the air clears it,
        // so a press in the air released after landing is ignored.
        if (Input.GetKeyUp(KeyCode.Space) && !isGrounded)
        {
            holdJumpTime = 0;
        }
        if (Input.GetKeyUp(KeyCode.Space) && isGrounded && holdJumpTime != 0)
        {
            // Hold time scales force linearly. With min 5, max 200 and a 2.5 second cap, holding
            // 1.25 seconds gives 102.5, and 2.5 or more gives 200.
            float holdFraction = Mathf.Clamp01((Time.time - holdJumpTime) / maxJumpDownTime);
            holdJumpTime = 0;
            float jumpForce = Mathf.Lerp(minJumpForce, maxJumpForce, holdFraction);
            Jump(jumpForce);
        }

        // isPunchedDown allows one downward push per flight and is reset on surface contact.
        if(Input.GetKey(KeyCode.S) && isGrounded == false && isPunchedDown == false)
        {
            Debug.Log("down");
            rb.AddForce(Vector2.down * 600);
            isPunchedDown = true;
        }
        if(jumpDisableTimer > 0)
        {
            jumpDisableTimer -= Time.deltaTime;
        }
    }
    
    private void FixedUpdate()
    {
        if(hunger.isOver)
        {
            return;
        }
        if (isGrounded)
        {
            MoveOnSurface();
            RotateOnSurface();
        }
        else
        {
            // In the air velocity is not overwritten, so input only nudges the body.
            rb.AddForce(new Vector2(inputX * moveSpeed * 1.8f, 0));
        }
    }

    private void Jump(float jumpForce)
    {
        isGrounded = false;
        rb.gravityScale = 1;
        // The short timer keeps OnCollisionStay from re-grounding the body and zeroing gravity
        // before it leaves the surface.
        jumpDisableTimer = 0.1f;
        rb.AddForce(surfaceNormal * jumpForce, ForceMode2D.Impulse);
    }
    public void JumpFromHead(Vector3 headPosition)
    {
        transform.position = headPosition;
        isGrounded = false;
        rb.gravityScale = 1;
        jumpDisableTimer = 0.1f;
        // Leaving a head uses half the maximum jump force, straight up from the head position.
        rb.AddForce(Vector2.up * maxJumpForce * 0.5f, ForceMode2D.Impulse);
    }
    private void RotateOnSurface()
    {
        float signedAngle = Vector2.SignedAngle(transform.up, surfaceNormal);
        // Rotating by the signed angle snaps transform.up onto the surface normal in one step.
        transform.Rotate(0, 0, signedAngle);
    }

    private void MoveOnSurface()
    {
        Vector2 moveVector = GetSurfaceTangent() * inputX * moveSpeed;
        rb.velocity = moveVector;
    }
    private void OnTriggerEnter2D(Collider2D other) 
    {
        if(hunger.isOver)
        {
            return;
        }
        // Only enemy-tagged bullets end the game; bullets from a possessed soldier carry
        // playerBullet and do not.
        if(other.gameObject.tag == "bullet")
        {
            hunger.GameOver();
        }
    }
    private void OnCollisionStay2D(Collision2D collision)
    {
        if(jumpDisableTimer > 0)
        {
            return;
        }
        if (collision.gameObject.tag == "ground" || collision.gameObject.tag == "moveAndCrushable")
        {
            isGrounded = true;
            isPunchedDown = false;
            rb.gravityScale = 0;
            // Only the first contact's normal is used as the surface direction.
            ContactPoint2D contact = collision.contacts[0];
            surfaceNormal = contact.normal;
        }
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "ground" || collision.gameObject.tag == "moveAndCrushable")
        {
            isGrounded = false;
            rb.gravityScale = 1;
        }
    }
    
    /// <summary>
    /// Turns the normal 90 degrees counterclockwise and flips it for floors and side walls. Floor
    /// (0,1) gives (1,0), so D moves right; wall normal (-1,0) gives (0,1), so D moves up; ceiling
    /// (0,-1) keeps (1,0).
    /// </summary>
    private Vector2 GetSurfaceTangent()
    {
        Vector2 tangent = new Vector2(-surfaceNormal.y, surfaceNormal.x);

        if (surfaceNormal.y > 0 || surfaceNormal.x == 1 || surfaceNormal.x == -1)
        {
            tangent = -tangent;
        }

        return tangent;
    }
}
