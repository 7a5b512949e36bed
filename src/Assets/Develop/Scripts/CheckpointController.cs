/*
 * Moves the player back on falls and death: a trigger on this object deals one damage and
 * respawns, death restores health to 4 and respawns, and checkpoints report themselves so respawns
 * go to the latest one reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckpointController : MonoBehaviour
{
    [SerializeField]
    private List<Checkpoint> _checkpoints = new List<Checkpoint>();

    [Header("UI")]
    [SerializeField] private CheckpointUI _checkpointUI;
    [SerializeField] private Transform _player;
    [SerializeField] private AudioClip _fallSound;
    private Checkpoint _lastReached;
    private Vector2 _startPosition;

    void Start()
    {
        // The controller's own position at startup is the fallback spawn point when no checkpoint
        // has been reached.
        _startPosition = transform.position;

        _player.GetComponent<HealthSystem>().OnDead.AddListener(HandleDead);
    }

    void HandleDead()
    {
        Debug.Log($"{GetType()}: Мышь - все! 0 хп. Респавн!");

        this._player.GetComponent<HealthSystem>().SetCurrentHP(4);
        Debug.Log($"{GetType()}: Теперь ХП на макс! Перенос!");

        this.Respawn(0);
    }

    public void OnCheckpointReached(Checkpoint checkpoint)
    {
        _lastReached = checkpoint;

        if (_checkpointUI != null)
        {
            _checkpointUI.ShowCheckpointMessage();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log($"{GetType()}: Упали! Посылаю HealthSystem.TakeDamage(1f)!");
        // Any collider entering this trigger counts as a fall.
        _player.GetComponent<HealthSystem>().TakeDamage(1f);

        Debug.Log($"{GetType()}: Перенос!");
        this.Respawn(0);

        AudioSource.PlayClipAtPoint(_fallSound, _player.position);
    }

    public void Respawn(int type = 0)
    {
        Debug.Log($"{GetType()}: Перенос начат!");
        Vector2 position;
        // Type 0 prefers the last checkpoint reached; any other value goes to the start position.
        if (type == 0)
        {
            if (_lastReached == null)
                position = _startPosition;
            else
                position = _lastReached.transform.position;
        }
        else
        {
            position = _startPosition;
        }
        _player.position = position;
        // The camera is snapped straight to the player, including its z coordinate.
        Camera.main.transform.position = _player.position;
    }
}
