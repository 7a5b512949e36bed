/*
 * Spawns poison projectiles every _reloadTime seconds at a random x between two markers, at the
 * start marker's height, rotated -90 degrees on z, with speed 10 given through their Bullet
 * component. Each spawned object is kept in a list so that the player's death, heard through the
 * HealthSystem OnDead event, can destroy them all at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonGenerator : MonoBehaviour
{
    [SerializeField]
    private float _reloadTime;

    [SerializeField]
    private GameObject _poisonPrefab;

    [SerializeField]
    private Transform _playerTransform;

    [SerializeField]
    private Transform _startTransform;

    [SerializeField]
    private Transform _endTransform;

    /// <summary>
    /// Can hold entries already destroyed elsewhere; ClearAllPoisons skips those.
    /// </summary>
    private List<GameObject> poisons = new List<GameObject>();

    private bool _isSpawnAllowed = true;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(SpawnPoison());
        // The player object must carry a HealthSystem for this subscription.
        _playerTransform.gameObject.GetComponent<HealthSystem>().OnDead.AddListener(HandleDead);
    }

    private void HandleDead()
    {
        ClearAllPoisons();
    }

    private IEnumerator SpawnPoison()
    {
        while (_isSpawnAllowed)
        {
            Vector3 position = new Vector3(Random.Range(_startTransform.position.x, _endTransform.position.x), _startTransform.position.y, 0);
            GameObject poisonObject = Instantiate(_poisonPrefab, position, Quaternion.Euler(0, 0, -90));
            Bullet bullet = poisonObject.GetComponent<Bullet>();
            poisons.Add(poisonObject);
            bullet.SetSpeed(10);

            // The first poison appears immediately; the wait comes after each spawn.
            yield return new WaitForSeconds(_reloadTime);
        }
    }

   public void ClearAllPoisons()
    {
        foreach (GameObject poison in poisons)
        {
            if (poison != null)
            {
                Destroy(poison);
            }
        }

        // Clearing also drops references to objects destroyed elsewhere. The spawning coroutine
        // keeps running.
        poisons.Clear();
    }
}
