/*
 * Shows a checkpoint message by playing a sound, fading a canvas group in, holding it and fading
 * it out, all in one coroutine; Awake hides the group first.
 */
using System.Collections;
using UnityEngine;

public class CheckpointUI : MonoBehaviour
{
    [SerializeField] private CanvasGroup _uiGroup;
    [SerializeField] private float _fadeDuration = 0.5f;
    [SerializeField] private float _stayDuration = 2f;
    [SerializeField] private AudioSource _chekpointSource;

    private Vector2 _playLocation;

    private void Awake()
    {
        if (_uiGroup == null)
            _uiGroup = GetComponent<CanvasGroup>();

        if (_uiGroup != null)
            _uiGroup.alpha = 0f;
    }

    void Start()
    {
        _playLocation = GameObject.FindGameObjectWithTag("Player").transform.position;
    }

    public void ShowCheckpointMessage()
    {
        StartCoroutine(FadeCoroutine());
    }

    private IEnumerator FadeCoroutine()
    {
        _chekpointSource.Play();
        yield return Fade(0f, 1f, _fadeDuration);

        yield return new WaitForSeconds(_stayDuration);

        yield return Fade(1f, 0f, _fadeDuration);
    }

    private IEnumerator Fade(float start, float end, float duration)
    {
        float time = 0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            // Alpha follows elapsed time over duration; with duration 0.5 at 60 frames per second,
            // about 30 steps reach the target.
            _uiGroup.alpha = Mathf.Lerp(start, end, time / duration);
            yield return null;
        }

        // Setting the end value exactly also covers a zero duration, where the loop never runs.
        _uiGroup.alpha = end;
    }
}
