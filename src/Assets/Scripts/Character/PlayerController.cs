/*
 * Drives a 2D player body from Input System callbacks. The On* handlers only record input or set
 * request flags, and FixedUpdate applies them in a fixed order: wall check, horizontal movement,
 * jump, wall slide, then animation. Crouching swaps the box collider between two sizes, and the
 * player only stands again when an overlap box above the crouched collider finds nothing on the
 * ground or wall layers. Interact scans a circle for doors, hiding spots and special objects.
 * While the player is hiding or has lost control through ChangeControl, FixedUpdate does nothing.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    [Header("Главный компонент движения")]
    [SerializeField]
    private Rigidbody2D _rb;

    /// <summary>
    /// Fetched in Start. Crouching, standing and hiding all resize or toggle this collider, so a
    /// BoxCollider2D must sit on the same object.
    /// </summary>
    private BoxCollider2D _playerCollider;

    [Header("Настройки передвижения")]
    [SerializeField]
    private float _speed;

    /// <summary>
    /// Captured in Start so crouching can scale _speed down and StopCrouch can restore it exactly.
    /// </summary>
    private float _originalSpeed;

    [SerializeField]
    private float _jumpForce;

    [Header("Настройки прыжка от стены")]
    [SerializeField]
    private float _wallJumpForce = 15f;

    [SerializeField]
    private float _wallJumpUpForce = 20f;

    /// <summary>
    /// Seconds the player hangs still on a wall before sliding down. It refills _wallSlideTimer in
    /// Start and whenever the player is off the wall.
    /// </summary>
    [SerializeField]
    private float _wallSlideTime = 3f;

    [SerializeField]
    private Vector2 _wallCheckSize = new Vector2(0.2f, 0.8f);

    /// <summary>
    /// _crouchSpeed is a multiplier on the original speed, not a speed itself; the default 0.5
    /// halves it.
    /// </summary>
    [Header("Настройки приседания")]
    [SerializeField]
    private float _crouchSpeed = 0.5f;

    /// <summary>
    /// The height difference between the stand and crouch sizes is the height of the head-room
    /// check. With the defaults it is 3.88 - 1.43 = 2.45 units.
    /// </summary>
    [SerializeField]
    private Vector2 _standColliderSize = new Vector2(1f, 3.88f);

    [SerializeField]
    private Vector2 _crouchColliderSize = new Vector2(1f, 1.43f);

    [SerializeField]
    private Vector2 _crouchColliderOffset = new Vector2(0f, 0f);

    [SerializeField]
    private Vector2 _standColliderOffset = new Vector2(0f, -0.2f);

    [Header("Проверка нахождения на земле")]
    [SerializeField]
    private LayerMask _groundLayer;

    [SerializeField]
    private Transform _groundTransform;

    [SerializeField]
    private Vector2 _groundCheckSize;

    [Header("Проверка касания стены")]
    [SerializeField]
    private Transform _wallCheckLeft;

    [SerializeField]
    private Transform _wallCheckRight;

    [SerializeField]
    private LayerMask _wallLayer;

    [Header("Механика скрытия")]
    [SerializeField]
    private float _hideRange = 2.0f;

    [Header("Анимация")]
    [SerializeField]
    private Animator _animator;

    [Header("Компонент звука")]
    [SerializeField]
    private PlayerAudio _playerAudio;

    /// <summary>
    /// Downward speed in units per second once the hang timer has run out.
    /// </summary>
    private float _wallSlideSpeed = 2f;

    private float _wallSlideTimer = 3f;

    /// <summary>
    /// Set only when TryHide succeeds. ExitHidingSpot needs it to release the spot.
    /// </summary>
    private HidingSpot _currentHidingSpot;

    private bool _isInControl = true;
    private bool _isHiding = false;
    private bool _isCrouching = false;
    /// <summary>
    /// Tracks whether the crouch button is down, so FixedUpdate can stand the player up later once
    /// a blocking ceiling is gone.
    /// </summary>
    private bool _isCrouchInputHeld = false;

    /// <summary>
    /// Position recorded on the first step of wall contact. The body is snapped back to it each
    /// step while the hang timer lasts.
    /// </summary>
    private Vector2 _wallVector;

    private float _horizontal;

    private bool _isTouchingWall;
    /// <summary>
    /// -1 for a left wall, 1 for a right wall. It keeps its value after the player leaves the wall,
    /// and the wall jump pushes the opposite way.
    /// </summary>
    private int _lastWallDirection = 0;
    /// <summary>
    /// Both request flags are set by input callbacks and consumed in HandleJump, so the velocity
    /// change happens inside the physics step.
    /// </summary>
    private bool _wallJumpRequested = false;
    private bool _jumpRequested = false;
    private bool _isWallClimbing = false;

    private void Start()
    {
        _originalSpeed = _speed;
        _playerCollider = GetComponent<BoxCollider2D>();
        _wallSlideTimer = _wallSlideTime;
    }

    private void FixedUpdate()
    {
        // Hiding or losing control freezes every step below, including animation updates.
        if (!_isInControl || _isHiding)
            return;

        // Проверка возможности встать
        if (_isCrouching && !_isCrouchInputHeld && CanStandUp())
        {
            StopCrouch();
        }

        // Order matters. UpdateWallCheck sets _isWallClimbing before HandleMovement reads it, and
        // a wall jump in HandleJump clears it so that HandleWallSlide, which runs next, does not
        // overwrite the jump velocity.
        UpdateWallCheck();
        HandleMovement();
        HandleJump();
        HandleWallSlide();
        UpdateAnimation();
    }

    private void UpdateAnimation()
    {
        if (_animator == null)
            return;

        // Обновляем параметры аниматора
        bool isMoving = Mathf.Abs(_rb.linearVelocityX) > 0.1f;
        _animator.SetBool("isMoving", isMoving);
        _animator.SetBool("isCrouching", _isCrouching);
        _animator.SetBool("isOnWall", _isWallClimbing);


        // Разворот спрайта
        if (isMoving)
        {
            // Facing only updates while moving, so the sprite keeps its last direction when
            // standing still.
            bool facingRight = _rb.linearVelocityX > 0;
            GetComponent<SpriteRenderer>().flipX = !facingRight;
        }
    }

    public void OnMove(InputAction.CallbackContext context)
    {
        // Only the x axis is kept; HandleMovement scales it by _speed.
        _horizontal = context.ReadValue<Vector2>().x;
    }

    public void OnJump(InputAction.CallbackContext context)
    {
        // Crouching blocks jumps entirely, before the input phase is even checked.
        if (_isCrouching)
            return;

        if (context.performed && _isInControl)
        {
            // The ground takes priority: touching a wall while grounded gives an ordinary jump.
            if (IsGrounded())
            {
                _jumpRequested = true;
            }
            else if (_isTouchingWall)
            {
                _wallJumpRequested = true;
            }
        }
    }

    public void OnCrouch(InputAction.CallbackContext context)
    {
        // performed is true on press and false on the release callback, so this follows the button
        // state.
        _isCrouchInputHeld = context.performed;

        // A crouch can only start on the ground. Pressing in the air just records the held state.
        if (_isCrouchInputHeld && _isInControl && IsGrounded())
        {
            _isCrouching = true;
            _speed = _originalSpeed * _crouchSpeed;
            _playerCollider.size = _crouchColliderSize;
            _playerCollider.offset = _crouchColliderOffset;
        }
        else if (!_isCrouchInputHeld && _isInControl)
        {
            // Пытаемся встать
            StopCrouch();
        }
    }

    /// <summary>
    /// Does nothing when blocked, so callers can call it repeatedly.
    /// </summary>
    private void StopCrouch()
    {
        if (CanStandUp())
        {
            _isCrouching = false;
            _speed = _originalSpeed;
            _playerCollider.size = _standColliderSize;
            _playerCollider.offset = _standColliderOffset;
        }
    }

    private bool CanStandUp()
    {
        // Top edge of the crouched collider, measured from the transform. With the defaults
        // (offset 0, height 1.43) it is 0.715 above the transform.
        float crouchTop = transform.position.y + _crouchColliderOffset.y + _crouchColliderSize.y * 0.5f;
        float checkHeight = _standColliderSize.y - _crouchColliderSize.y;

        // If the standing height is not larger than the crouch height, this returns false and the
        // player stays crouched.
        if (checkHeight <= 0)
            return false;

        // The box sits directly on top of the crouched collider. With the defaults its centre is
        // 0.715 + 1.225 = 1.94 above the transform and it is 2.45 tall.
        Vector2 checkPosition = new Vector2(transform.position.x + _standColliderOffset.x, crouchTop + checkHeight * 0.5f);
        Vector2 checkSize = new Vector2(_standColliderSize.x, checkHeight);
        // Walls count as ceilings too.
        LayerMask checkLayers = _groundLayer | _wallLayer;
        Collider2D hit = Physics2D.OverlapBox(checkPosition, checkSize, 0f, checkLayers);

        if (hit != null)
        {
            Debug.Log("Не могу встать: мешает " + hit.name);
        }

        return hit == null;
    }

    private void HandleMovement()
    {
        float targetSpeed = _horizontal * _speed;
        float currentVelocityX = _rb.linearVelocityX;
        float currentVelocityY = _rb.linearVelocityY;

        // While on a wall, this step drops the vertical velocity that gravity built up.
        if (_isWallClimbing)
        {
            currentVelocityY = 0;
        }


        // Above walking speed, for example after a wall jump at 15, input is ignored and the speed
        // decays by 2% per step (15, 14.7, 14.406…). At or below _speed, input sets the speed
        // directly.
        if (Mathf.Abs(currentVelocityX) > _speed)
        {
            float gradualSlowdown = 0.98f;
            _rb.linearVelocity = new Vector2(currentVelocityX * gradualSlowdown, currentVelocityY);
        }
        else
        {

            _rb.linearVelocity = new Vector2(targetSpeed, currentVelocityY);
        }
    }

    private void HandleWallSlide()
    {
        if (_isWallClimbing)
        {
            // While the timer lasts, the body is moved back to _wallVector and stopped, so the
            // player hangs still; afterwards it slides at a fixed speed.
            if (_wallSlideTimer > 0.0f)
            {
                _rb.transform.position = _wallVector;
                // With the default 3 seconds and Unity's default 0.02 s fixed step, the hang lasts
                // about 150 physics steps.
                _wallSlideTimer -= Time.fixedDeltaTime;
                _rb.linearVelocity = Vector2.zero;
            }
            else
            {
                _rb.linearVelocity = new Vector2(0.0f, -_wallSlideSpeed);
            }
        }
        else
        {
            // Refilling whenever the player is off the wall gives a full hang time on each new
            // wall contact.
            _wallSlideTimer = _wallSlideTime;
        }
    }

    private void HandleJump()
    {
        // The ground jump replaces only vertical velocity and keeps horizontal speed.
        if (_jumpRequested)
        {
            // Обычный прыжок
            _rb.linearVelocity = new Vector2(_rb.linearVelocityX, _jumpForce);
            _jumpRequested = false;

            _playerAudio.PlayJumpSound();
            _animator.SetBool("isJumping", true);
        }
        else if (_wallJumpRequested)
        {
            // Jumps away from the last wall touched: a right wall (1) launches the player left at
            // -_wallJumpForce.
            int jumpDirection = -_lastWallDirection;
            _isWallClimbing = false;


            _rb.linearVelocity = new Vector2(jumpDirection * _wallJumpForce, _wallJumpUpForce);
            _wallJumpRequested = false;

            _animator.SetBool("isJumping", true);
            _playerAudio.PlayJumpSound();
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Проверяем, коснулись ли мы платформы
        MovingPlatform platform = collision.gameObject.GetComponent<MovingPlatform>();

        if (platform != null)
        {
            // Проверяем, что мы сверху платформы (нормаль столкновения направлена вверх)
            foreach (ContactPoint2D contact in collision.contacts)
            {
                if (contact.normal.y > 0.5f) // Мы сверху платформы
                {
                    platform.AttachPlayer(gameObject);
                    break;
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        MovingPlatform platform = collision.gameObject.GetComponent<MovingPlatform>();
        if (platform != null)
        {
            // Detaches on any separation from a platform, whether or not the player was attached
            // from above.
            platform.DetachPlayer(gameObject);
        }
    }

    public void OnInteract(InputAction.CallbackContext context)
    {
        if (!context.performed)
            return;

        // While hidden, a press only leaves the spot; this comes before the control check, so it
        // works even without control.
        if (_isHiding)
        {
            ExitHidingSpot();
            return;
        }

        if (_isInControl == false)
            return;

        // The first matching hit returns, so one press acts on one object. A hiding spot whose
        // TryHide fails lets the scan continue.
        foreach (var hit in Physics2D.OverlapCircleAll(transform.position, _hideRange))
        {
            if (hit.TryGetComponent<Door>(out var door))
            {
                door.Interact(this);
                return;
            }

            if (hit.TryGetComponent<HidingSpot>(out var spot))
            {
                if (spot.TryHide(this))
                {
                    _currentHidingSpot = spot;
                    // Turning off the collider and gravity keeps the hidden body from colliding or
                    // falling; ExitHidingSpot restores both.
                    _isHiding = true;
                    _playerCollider.enabled = false;
                    _rb.gravityScale = 0f;
                    return;
                }
            }

            if (hit.TryGetComponent<SpecialInteract>(out var special))
            {
                special.Interact(this);
                return;
            }
        }
    }

    private bool IsGrounded()
    {
        // Casts a ray of length 1.6 straight down from the transform. It also sets the jump and
        // air animator flags, so every call touches the animator.
        RaycastHit2D raycastHit = Physics2D.Raycast(transform.position, Vector2.down, 1.6f, _groundLayer);
        if (raycastHit.collider != null)
        {
            _animator.SetBool("isJumping", false);
            _animator.SetBool("isInAir", false);
            // 0.707 is about cos 45°, so only surfaces tilted less than 45 degrees count as
            // ground.
            return Vector2.Dot(raycastHit.normal, Vector2.up) > 0.707f;
        }
        else
        {
            _animator.SetBool("isInAir", true);
            return false;
        }
    }

    private void UpdateWallCheck()
    {
        bool leftWall = Physics2D.OverlapBox(_wallCheckLeft.position, _wallCheckSize, 0f, _wallLayer);
        bool rightWall = Physics2D.OverlapBox(_wallCheckRight.position, _wallCheckSize, 0f, _wallLayer);

        _isTouchingWall = leftWall || rightWall;

        // The left wall wins when both sides touch.
        if (leftWall)
        {
            _lastWallDirection = -1;
        }
        else if (rightWall)
        {
            _lastWallDirection = 1;
        }

        if (IsGrounded() == false && _isTouchingWall)
        {
            // Only the first step of a wall contact records the anchor, so later steps don't move
            // it.
            if (!_isWallClimbing)
            {
                _wallVector = _rb.transform.position;
            }

            _isWallClimbing = true;
        }
        else
        {
            _isWallClimbing = false;
        }
    }

    /// <summary>
    /// While false, FixedUpdate does nothing and jump, crouch and interact presses are ignored,
    /// though OnMove still records input.
    /// </summary>
    public void ChangeControl(bool change)
    {
        _isInControl = change;
    }

    public bool GetBoolControl()
    {
        return _isInControl;
    }

    public bool GetBoolHiding()
    {
        return _isHiding;
    }

    private void ExitHidingSpot()
    {
        if (_currentHidingSpot != null)
        {
            _currentHidingSpot.ReleasePlayer();
            _currentHidingSpot = null;
            _isHiding = false;
            _playerCollider.enabled = true;
            // Gravity goes back to a fixed 4, not to a saved value.
            _rb.gravityScale = 4f;
            // Leaves the spot with a horizontal push of 5 in the direction currently held.
            _rb.linearVelocity = new Vector2(_horizontal * 5f, 0f);
        }
    }

    //рендерим зону проверки потолка
    void OnDrawGizmosSelected()
    {
        // _playerCollider is only set in Start, so the head-room box is drawn only in play mode.
        // It repeats CanStandUp's geometry, green when clear and red when blocked.
        if (_playerCollider != null)
        {
            float crouchTop = transform.position.y + _crouchColliderOffset.y + _crouchColliderSize.y * 0.5f;
            float checkHeight = _standColliderSize.y - _crouchColliderSize.y;

            if (checkHeight > 0)
            {
                Vector2 checkPosition = new Vector2(transform.position.x + _standColliderOffset.x, crouchTop + checkHeight * 0.5f);
                Vector2 checkSize = new Vector2(_standColliderSize.x, checkHeight);

                LayerMask checkLayers = _groundLayer | _wallLayer;
                Collider2D blockingObject = Physics2D.OverlapBox(checkPosition, checkSize, 0f, checkLayers);
                bool canStand = blockingObject == null;

                Gizmos.color = canStand ? Color.green : Color.red;
                Gizmos.DrawWireCube(checkPosition, checkSize);

                Gizmos.color = canStand ? new Color(0, 1, 0, 0.3f) : new Color(1, 0, 0, 0.3f);
                Gizmos.DrawCube(checkPosition, checkSize);
            }
        }

        // The wall check boxes don't depend on Start, so they are also drawn in edit mode.
        if (_wallCheckLeft != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(_wallCheckLeft.position, _wallCheckSize);
        }

        if (_wallCheckRight != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(_wallCheckRight.position, _wallCheckSize);
        }
    }
}
