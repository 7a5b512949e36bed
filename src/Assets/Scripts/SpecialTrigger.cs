/*
 * Reacts to a Player-tagged object entering its trigger: it plays a sound, removes the player's
 * control and, after _delayBeforeFade seconds, asks SceneFader to fade into _nextSceneName.
 * _isTransitioning stops repeated entries from starting this again.
 */
using System.Collections;
using UnityEngine;

public class SpecialTrigger : MonoBehaviour
//для EndLevel
{
    [SerializeField]
    private AudioSource _specialSound;

    [Header("Настройки перехода")]
    [SerializeField]
    private string _nextSceneName = "";

    [SerializeField]
    private float _delayBeforeFade = 1f;

    private bool _isTransitioning = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // The tagged collider's object must carry a PlayerController, since it is used without
            // a null check below.
            PlayerController player = other.GetComponent<PlayerController>();

            if (_isTransitioning == false)
            {
                _isTransitioning = true;
                _specialSound.Play();

                player.ChangeControl(false);
                StartCoroutine(DelayedFade(player));
            }
        }
    }

    private IEnumerator DelayedFade(PlayerController player)
    {
        yield return new WaitForSeconds(_delayBeforeFade);

        // With no SceneFader in the scene, the player stays without control and no scene loads.
        if (SceneFader.Instance != null)
        {
            SceneFader.Instance.FadeToScene(_nextSceneName);
        }
    }
}
