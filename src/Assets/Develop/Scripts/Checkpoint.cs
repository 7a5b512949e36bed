/*
 * Notifies its controller once when any collider enters its trigger; ResetCheckpoint re-arms it so
 * the next entry notifies again.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [SerializeField] private CheckpointController _controller;

    private bool _isReached;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_isReached == false)
        {
            _isReached = true;
            _controller?.OnCheckpointReached(this);
        }
    }

    public void ResetCheckpoint()
    {
        _isReached = false;
    }
}
