/*
 * Takes over the player's vertical movement while the player is inside this rope's trigger.
 * Entering hands control from PlayerController to the rope, and FixedUpdate then sets the body's
 * velocity from vertical input alone. A jump launches the player sideways and upward and gives
 * control back, as does leaving the trigger. The rope drives the Rigidbody2D and Animator reached
 * through _rb, not the object that entered.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class RopeController : MonoBehaviour
{
    [Header("Главный компонент движения")]
    [SerializeField]
    private Rigidbody2D _rb;
    private PlayerController _playerController;

    [Header("Настройки передвижения")]
    [SerializeField]
    private float _climbSpeed;

    [SerializeField]
    private Vector2 _topPoint;

    [SerializeField]
    private Vector2 _bottomPoint;

    private float _vertical;
    private float _horizontal;
    /// <summary>
    /// The side the jump launches toward. It starts at left and keeps the last non-zero horizontal
    /// input.
    /// </summary>
    private float _lastSide = -1f;

    private bool _isInControl;

    private Animator _rbAnimator;


    // Start is called before the first frame update
    void Start()
    {
        _playerController = _rb.gameObject.GetComponent<PlayerController>();
        _rbAnimator = _rb.gameObject.GetComponent<Animator>();
    }

    private void FixedUpdate()
    {
        if (!_isInControl) return;

        float targetSpeed = _vertical * _climbSpeed;
        // Horizontal velocity is forced to zero so the player cannot drift off the rope.
        _rb.linearVelocity = new Vector2(0, targetSpeed);

        // The multiplier is 1 while climbing and 0 when still, which freezes the climb animation.
        _rbAnimator.SetFloat("onRopeSpeedMult", Mathf.Abs(targetSpeed) > 0.1f ? 1f : 0f);
    }

    public void OnClimbMove(InputAction.CallbackContext context)
    {
        if (!_isInControl) return;
        // Input is only read while on the rope.
        _vertical = context.action.ReadValue<Vector2>().y;
        _horizontal = context.action.ReadValue<Vector2>().x;
    }

    public void OnClimbJump(InputAction.CallbackContext context)
    {
        if (context.canceled) return;
        // The side is updated before the control check, so it is remembered even off the rope.
        if (_horizontal != 0) _lastSide = Mathf.Sign(_horizontal);
        if (!_isInControl) return;
        // Example: with climb speed 5 and last side -1, the velocity becomes (-5, 5).
        _rb.linearVelocity = new Vector2(_lastSide * _climbSpeed, _climbSpeed);
        _isInControl = false;
        _playerController.ChangeControl(true);
        _rbAnimator.SetBool("isOnRope", _isInControl);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.TryGetComponent<PlayerController>(out PlayerController controller))
        {
            controller.ChangeControl(false);
            // Clearing _vertical stops climb input from an earlier visit from carrying over.
            _vertical = 0f;
            _isInControl = true;
            _rbAnimator.SetBool("isOnRope", _isInControl);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.TryGetComponent<PlayerController>(out PlayerController controller))
        {
            controller.ChangeControl(true);
            _isInControl = false;
            _rbAnimator.SetBool("isOnRope", _isInControl);
        }
    }
}
