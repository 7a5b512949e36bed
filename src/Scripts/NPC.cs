/*
 * Drives a 2D guard that patrols between two points, watches a vision cone for the object tagged
 * Player and shoots at it once it has stayed in sight long enough. FixedUpdate runs three steps in
 * order: patrol, detection (skipped while the player hides), and shooting while detected.
 * Detection freezes the body and stops patrolling, and losing sight restores both. Movement and
 * detection hand off through shared flags and Rigidbody2D constraints. HidingSpot-style callers
 * switch detection off and on through HandleHideIn and HandleHideExit.
 */
using UnityEngine;
using UnityEngine.Events;

public class NPC : MonoBehaviour
{
    [Header("Движение")]
    [SerializeField] private float _moveSpeed = 2f;
    [SerializeField] private Transform _pointA;
    [SerializeField] private Transform _pointB;
    [SerializeField] private float _waitTimeAtPoints = 1f;
    
    [Header("Поле зрения")]
    [SerializeField] private float _visionRange = 5f;
    [SerializeField] private float _visionAngle = 90f;
    [SerializeField] private LayerMask _obstacleLayer;
    [SerializeField] private Transform _eyesPosition;
    
    [Header("Поведение")]
    [SerializeField] private bool _isPatrolling = true;
    [SerializeField] private float _detectionDelay = 0.5f;

    [Header("Стрельба")]
    [SerializeField] private GameObject _bulletPrefab;
    [SerializeField] private Transform _firePoint;
    [SerializeField] private float _fireRate = 1f;
    [SerializeField] private float _bulletSpeed = 10f;
    [SerializeField] private AudioClip audioShoot;

    private float _nextFireTime;
    
    [Header("События")]
    public UnityEvent OnPlayerDetected;
    public UnityEvent OnPlayerLost;
    public UnityEvent OnReachedPoint;

    private Transform _targetPoint;
    private bool _isWaiting = false;
    private bool _isPlayerDetected = false;
    private bool _isPlayerHiding = false;
    private Transform _player;
    private Rigidbody2D _rb;
    private SpriteRenderer _spriteRenderer;
    private Animator _animator;
    
    private float _detectionTimer = 0f;

    void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _player = GameObject.FindGameObjectWithTag("Player")?.transform;
        _animator = GetComponent<Animator>();
        
