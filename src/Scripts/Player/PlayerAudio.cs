/*
 * Plays one of several preloaded AudioSources at random for steps, jumps and hits. Each call picks
 * one source and plays it.
 */
using UnityEngine;

/// <summary>
/// Класс, управляющий звуками игрока
/// </summary>
public class PlayerAudio : MonoBehaviour
{
    [Header("Звуки шагов")]
    [SerializeField] private AudioSource _stepSource1;
    [SerializeField] private AudioSource _stepSource2;

    [Header("Звуки прыжка")]
    [SerializeField] private AudioSource _jumpSoundSource1;
    [SerializeField] private AudioSource _jumpSoundSource2;
    [SerializeField] private AudioSource _jumpSoundSource3;

    [Header("Звуки урона")]
    [SerializeField] private AudioSource _hitSoundSource1;
    [SerializeField] private AudioSource _hitSoundSource2;
    [SerializeField] private AudioSource _hitSoundSource3;
    
    /// <summary>
    /// Проиграть звук шага
    /// </summary>
    public void PlayStepSound()
    {
        if (_stepSource1 == null || _stepSource2 == null) return;

        // Random.value lies between 0 and 1, so each step source plays about half the time.
        if (Random.value > 0.5f)
        {
            _stepSource1.Play();
            return;
        }
        
        _stepSource2.Play();
    }

    /// <summary>
    /// Проиграть звук прыжка игрока
    /// </summary>
    public void PlayJumpSound()
    {
        // The first source plays about 34% of the time; the rest is split by a second roll, giving
        // about 33% each to the other two.
        if (Random.value > 0.66f)
        {
            _jumpSoundSource1.Play();
            return;
        }

        // A second independent roll, so source two gets about 0.66 times 0.5, roughly a third.
        if (Random.value > 0.5f)
        {
            _jumpSoundSource2.Play();
            return;
        }
        
        _jumpSoundSource3.Play();
    }
    
    /// <summary>
    /// Проиграть звук урона
    /// </summary>
    public void PlayHitSound()
    {
        if (Random.value > 0.66f)
        {
            _hitSoundSource1.Play();
            return;
        }

        if (Random.value > 0.5f)
        {
            _hitSoundSource2.Play();
            return;
        }

        _hitSoundSource3.Play();
    }
}
