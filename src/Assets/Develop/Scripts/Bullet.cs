/*
 * Moves the object along its own right axis at a settable speed, in units per second.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [SerializeField] private float _moveSpeed;

    void Update()
    {
        transform.position += transform.right * _moveSpeed * Time.deltaTime;
    }

    public void SetSpeed(float speed)
    {
        _moveSpeed = speed;
    }
}
