/*
 * Moves the player to _tpLocation when Interact is called while the range flag is set, which
 * trigger enter and exit switch along with the prompt. Opening plays the sound, invokes OnDoorOpen
 * and hides the prompt.
 */
using UnityEngine;
using UnityEngine.Events;

public class Door : MonoBehaviour
{
    [SerializeField] private GameObject _interactUI;
    
    [SerializeField] private UnityEvent OnDoorOpen;
    /// <summary>
    /// Used as an absolute world position, not an offset from the door.
    /// </summary>
    [SerializeField] private Vector2 _tpLocation;

    [SerializeField] private AudioSource _doorOpenSound;

    private Vector2 _originLocation;
    
    private bool playerInRange = false;

    private void Start()
    {
        _interactUI.SetActive(false);
        _originLocation = transform.position;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        playerInRange = true;
        _interactUI.SetActive(true);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        playerInRange = false;
        _interactUI.SetActive(false);
    }

    public void Interact(PlayerController player)
    {
        if (playerInRange)
        {
            player.transform.position = _tpLocation;
            _doorOpenSound.Play();
            Debug.Log("Дверь открыта");
            OnDoorOpen?.Invoke();
            _interactUI.SetActive(false);
        }
    }


}
