using UnityEngine;

public class BouncePlatform : MonoBehaviour
{
    [Header("Настройки отскока")]
    [SerializeField] private float _bounceForce = 15f; // Сила отскока

    [Header("Настройки физики")]
    [SerializeField] private bool _preserveHorizontalMomentum = true; // Сохранять ли горизонтальную скорость
    [SerializeField] private float _groundCheckDisableTime = 0.1f; // Время до блокировки проверки земли

    /// <summary>
    /// Vertical speed is overwritten, not added, so every bounce reaches the same height whatever
    /// speed the player fell at.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Получаем Rigidbody2D игрока
        PlayerController player = collision.gameObject.GetComponent<PlayerController>();
        Rigidbody2D playerRb = collision.gameObject.GetComponent<Rigidbody2D>();

        // Only objects carrying both PlayerController and Rigidbody2D bounce; other bodies are
        // left untouched.
        if (player != null && playerRb != null)
        {
            // Сохраняем горизонтальную скорость
            float horizontalVelocity = _preserveHorizontalMomentum ? playerRb.linearVelocityX : 0f;

            // Устанавливаем новую скорость
            playerRb.linearVelocity = new Vector2(horizontalVelocity, _bounceForce);
        }
    }
}
