/*
 * Shows a prompt while a Player-tagged object is inside its trigger. When an interact press
 * reaches it through PlayerController.OnInteract, it plays a sound, hides the prompt, takes
 * control from the player and starts the ending cutscene through CutsceneManager. _isTransitioning
 * makes this happen only once.
 */
using System.Collections;
using UnityEngine;

public class SpecialInteract : MonoBehaviour
//концовка
{
    [SerializeField]
    private GameObject _interactUI;

    [SerializeField]
    private AudioSource _specialSound;

    [Header("Настройки перехода")]
    [SerializeField]
    private string _nextSceneName = "";

    [SerializeField]
    private float _delayBeforeFade = 1f;

    private bool _playerInRange = false;
    private bool _isTransitioning = false;

    private void Start()
    {
        _interactUI.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInRange = true;
            _interactUI.SetActive(true);

        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInRange = false;
            _interactUI.SetActive(false);  // Скрываем UI
        }
    }

    public void Interact(PlayerController player)
    {
        // PlayerController finds this object with a circle scan, and _playerInRange adds a second
        // requirement: the player must also be inside the trigger.
        if (_playerInRange && _isTransitioning == false)
        {
            _isTransitioning = true;
            _specialSound.Play();
            _interactUI.SetActive(false);

            // Control is not handed back here.
            player.ChangeControl(false);
            CutsceneManager.Instance.PlayEndSimpleCutscene();
        }
    }

    private IEnumerator DelayedFade(PlayerController player)
    {
        yield return new WaitForSeconds(_delayBeforeFade);

        if (SceneFader.Instance != null)
        {
            SceneFader.Instance.FadeToScene(_nextSceneName);
        }
    }
}
