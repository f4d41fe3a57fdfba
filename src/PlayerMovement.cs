using UnityEngine.InputSystem;
using UnityEngine;

/// <summary>
/// Moves, jumps and flips a fighter, and locks movement while attacking or stunned.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    [SerializeField]
    private LlamaStats stats;
    [SerializeField]
    public string statsReference;
    private Vector2 moveValue;
    public float moveSpeed;
    public float jumpPower;
    [SerializeField]
    private Transform groundCheck;
    [SerializeField]
    private LayerMask groundLayer;
    [SerializeField]
    private Rigidbody2D rb;
    [SerializeField]
    public bool _canMove;
    [SerializeField]
    private bool _facingRight;
    [SerializeField]
    private bool _onGround;
    [SerializeField]
    public bool _isStunned;
    [SerializeField]
    public float stunTime;
    [SerializeField]
    public float stunTimer;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private testAnimator testAnimator;

    // Start is called before the first frame update
    void Start()
    {
        _canMove = true;
        _isStunned = false;

        stats = Resources.Load<LlamaStats>(statsReference);
        // Scaled once at Start, e.g. moveSpeed 5 with baseSpd 1.2 gives 6.
        moveSpeed *= stats.baseSpd;
        jumpPower *= stats.baseSpd;
    }

    void OnMove(InputValue value)
    {
        moveValue = value.Get<Vector2>();
    }

    void OnJump(InputValue value)
    {
        bool isPressed = value.isPressed;
        if (_canMove)
        {
            // Jump
            if (isPressed && _onGround)
            {
                rb.velocity = new Vector2(rb.velocity.x, jumpPower);
            }

            // Smooths movement when jump button isnt still being held
            if (!isPressed && rb.velocity.y > 0f)
            {
                // Releasing jump while rising halves the upward speed, which gives a shorter hop.
                rb.velocity = new Vector2(rb.velocity.x, rb.velocity.y * .5f);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        Flip();

        // Check if player was revenged
        if (_isStunned)
        {
            // Stun forces _canMove off every frame until stunTimer runs out.
            _canMove = false;
            stunTimer -= Time.deltaTime;
            testAnimator.StartStun();
        }
        // This check runs every frame, even when the fighter is not stunned, so movement comes
        // back only at the stun's end and a headbutt or kick keeps its lock.
        if (stunTimer <= 0)
        {
            if (_isStunned)
            {
                _canMove = true;
            }
            _isStunned = false;
            testAnimator.StopStun();
        }


        animator.SetFloat("speed", Mathf.Abs(moveValue.x));
    }

    private void FixedUpdate()
    {
        // Movement
        if (_canMove)
        {
            rb.velocity = new Vector2(moveValue.x * moveSpeed, rb.velocity.y);

            // Increase speed while falling
            if (rb.velocity.y < 1)
            {
                // Adds gravity on top of the Rigidbody's own once vertical speed drops below 1.
                // Inside FixedUpdate, Time.deltaTime is the fixed step.
                rb.velocity += Vector2.up * Physics2D.gravity.y * Time.deltaTime;
            }
        }
        // Lock movement
        else if (!_canMove)
        {
            // Also zeroes vertical speed, so a locked fighter does not keep falling at speed.
            rb.velocity = new Vector2(0, 0);
        }

        // Check if grounded
        CheckCollision();
    }

    private void Flip()
    {
        if ((_facingRight && moveValue.x < 0f) || (!_facingRight && moveValue.x > 0f))
        {
            // A 180° turn on Y mirrors the object together with its children.
            transform.Rotate(0f, 180f, 0f);
            _facingRight = !_facingRight;
        }
    }

    private void CheckCollision()
    {
        // Grounded means groundLayer is within 0.2 units of groundCheck.
        _onGround = Physics2D.OverlapCircle(groundCheck.position, 0.2f, groundLayer);
    }
}
