/*
 * Lets the player hide inside a spot: a trigger shows a prompt above the spot while the player is
 * near, TryHide moves the player in and takes away control, and ReleasePlayer gives control back.
 * One hider at a time is allowed, tracked by an occupied flag and the stored PlayerController.
 * While someone hides, their sprite is turned off and an optional door object is shown.
 */
using UnityEngine;
using UnityEngine.Events;
public class HidingSpot : MonoBehaviour
{
    [Header("Настройки укрытия")]
    [SerializeField] private Transform _hidePosition;
    [Header("UI Подсказки")]
    [SerializeField] private GameObject _hidePromptUI;
    [Header("Визуал укрытия")]
    [SerializeField] private GameObject _doorVisual;
    [SerializeField] private float _promptOffsetY = 1.5f;
    [SerializeField] private bool _closeDoorOnHide = true;
    
    [Header("События")]
    public UnityEvent OnPlayerEnter;
    public UnityEvent OnPlayerExit;
    
    private PlayerController _currentHider;
    private bool _isOccupied = false;
    private bool _isPlayerNearby = false;

    void Awake()
    {
        // Если позиция укрытия не задана - используем собственную позицию
        if (_hidePosition == null)
            _hidePosition = transform;
            
        // Находим UI если не задано
        if (_hidePromptUI == null)
            _hidePromptUI = GameObject.Find("HidePrompt");

        // Изначально скрываем подсказку
        if (_hidePromptUI != null)
            _hidePromptUI.SetActive(false);
    }

    void Update()
    {
        if (_isPlayerNearby && _hidePromptUI != null && _hidePromptUI.activeSelf)
        {
            // With the default offset of 1.5, the prompt sits 1.5 units above the spot's pivot.
            Vector3 targetPosition = transform.position + Vector3.up * _promptOffsetY;
            _hidePromptUI.transform.position = targetPosition;
        }
    }

    // Обработка входа
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _isPlayerNearby = true;
            ShowPrompt();
        }
    }

    // Обработка выхода
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _isPlayerNearby = false;
            HidePrompt();
        }
    }

    private void ShowPrompt()
    {
        // No prompt is shown while the spot is taken.
        if (_hidePromptUI != null && !_isOccupied)
            _hidePromptUI.SetActive(true);
    }

    private void HidePrompt()
    {
        if (_hidePromptUI != null)
            _hidePromptUI.SetActive(false);
    }

    public bool TryHide(PlayerController player)
    {
        if (_isOccupied) return false;

        // The hider is stored before ToggleVisuals, which reads it to hide that player's sprite.
        _currentHider = player;
        _isOccupied = true;
        HidePrompt();

        // Прячем игрока
        player.transform.position = _hidePosition.position;
        player.ChangeControl(false);
        player.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;

        ToggleVisuals(true);
        
        OnPlayerEnter?.Invoke();
        Debug.Log("Игрок спрятался!");
        return true;
    }

    public void ReleasePlayer()
    {
        if (_currentHider == null) return;

        _currentHider.ChangeControl(true);
        // Visuals are restored before the hider is cleared, since ToggleVisuals needs it to
        // re-enable the sprite.
        ToggleVisuals(false);
        
        OnPlayerExit?.Invoke();
        Debug.Log("Игрок вышел из укрытия!");

        _currentHider = null;
        _isOccupied = false;
        
        // Если игрок рядом - показываем подсказку
        if (_isPlayerNearby) ShowPrompt();
    }

    private void ToggleVisuals(bool isHiding)
    {
        // Визуализация игрока (например, скрыть его)
        if (_currentHider != null)
        {
            SpriteRenderer playerRenderer = _currentHider.GetComponent<SpriteRenderer>();
            if (playerRenderer) playerRenderer.enabled = !isHiding;
        }
        
        // Визуализация двери, если нужно
        if (_doorVisual != null && _closeDoorOnHide)
            _doorVisual.SetActive(isHiding);
    }
    
    public bool IsOccupied() => _isOccupied;
}
