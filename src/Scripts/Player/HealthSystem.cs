/*
 * Tracks the player's hit points, applies damage with a short invincibility window after each hit,
 * and raises events on health change and on death. Awake fills HP to the maximum; TakeDamage, Heal
 * and SetCurrentHP change it and Die flips the dead flag once. SetCurrentHP can bring the object
 * back to life.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class HealthSystem : MonoBehaviour
{
    [SerializeField] private float _secondsOfInvincibility;
    private float _currentHP;
    [SerializeField] private float _maxHP;
    [SerializeField] private PlayerAudio _playerAudio;

    
    public UnityEvent<float> OnHealthChange;
    public UnityEvent OnDead;
    
    public bool IsDead;
    public bool IsInvincible;

    private void Awake()
    {
        _currentHP = _maxHP;
        IsDead = false;
        IsInvincible = false;
    }

    /// <summary>
    /// Получить урон
    /// </summary>
    public void TakeDamage(float damage)
    {
        Debug.Log($"{GetType()}: Урон на {damage}!");
        
        if (IsDead || IsInvincible)
        {
            Debug.Log($"{GetType()}: Неважно, неуязвимость!");
            return;
        }

        // HP is not clamped here, so it can go below zero; with 3 HP a hit of 5 leaves -2.
        _currentHP -= damage;
        _playerAudio.PlayHitSound();
        Debug.Log($"ХП осталось: {_currentHP}");

        // A lethal hit does not raise OnHealthChange, only OnDead through Die.
        if (_currentHP <= 0 && !IsDead)
        {
            Debug.Log($"{GetType()}: Смертельный урон!");
            StartCoroutine(InvincibilityCoroutine());
            Die();
        }
        else
        {
            if (!IsDead)
            {
                OnHealthChange?.Invoke(_currentHP);
                StartCoroutine(InvincibilityCoroutine());
            }
        }
    }

    /// <summary>
    /// Задать текущее ХП
    /// </summary>
    public void SetCurrentHP(float value)
    {
        _currentHP = Mathf.Clamp(value, 0, _maxHP);
        // Listeners get the value as passed, not the clamped one.
        OnHealthChange?.Invoke(value);
        
        Debug.Log($"{GetType()}: Изменили хп успешно!");
        
        // Any positive value clears the dead flag, which is how a dead object is revived.
        if (_currentHP > 0 && IsDead == true)
        {
            IsDead = false;
        }
    }

    /// <summary>
    /// Вылечиться 
    /// </summary>
    public void Heal(float amount)
    {
        if (IsDead) return;
        
        // Healing is capped at the maximum: 4 HP plus 3 with a maximum of 5 gives 5.
        float newHP = Mathf.Min(_currentHP + amount, _maxHP);
        SetCurrentHP(newHP);
    }

    /// <summary>
    /// Смерть.
    /// </summary>
    public void Die()
    {
        if (IsDead) return;
        IsDead = true;
        
        Debug.Log($"{GetType()}: Инвок события смерти!");
        OnDead?.Invoke();
    }
    
    private IEnumerator InvincibilityCoroutine()
    {
        Debug.Log($"НЕУЯЗВИМОСТЬ");
        IsInvincible = true;
        yield return new WaitForSeconds(_secondsOfInvincibility);
        IsInvincible = false;
        Debug.Log($"НЕУЯЗВИМОСТЬ ПРОШЛА");
    }
    
    public float GetCurrentHP() => _currentHP;
    public float GetMaxHP() => _maxHP;
}
