/*
 * Moves its object back and forth between two points at a fixed speed, pausing at each end, and
 * lets other objects ride it by parenting them to it. Update steps toward a cached target position
 * each frame; on arrival it starts a coroutine that raises a waiting flag, waits, then swaps the
 * target, and that flag stops Update from moving or starting another coroutine in the meantime.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [Header("Настройки движения")]
    [SerializeField] private Transform _pointA;
    [SerializeField] private Transform _pointB;
    [SerializeField] private float _speed = 2f;
    [Header("Настройки ожидания")]
    [SerializeField] private float _waitTimeAtPoints;
    
    private Vector3 _targetPosition;
    private bool _isMovingToB = true;
    private bool _isWaiting = false;

    void Start()
    {
        // Инициализация точек, если не заданы
        if (_pointA == null)
            _pointA = new GameObject("PointA").transform;
        if (_pointB == null)
            _pointB = new GameObject("PointB").transform;

        // Movement starts toward B; an unassigned point is created at the world origin above.
        _targetPosition = _pointB.position;
    }

    void Update()
    {
        if (_isWaiting) return;

        transform.position = Vector3.MoveTowards(transform.position, _targetPosition, _speed * Time.deltaTime);

        // Проверка достижения точки
        if (Vector3.Distance(transform.position, _targetPosition) < 0.01f)
        {
            // With a wait time of zero the coroutine never yields, so it runs to its end inside
            // this call and the target switches in the same frame.
            StartCoroutine(WaitAndSwitch());
        }
    }

    System.Collections.IEnumerator WaitAndSwitch()
    {
        _isWaiting = true;
        if (_waitTimeAtPoints > 0)
            yield return new WaitForSeconds(_waitTimeAtPoints);

        if (_isMovingToB)
        {
            _targetPosition = _pointA.position;
            _isMovingToB = false;
        }
        else
        {
            _targetPosition = _pointB.position;
            _isMovingToB = true;
        }

        _isWaiting = false;
    }

    // Для корректного отображения в редакторе
    void OnDrawGizmosSelected()
    {
        if (_pointA != null && _pointB != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(_pointA.position, 0.2f);
            Gizmos.DrawWireSphere(_pointB.position, 0.2f);
            Gizmos.DrawLine(_pointA.position, _pointB.position);
        }
    }

    public void AttachPlayer(GameObject player)
    {
        // The rider keeps its world position but from then on follows this transform's movement.
        player.transform.SetParent(transform);
    }

    public void DetachPlayer(GameObject player)
    {
        player.transform.SetParent(null);
    }
}