        if (_pointA != null) _targetPoint = _pointA;
        // The first shot can come no earlier than one fire interval after Start; with _fireRate 1
        // that is one second.
        _nextFireTime = Time.time + 1f / _fireRate;
    }
    
    void FixedUpdate()
    {
        if (_isPatrolling) Patrol();
        if (!_isPlayerHiding) DetectPlayer();

        if (_isPlayerDetected)
        {
            HandleShooting();
            
            // This is set on every physics step while detected and cleared only in LostPlayer.
            _animator.SetBool("isShooting",true);
        }
    }

    private void HandleShooting()
    {
        if (Time.time >= _nextFireTime)
        {
            Shoot();
            // The interval is 1/_fireRate, so a rate of 2 gives a shot every 0.5 seconds.
            _nextFireTime = Time.time + 1f / _fireRate;
        }
    }

    /// <summary>
    /// Стрелять в сторону игрока!
    /// </summary>
    private void Shoot()
    {
        if (_bulletPrefab == null || _player == null) return;
        Vector2 shootDirection = (_player.position - _firePoint.position).normalized;

        GameObject bullet = Instantiate(_bulletPrefab, _firePoint.position, Quaternion.identity);
        
        // Atan2 turns the direction into a Z rotation, so the bullet's right axis points at the
        // player; a player straight above gives 90 degrees.
        float angle = Mathf.Atan2(shootDirection.y, shootDirection.x) * Mathf.Rad2Deg;
        bullet.transform.rotation = Quaternion.Euler(0, 0, angle);
        
        bullet.GetComponent<Bullet>().SetSpeed(_bulletSpeed);
        AudioSource.PlayClipAtPoint(audioShoot, transform.position);
    }

    private void Patrol()
    {
        if (_isWaiting || _targetPoint == null) return;
        
        _animator.SetBool("isPatrolling",true);

        Vector2 direction = (_targetPoint.position - transform.position).normalized;
        // Only the horizontal velocity is set, and the current vertical velocity is kept.
        _rb.linearVelocity = new Vector2(direction.x * _moveSpeed, _rb.linearVelocity.y);

        float rotationY = direction.x > 0 ? 0f : 180f;
        // Facing is done by turning 180 degrees around Y, which also flips transform.right for the
        // sight check.
        transform.rotation = Quaternion.Euler(0f, rotationY, 0f);

        if (Vector2.Distance(transform.position, _targetPoint.position) < 0.2f)
        {
            // WaitAtPoint sets _isWaiting before its first yield, so later physics steps return
            // early and no second coroutine starts.
            StartCoroutine(WaitAtPoint());
            
            _animator.SetBool("isPatrolling",false);
        }
    }

    private System.Collections.IEnumerator WaitAtPoint()
    {
        _isWaiting = true;
        _rb.linearVelocity = Vector2.zero;
        _rb.constraints = RigidbodyConstraints2D.FreezeAll;
        
        OnReachedPoint?.Invoke();
        yield return new WaitForSeconds(_waitTimeAtPoints);
        
        // The body flips to whichever point it did not just reach; a target that is neither point
        // switches to A.
        _targetPoint = (_targetPoint == _pointA) ? _pointB : _pointA;
        _isWaiting = false;
        
        // Y position stays frozen after the wait, so patrol movement is horizontal only.
        _rb.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;
    }

    private void DetectPlayer()
    {
        if (_player == null) return;
        
        float distanceToPlayer = Vector2.Distance(transform.position, _player.position);
        
        if (distanceToPlayer <= _visionRange && IsPlayerInSight())
        {
            // Sight time builds up over physics steps; with a 0.5 second delay and a 0.02 step it
            // takes 25 steps in sight to detect.
            _detectionTimer += Time.fixedDeltaTime;
            if (_detectionTimer >= _detectionDelay && !_isPlayerDetected)
            {
                DetectedPlayer();
            }
        }
        else
        {
            // Any step out of range or out of sight resets the timer, so the delay must pass in
            // one unbroken stretch.
            if (_isPlayerDetected) LostPlayer();
            _detectionTimer = 0f;
        }
    }

    private bool IsPlayerInSight()
    {
        if (_player == null) return false;

        Vector2 directionToPlayer = (_player.position - transform.position).normalized;
        // The facing vector is transform.right, negated when the sprite is flipped on X.
        float angleToPlayer = Vector2.Angle((transform.right * (GetComponent<SpriteRenderer>()?.flipX ?? false ? -1 : 1)), directionToPlayer);

        // The cone is split evenly; a 90 degree vision angle accepts up to 45 degrees on either
        // side of facing.
        if (angleToPlayer > _visionAngle / 2) return false;

        RaycastHit2D hit = Physics2D.Raycast(_eyesPosition.position, directionToPlayer, _visionRange, _obstacleLayer);
        // The ray only tests _obstacleLayer, and any collider it hits that is not tagged Player
        // blocks the view.
        if (hit.collider != null && !hit.collider.CompareTag("Player")) return false;

        return true;
    }

    private void DetectedPlayer()
    {
        _isPlayerDetected = true;
        _isPatrolling = false;
        _rb.linearVelocity = Vector2.zero;
        // Freezing everything holds the guard in place while it shoots.
        _rb.constraints = RigidbodyConstraints2D.FreezeAll;
        OnPlayerDetected?.Invoke();
    }

    private void LostPlayer()
    {
        _rb.constraints =  RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;
        _isPlayerDetected = false;
        _isPatrolling = true;
        
        _animator.SetBool("isShooting",false);
        OnPlayerLost?.Invoke();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        MovingPlatform platform = collision.gameObject.GetComponent<MovingPlatform>();
        if (platform != null)
        {
            // Проверяем, что персонаж сверху платформы
            foreach (ContactPoint2D contact in collision.contacts)
            {
                // Only a contact whose normal has a Y component above 0.5, within about 60 degrees
                // of straight up, attaches this object to the platform.
                if (contact.normal.y > 0.5f)
                {
                    platform.AttachPlayer(gameObject);
                    return;
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        MovingPlatform platform = collision.gameObject.GetComponent<MovingPlatform>();
        if (platform != null)
        {
            // Leaving the platform detaches regardless of contact direction.
            platform.DetachPlayer(gameObject);
        }
    }
    
    public void HandleHideIn()
    {
        _isPlayerHiding = true;
        // LostPlayer runs even if the player was not detected, so OnPlayerLost fires and
        // patrolling resumes on every hide.
        LostPlayer();
    }

    public void HandleHideExit()
    {
        // Detection resumes on the next physics step, and the timer keeps whatever value it had
        // before hiding.
        _isPlayerHiding = false;
    }

    void OnDrawGizmosSelected()
    {
        if (_pointA != null && _pointB != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(_pointA.position, _pointB.position);
            Gizmos.DrawWireSphere(_pointA.position, 0.2f);
            Gizmos.DrawWireSphere(_pointB.position, 0.2f);
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, _visionRange);

        if (_eyesPosition != null)
        {
            Vector2 baseDirection = transform.right * (GetComponent<SpriteRenderer>()?.flipX ?? false ? -1 : 1);
            // The cone edges are the facing vector rotated by half the vision angle each way
            // around Z.
            Vector2 leftBoundary = Quaternion.Euler(0, 0, -_visionAngle / 2) * baseDirection;
            Vector2 rightBoundary = Quaternion.Euler(0, 0, _visionAngle / 2) * baseDirection;

            Gizmos.color = Color.cyan;
            Gizmos.DrawRay(_eyesPosition.position, leftBoundary * _visionRange);
            Gizmos.DrawRay(_eyesPosition.position, rightBoundary * _visionRange);
        }

        if (_firePoint != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(_firePoint.position, 0.1f);
        }

        if (_isPlayerDetected)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, _player.position);
        }
    }
}
