/*
 * Makes a platform vanish a set time after its first collision and reappear later, using one
 * coroutine per cycle; the touched flag keeps further collisions from starting another cycle until
 * recovery ends.
 */
using UnityEngine;
using System.Collections;

public class BreakingPlatform : MonoBehaviour
{
    [Header("Настройки времени")]
    [SerializeField] private float _timeForBreak; //время до разрушения
    [SerializeField] private float _timeForRecovery; //время до воссоздания

    private bool _isTouched;
    private Collider2D _collider;
    private SpriteRenderer _sprite;

    private void Start()
    {
        _collider = GetComponent<Collider2D>();
        _sprite = GetComponent<SpriteRenderer>();
    }

    private IEnumerator BreakCoroutine()
    {
        yield return new WaitForSeconds(_timeForBreak);

        // Disabling the collider lets objects fall through, and the sprite is hidden with it.
        _collider.enabled = false;
        _sprite.enabled = false;

        yield return new WaitForSeconds(_timeForRecovery);

        _collider.enabled = true;
        _sprite.enabled = true;

        _isTouched = false;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (_isTouched == false)
        {
            _isTouched = true;
            StartCoroutine(BreakCoroutine());
        }
    }
}
