/*
 * Mirrors a HealthSystem on the HUD. Start subscribes to OnHealthChange and draws the first
 * sprite, and each later change refreshes both the sprite and the number text, which Start itself
 * does not write. At 1 HP the bar image pulses between white and red until a change to another
 * value stops the pulse and resets the color. OnDestroy removes the listener.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HealthSprite : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private HealthSystem _healthSystem;
    [SerializeField] private Image _spriteRenderer;
    [SerializeField] private Image _hpBarImage;
    
    [SerializeField] private TextMeshProUGUI _text;
    
    [Header("Спрайты для каждого состояния")]
    [SerializeField] private Sprite _hp4Sprite;
    [SerializeField] private Sprite _hp3Sprite;
    [SerializeField] private Sprite _hp2Sprite;
    [SerializeField] private Sprite _hp1Sprite;
    [SerializeField] private Sprite _hp0Sprite;

    private Coroutine _lowHealthAnim;
    
    private void Start()
    {
        _healthSystem.OnHealthChange.AddListener(OnHealthChanged);
        UpdateSprite();
    }

    private void OnHealthChanged(float currentHP)
    {
        UpdateSprite();
        UpdateText();
    }

    private void UpdateText()
    {
        _text.text = _healthSystem.GetCurrentHP().ToString();
    }

    private void UpdateSprite()
    {
        Sprite newSprite;

        // HP 4 down to 0 each pick their own sprite; any other value, such as 5, falls back to the
        // 4 sprite.
        switch (_healthSystem.GetCurrentHP())
        {
            case 4:
                newSprite = _hp4Sprite;
                break;
            case 3:
                newSprite = _hp3Sprite;
                break;
            case 2:
                newSprite = _hp2Sprite;
                break;
            case 1:
                newSprite = _hp1Sprite;
                break;
            case 0:
                newSprite = _hp0Sprite;
                break;
            default:
                newSprite = _hp4Sprite;
                break;
        }

        _spriteRenderer.sprite = newSprite;
        if (_healthSystem.GetCurrentHP() == 1)
        {
            // The pulse runs until UpdateSprite sees another value and stops it below.
            _lowHealthAnim = StartCoroutine(LowHealthAnim());
        }
        else
        {
            if (_lowHealthAnim != null)
            {
                StopCoroutine(_lowHealthAnim);
                _hpBarImage.color = Color.white;
            }
        }
    }

    private void OnDestroy()
    {
        _healthSystem.OnHealthChange.RemoveListener(OnHealthChanged);
    }
    
    private System.Collections.IEnumerator LowHealthAnim()
    {
        float duration = 0.5f;

        // Each cycle is 0.5 seconds white to red, 0.5 seconds red to white, then 0.2 seconds on
        // white, about 1.2 seconds in all; each phase ends by setting its exact end color.
        while (true)
        {
            // Фаза 1: белый → красный
            float time = 0;
            Color startColor = Color.white;
            Color endColor = Color.red;

            while (time < duration)
            {
                time += Time.deltaTime;
                _hpBarImage.color =
                    Color.Lerp(startColor, endColor, time / duration);
                yield return null;
            }

            _hpBarImage.color = endColor;

            // Фаза 2: красный → белый
            time = 0;
            startColor = Color.red;
            endColor = Color.white;

            while (time < duration)
            {
                time += Time.deltaTime;
                _hpBarImage.color =
                    Color.Lerp(startColor, endColor, time / duration);
                yield return null;
            }

            _hpBarImage.color = endColor;

            yield return new WaitForSeconds(0.2f);
        }
    }
    
}
