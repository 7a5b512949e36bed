/*
 * Keeps one instance reachable through the static Instance. It fades a CanvasGroup from
 * transparent to opaque over _fadeDuration seconds, then loads a scene by name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneFader : MonoBehaviour
{
    [SerializeField] private CanvasGroup _fadePanel;
    [SerializeField] private float _fadeDuration = 1f;

    public static SceneFader Instance { get; private set; }


    private void Awake()
    {
        // A second fader destroys its own object and leaves the first one as Instance.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        if (_fadePanel != null)
        {
            _fadePanel.alpha = 0f;
        }
    }

    public void FadeToScene(string sceneName)
    {
        StartCoroutine(FadeAndLoad(sceneName));
    }

    private IEnumerator FadeAndLoad(string sceneName)
    {
        float time = 0f;
        while (time < _fadeDuration)
        {
            time += Time.deltaTime;
            // Example: with a 1 s fade and 0.5 s elapsed, alpha is 0.5. Lerp clamps the overshoot
            // on the last frame.
            _fadePanel.alpha = Mathf.Lerp(0f, 1f, time / _fadeDuration);
            yield return null;
        }

        // Ensures full opacity even if the loop never ran, as with a zero duration.
        _fadePanel.alpha = 1f;
        SceneManager.LoadScene(sceneName);
    }
}
