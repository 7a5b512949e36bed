/*
 * Fires bullets endlessly from an offset near a start point: each cycle plays a warning clip at
 * the player, waits, spawns a bullet, plays a shot clip, then waits out the reload. Spawned
 * bullets are kept in a list so that the player's death, reported through the health system's
 * event, destroys all of them at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletGenerator : MonoBehaviour
{
    [Header("Настройки спавна")]
    [SerializeField] private float _reloadTime; //время спавна
    [SerializeField] private float _warningDuration = 1f; //время до спавна с момента издания звука
    [SerializeField] private GameObject _bulletPrefab; //префаб пули
    [SerializeField] private Transform _playerTransform; //позиция игрока
    [SerializeField] private Transform _startTransform; //позиция генератора пуль

    [Header("Звуки")]
    [SerializeField] private AudioClip _warningSound;
    [SerializeField] private AudioClip _shootSound;

    float _offsetY;
    /// <summary>
    /// Fixed horizontal shift; a bullet spawns this far to the left of the start point.
    /// </summary>
    float _offsetX = 26;
    private List<GameObject> bullets = new List<GameObject>();
    private bool _isSpawnAllowed = true;

    private void Start()
    {
        StartCoroutine(SpawnCycle());

        if (_playerTransform != null)
        {
            _playerTransform.gameObject.GetComponent<HealthSystem>().OnDead.AddListener(HandleDead);
        }
    }

    private void HandleDead()
    {
        ClearAllBullets();
    }

    private IEnumerator SpawnCycle()
    {
        while (_isSpawnAllowed)
        {
            // Предварительное предупреждение
            if (_warningSound != null)
            {
                AudioSource.PlayClipAtPoint(_warningSound, _playerTransform.position);
            }

            // Ждем предупреждение
            yield return new WaitForSeconds(_warningDuration);

            // Спавн пули
            FireBullet();

            // Звук выстрела
            if (_shootSound != null)
            {
                AudioSource.PlayClipAtPoint(_shootSound, _playerTransform.position);
            }

            // Основная перезарядка
            yield return new WaitForSeconds(_reloadTime);
        }
    }

    void FireBullet()
    {
        // Рассчитываем позицию с учетом смещений
        _offsetY = Random.Range(-2f, 2f);
        // Each bullet gets a fresh vertical offset within two units either way, e.g. a start at
        // (30, 1) with offset -1.5 gives a spawn at (4, -0.5).
        Vector3 spawnPos = new Vector3(
            _startTransform.position.x - _offsetX,
            _startTransform.position.y + _offsetY,
            0f
        );

        // Создаем пулю нужной скорости
        GameObject bullet = Instantiate(_bulletPrefab,spawnPos, Quaternion.identity);
        Bullet bulletComponent = bullet.GetComponent<Bullet>();
        if (bulletComponent != null)
        {
            // The prefab's serialized speed is overridden here, so each spawned bullet that has a
            // Bullet component moves at 20 units per second.
            bulletComponent.SetSpeed(20f);
        }

        bullets.Add(bullet);
    }

    public void ClearAllBullets()
    {
        foreach (GameObject bullet in bullets)
        {
            // Entries already destroyed elsewhere compare equal to null in Unity and are skipped.
            if (bullet != null)
            {
                Destroy(bullet);
            }
        }
        bullets.Clear();
    }
}
