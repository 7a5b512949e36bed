using UnityEngine;

public class HealingItem : MonoBehaviour
{
    [Header("Настройки лечения")] 
    [SerializeField] private float _healAmount = 20f;    // Сколько хп даст аптечка
    [SerializeField] private bool _destroyOnUse = true;  // Исчезать ли после подбора

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Проверяем, что в зону вошел объект с HealthSystem (обычно Игрок)
        HealthSystem healthSystem = other.GetComponent<HealthSystem>();

        // Dead targets never use up the item, even when below max HP.
        if (healthSystem != null && !healthSystem.IsDead)
        {
            // Если здоровье уже полное, аптечку не расходуем
            if (healthSystem.GetCurrentHP() >= healthSystem.GetMaxHP()) return;

            healthSystem.Heal(_healAmount);

            // With _destroyOnUse off, the item heals again on every new trigger entry.
            if (_destroyOnUse) Destroy(gameObject);
        }
    }
}
