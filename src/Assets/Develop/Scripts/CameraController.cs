/*
 * Each frame, after all Update calls, places the camera at the player's position plus a fixed
 * offset.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{

    [SerializeField]
    private Transform _player;

    [SerializeField]
    private Vector3 _offset = new Vector3(7f, 0f, -10f);

    public void LateUpdate()
    {
        transform.position = _player.position + _offset;
    }
}
