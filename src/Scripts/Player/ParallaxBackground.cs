/*
 * Scrolls a background texture horizontally in the direction the player is moving by shifting the
 * main texture's X offset each frame. It reads the player's Rigidbody2D velocity every frame.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
    [Header("Настройки")]
    [SerializeField] private float _scrollSpeed = 0.5f;
    [SerializeField] private bool _moveWithPlayer = true;

    private Renderer _renderer;
    private PlayerController _player;
    private float _offsetX;

    void Start()
    {
        _renderer = GetComponent<Renderer>();
        _player = FindObjectOfType<PlayerController>();
        if (_renderer != null)
            _offsetX = _renderer.material.GetTextureOffset("_MainTex").x;
    }

    void Update()
    {
        if (_renderer == null || _player == null) return;

        bool isPlayerMoving = Mathf.Abs(_player.GetComponent<Rigidbody2D>().linearVelocity.x) > 0.1f;

        // This scrolls either when following the player and the player moves faster than 0.1, or
        // always when not following.
        if (_moveWithPlayer && isPlayerMoving || !_moveWithPlayer)
        {
            // Mathf.Sign of zero is 1, so a standing player scrolls the offset forward; at speed
            // 0.5 moving left for one second the offset drops by 0.5.
            _offsetX += _scrollSpeed * Time.deltaTime * Mathf.Sign(_player.GetComponent<Rigidbody2D>().linearVelocity.x);
        }

        _renderer.material.SetTextureOffset("_MainTex", new Vector2(_offsetX, 0));
    }
}
