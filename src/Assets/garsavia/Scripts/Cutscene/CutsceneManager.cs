/*
 * Plays scripted scenes that take control away from the player, picked in Start by the active
 * scene's build index or started through the public Play methods. Each Run coroutine follows the
 * same frame. It hides the _UIelems, sets _isPlaying, and disables player input, the camera's
 * CameraController and the camera's child sprite. It then walks the player with MovePlayerTo and
 * shows dialogue with TypeText. Finally it moves the player to the checkpoint with TeleportPlayer
 * and restores input, camera and UI. _isPlaying is the shared lock that turns every Play method
 * into a no-op while a scene runs; the end sequence instead finishes by fading to another scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutsceneManager : MonoBehaviour
{
    [Header("Настройки")]
    [SerializeField] private float _typingSpeed = 0.05f;
    [Header("UI Элементы")]
    [SerializeField] private GameObject _dialoguePanel;
    /// <summary>
    /// Every Run coroutine hides these first and shows them again as its last step.
    /// </summary>
    [SerializeField] private GameObject[] _UIelems;
    [SerializeField] private TextMeshProUGUI _dialogueText;

    [Header("Звуки печатания")]
    [SerializeField] private AudioSource _typingSound;
    /// <summary>
    /// Played through _typingSound after the end-scene dialogue: index 0 first, then index 1 at
    /// reduced volume, so the array needs at least two clips.
    /// </summary>
    [SerializeField] private AudioClip[] _otherSounds;

    /// <summary>
    /// Walk target for the build index 1 and 2 scenes.
    /// </summary>
    [SerializeField] private GameObject _testPoint;
    /// <summary>
    /// Waypoints by index: the town scene reads entries 0 to 3, the last scene reads 0 and 1.
    /// </summary>
    [SerializeField] private GameObject[] _testPoints;

    /// <summary>
    /// Set at the start of a Run coroutine and cleared at its end; the Play methods return early
    /// while it is true.
    /// </summary>
    private bool _isPlaying = false;

    [SerializeField] private DialogueLine[] _dialogueLines;
    /// <summary>
    /// Dialogue shown by PlayEndSimpleCutscene rather than by Start.
    /// </summary>
    [SerializeField] private DialogueLine[] _secondaryDialogueLines;
    
    /// <summary>
    /// Activated partway through the build index 1 end scene; its position is also the spawn point
    /// for FireMissShots.
    /// </summary>
    [SerializeField] private GameObject _endSimpleCutsceneNPC;

    [SerializeField] private GameObject _bulletPrefab;
    /// <summary>
    /// Set by the first instance to wake; later copies destroy their own GameObject in Awake.
    /// </summary>
    public static CutsceneManager Instance { get; private set; }       // синглтон

    /// <summary>
    /// Candidate targets that FireMissShots picks from at random.
    /// </summary>
    [SerializeField] private GameObject[] _missPoints;
    /// <summary>
    /// Shot sound, played at the NPC's position once per bullet.
    /// </summary>
    [SerializeField] private AudioClip _endSource;

    [SerializeField] private ParticleSystem _particleSystem;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        // Build indices 1 to 4 each map to one intro scene, all fed _dialogueLines; any other
        // index starts nothing.
        switch (SceneManager.GetActiveScene().buildIndex)
        {
            case 1:
            {
                PlaySimpleCutscene(_dialogueLines, _testPoint.transform);
                break;
            }
            case 2:
            {
                PlayTrashCutscene(_dialogueLines, _testPoint.transform);
                break;
            }
            case 3:
            {
                PlayTownCutscene(_dialogueLines, _testPoints);
                break;
            }
            case 4:
            {
                PlayLastCutscene(_dialogueLines, _testPoints);
                break;
            }
        }
    }

    // Запуск кат-сцены
    public void PlaySimpleCutscene(DialogueLine[] lines, Transform targetDestination)
    {
        // StartCoroutine runs the coroutine up to its first yield before returning, so _isPlaying
        // is already true afterwards and a second call in the same frame is refused.
        if (_isPlaying) return;
        StartCoroutine(RunCutscene(lines, targetDestination));
    }

    public void PlayTrashCutscene(DialogueLine[] lines, Transform targetDestination)
    {
        if (_isPlaying) return;
        StartCoroutine(RunLevelTrashCutscene(lines, targetDestination));
    }

    public void PlayEndSimpleCutscene()
    {
        if (_isPlaying) return;
        StartCoroutine(RunEndSimpleCutscene(_secondaryDialogueLines));
    }

    public void PlayTownCutscene(DialogueLine[] lines, GameObject[] points)
    {
        if (_isPlaying) return;
        StartCoroutine(RunTownCutscene(lines, points));
    }
    
    public void PlayLastCutscene(DialogueLine[] lines, GameObject[] points)
    {
        if (_isPlaying) return;
        StartCoroutine(RunLastCutscene(lines, points));
    }


    // Основная логика выполнения кат-сцены


    private IEnumerator RunLastCutscene(DialogueLine[] lines, GameObject[] points)
    {
        foreach (var elem in _UIelems)
        {
            elem.SetActive(false);
        }

        _isPlaying = true;
        
        PlayerController player = FindObjectOfType<PlayerController>();
        player.ChangeControl(false);
        
        Camera mainCamera = Camera.main;
        // With the CameraController off, the camera stops following while the script moves the
        // player; the child sprite is hidden for the same span.
        mainCamera.GetComponent<CameraController>().enabled = false;
        mainCamera.GetComponentInChildren<SpriteRenderer>().enabled = false;
        
        Animator playerAnimator = player.GetComponent<Animator>();
        
        // isMoving is on only for the walk, and the yield returns after the full 1 second of
        // MovePlayerTo.
        playerAnimator.SetBool("isMoving", true);
        yield return StartCoroutine(MovePlayerTo(player.transform, points[0].transform.position, 1f));
        playerAnimator.SetBool("isMoving", false);
        
        _dialoguePanel.SetActive(true);
        
        foreach (var line in lines)
        {
            yield return StartCoroutine(TypeText(line.text));
            yield return new WaitForSeconds(line.waitTimeAfter);
        }
        _dialoguePanel.SetActive(false);
        
        playerAnimator.SetBool("isMoving", true);
        yield return StartCoroutine(MovePlayerTo(player.transform, points[1].transform.position, 2f));
        playerAnimator.SetBool("isMoving", false);
        playerAnimator.SetBool("isCrouching", false);
        
        // The player is moved to the checkpoint before control comes back, so play resumes there.
        TeleportPlayer();
        
        mainCamera.GetComponent<CameraController>().enabled = true;
        mainCamera.GetComponentInChildren<SpriteRenderer>().enabled = true;
        player.ChangeControl(true);
        
        _isPlaying = false;
        
        foreach (var elem in _UIelems)
        {
            elem.SetActive(true);
        }
    }

    /// <summary>
    /// Reads lines[0] to lines[3] and points[0] to points[3] directly, so both arrays need at least
    /// four entries.
    /// </summary>
    private IEnumerator RunTownCutscene(DialogueLine[] lines, GameObject[] points)
    {
        foreach (var elem in _UIelems)
        {
            elem.SetActive(false);
        }
        
        _isPlaying = true;
        
        PlayerController player = FindObjectOfType<PlayerController>();
        player.ChangeControl(false);
        
        Camera mainCamera = Camera.main;
        mainCamera.GetComponent<CameraController>().enabled = false;
        mainCamera.GetComponentInChildren<SpriteRenderer>().enabled = false;
        
        Animator playerAnimator = player.GetComponent<Animator>();
        
        _dialoguePanel.SetActive(true);
        
        playerAnimator.SetBool("isMoving", true);
        
        // Half animator speed plays the walk cycle slower during the 3 second walk to points[0].
        playerAnimator.speed = 0.5f;
        
        // Not yielded: the first line types while the player walks, and its waitTimeAfter only
        // begins once the walk ends.
        StartCoroutine(TypeText(lines[0].text));
        yield return StartCoroutine(MovePlayerTo(player.transform, points[0].transform.position, 3f));
        playerAnimator.SetBool("isMoving", false);
        yield return new WaitForSeconds(lines[0].waitTimeAfter);
        
        yield return StartCoroutine(TypeText(lines[1].text));
        yield return new WaitForSeconds(lines[1].waitTimeAfter);
        
        yield return StartCoroutine(TypeText(lines[2].text));
        yield return new WaitForSeconds(lines[2].waitTimeAfter);
        
        yield return StartCoroutine(TypeText(lines[3].text));
        yield return new WaitForSeconds(lines[3].waitTimeAfter);
        
        _dialoguePanel.SetActive(false);
        
        player.transform.rotation = Quaternion.Euler(0, 0, 0);
        
        // Faster animation for the quick 1 second run to points[1], after which the crouch flag is
        // set.
        playerAnimator.speed = 1.5f;
        playerAnimator.SetBool("isMoving", true);
        yield return StartCoroutine(MovePlayerTo(player.transform, points[1].transform.position, 1f));
        playerAnimator.SetBool("isMoving", false);
        playerAnimator.SetBool("isCrouching", true);
        
        // isMoving goes back on while isCrouching stays on, and animator speed returns to normal
        // for the 1.5 second pause.
        playerAnimator.SetBool("isMoving", true);
        playerAnimator.speed = 1f;
        yield return new WaitForSeconds(1.5f);

        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        // Zeroing the Rigidbody2D velocity before the jump to points[2] keeps leftover motion from
        // carrying the player away from that point.
        player.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
        player.transform.position = points[2].transform.position;
        player.transform.rotation = Quaternion.Euler(0, 0, 0);
        
        // Final 4 second walk to points[3]; the move and crouch flags are cleared only after it.
        yield return StartCoroutine(MovePlayerTo(player.transform, points[3].transform.position, 4f));
        playerAnimator.SetBool("isMoving", false);
        playerAnimator.SetBool("isCrouching", false);
        
        TeleportPlayer();
        
        mainCamera.GetComponent<CameraController>().enabled = true;
        mainCamera.GetComponentInChildren<SpriteRenderer>().enabled = true;
        player.ChangeControl(true);
        
        _isPlaying = false;
        
        foreach (var elem in _UIelems)
        {
            elem.SetActive(true);
        }
    }

    /// <summary>
    /// Waits 2 seconds before the dialogue, then walks the player to targetDestination and drives
    /// an Animator under this manager.
    /// </summary>
    private IEnumerator RunLevelTrashCutscene(DialogueLine[] lines, Transform targetDestination)
    {
        foreach (var elem in _UIelems)
        {
            elem.SetActive(false);
        }
        
        _isPlaying = true;
        
        PlayerController player = FindObjectOfType<PlayerController>();
        
        player.ChangeControl(false);
        
        Camera mainCamera = Camera.main;
        mainCamera.GetComponent<CameraController>().enabled = false;
        mainCamera.GetComponentInChildren<SpriteRenderer>().enabled = false;
        
        yield return new WaitForSeconds(2f);
        
        _dialoguePanel.SetActive(true);
        foreach (var line in lines)
        {
            yield return StartCoroutine(TypeText(line.text));
            yield return new WaitForSeconds(line.waitTimeAfter);
        }
        _dialoguePanel.SetActive(false);
        
        Animator playerAnimator = player.GetComponent<Animator>();
        playerAnimator.SetBool("isMoving", true);
        yield return StartCoroutine(MovePlayerTo(player.transform, targetDestination.position, 1f));
        playerAnimator.SetBool("isMoving", false);
        
        yield return new WaitForSeconds(0.5f);
        
        // GetComponentInChildren searches this manager's own GameObject and its children, so the
        // Animator must live there; it is turned to face forward and placed at the manager's x
        // with a fixed y.
        var animator = GetComponentInChildren<Animator>();
        animator.SetBool("timeToJerk", true);
        animator.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);

        animator.gameObject.transform.position = new Vector2(transform.position.x, -2.81f);
            
        // Looks up a scene object by the exact name Ded and plays its AudioSource.
        GameObject.Find("Ded").GetComponent<AudioSource>().Play();

        yield return new WaitForSeconds(3.5f);
        
        TeleportPlayer();
        
        // The true argument lets FindObjectOfType also find a BulletGenerator on an inactive
        // object; only the component is enabled, not its GameObject.
        FindObjectOfType<BulletGenerator>(true).enabled = true;
        
        mainCamera.GetComponent<CameraController>().enabled = true;
        mainCamera.GetComponentInChildren<SpriteRenderer>().enabled = true;
        
        player.ChangeControl(true);
        _isPlaying = false;
        
        foreach (var elem in _UIelems)
        {
            elem.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike the other scenes, this one shows dialogue before walking, and it tints the camera's
    /// child sprite black while the sprite is hidden, restoring white at the end.
    /// </summary>
    private IEnumerator RunCutscene(DialogueLine[] lines, Transform targetDestination)
    {
        foreach (var elem in _UIelems)
        {
            elem.SetActive(false);
        }
        
        _isPlaying = true;
        
        PlayerController player = FindObjectOfType<PlayerController>();
        
        player.ChangeControl(false);
        
        Camera mainCamera = Camera.main;

        mainCamera.GetComponent<CameraController>().enabled = false;
        mainCamera.GetComponentInChildren<SpriteRenderer>().color = Color.black;
        mainCamera.GetComponentInChildren<SpriteRenderer>().enabled = false;
        

        _dialoguePanel.SetActive(true);
        foreach (var line in lines)
        {
            yield return StartCoroutine(TypeText(line.text));
            yield return new WaitForSeconds(line.waitTimeAfter);
        }
        _dialoguePanel.SetActive(false);

        player.transform.rotation = Quaternion.Euler(0, 0, 0);
        
        Animator playerAnimator = player.GetComponent<Animator>();
        playerAnimator.SetBool("isMoving", true);
        // When targetDestination is null the walk is skipped and the player goes straight to the
        // checkpoint.
        if (targetDestination != null && player != null)
        {
            yield return StartCoroutine(MovePlayerTo(player.transform, targetDestination.position, 1f));
        }

        TeleportPlayer();

        
        FindObjectOfType<BulletGenerator>(true).enabled = true;

        mainCamera.GetComponentInChildren<SpriteRenderer>().enabled = true;
        mainCamera.GetComponent<CameraController>().enabled = true;
        mainCamera.GetComponentInChildren<SpriteRenderer>().color = Color.white;
        
        // isMoving is cleared only after the teleport, so the walk animation stays on through it.
        playerAnimator.SetBool("isMoving", false);
        player.ChangeControl(true);
        _isPlaying = false;
        foreach (var elem in _UIelems)
        {
            elem.SetActive(true);
        }
    }

    /// <summary>
    /// Only build indices 1 and 4 have a sequence; on any other index the coroutine ends at once.
    /// Neither branch clears _isPlaying or shows the UI again; both end by starting a scene fade,
    /// and until the scene changes every Play call is refused.
    /// </summary>
    private IEnumerator RunEndSimpleCutscene(DialogueLine[] lines)
    {
        switch (SceneManager.GetActiveScene().buildIndex)
        {
            case 1:
            {
                foreach (var elem in _UIelems)
                {
                    elem.SetActive(false);
                }
        
                _isPlaying = true;
        
                PlayerController player = FindObjectOfType<PlayerController>();
        
                player.ChangeControl(false);
                
                Animator playerAnimator = player.GetComponent<Animator>();
                playerAnimator.SetBool("isMoving", false);
                playerAnimator.SetBool("isCrouching", false);
                
                // flipX false makes the player sprite face its default direction before the lines
                // start.
                player.GetComponent<SpriteRenderer>().flipX = false;
                
                yield return new WaitForSeconds(2.5f);
                
                _dialoguePanel.SetActive(true);
                
                // A fixed line shown before the NPC appears, typed the same way as DialogueLine
                // text.
                yield return StartCoroutine(TypeText("Ага! Вот и устройство!"));
                
                yield return new WaitForSeconds(1.25f);
                
                _dialoguePanel.SetActive(false);
                
                _endSimpleCutsceneNPC.SetActive(true);
                _endSimpleCutsceneNPC.GetComponent<AudioSource>().Play();

                yield return new WaitForSeconds(1.5f);
                
                // Rotating the NPC 180 degrees around Y mirrors it horizontally before the
                // secondary lines.
                _endSimpleCutsceneNPC.transform.rotation = Quaternion.Euler(0, 180, 0);
                
                _dialoguePanel.SetActive(true);
                
                foreach (var line in lines)
                {
                    yield return StartCoroutine(TypeText(line.text));
                    yield return new WaitForSeconds(line.waitTimeAfter);
                }

                // The typing AudioSource is reused for the closing effects: its clip is replaced
                // here, and the 0.4 volume set below stays on the source afterwards.
                _typingSound.clip = _otherSounds[0];
                _typingSound.Play();

                yield return new WaitForSeconds(0.5f);
                
                SceneFader.Instance.FadeToScene("LevelScene");
                
                // Particles and the second sound start right after FadeToScene is called.
                _particleSystem.Play();
                _typingSound.clip = _otherSounds[1];
                _typingSound.volume = 0.4f;
                _typingSound.Play();

                _dialoguePanel.SetActive(false);
                break;
            }
            case 4:
            {
                foreach (var elem in _UIelems)
                {
                    elem.SetActive(false);
                }
        
                _isPlaying = true;
        
                PlayerController player = FindObjectOfType<PlayerController>();
        
                player.ChangeControl(false);
                
                Animator playerAnimator = player.GetComponent<Animator>();
                playerAnimator.SetBool("isMoving", false);
                playerAnimator.SetBool("isCrouching", false);
                
                player.GetComponent<SpriteRenderer>().flipX = false;
                
                yield return new WaitForSeconds(2.5f);
                
                _dialoguePanel.SetActive(true);

                // Started without yield, so the shots fire while the lines are typed, independent
                // of how long the dialogue takes.
                StartCoroutine(FireMissShots(_missPoints));
                
                foreach (var line in lines)
                {
                    yield return StartCoroutine(TypeText(line.text));
                    yield return new WaitForSeconds(line.waitTimeAfter);
                }

                _typingSound.clip = _otherSounds[0];
                _typingSound.Play();
                // Here the fade is requested before the 0.5 second wait, the reverse of the index
                // 1 branch.
                SceneFader.Instance.FadeToScene("SampleScene");
                yield return new WaitForSeconds(0.5f);
                
                _particleSystem.Play();
                _typingSound.clip = _otherSounds[1];
                _typingSound.volume = 0.4f;
                _typingSound.Play();
                _dialoguePanel.SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Returns at once when there is no NPC or no miss points. The origin is read once, so every
    /// bullet spawns where the NPC stood when the coroutine began.
    /// </summary>
    private IEnumerator FireMissShots(GameObject[] missPoints)
    {
        if (_endSimpleCutsceneNPC == null || missPoints == null || missPoints.Length == 0)
            yield break;

        Vector3 npcPos = _endSimpleCutsceneNPC.transform.position;

        int shotsCount = 12;               // сколько выстрелов за сцену
        float delayBetweenShots = 0.6f;    // интервал

        // 12 shots 0.6 seconds apart take about 7.2 seconds; Random.Range with int arguments
        // excludes the upper bound, so the index stays within the array.
        for (int i = 0; i < shotsCount; i++)
        {
            // случайная целевая точка
            GameObject miss = missPoints[UnityEngine.Random.Range(0, missPoints.Length)];
            // A null entry skips its shot and also the wait below, so the next shot is tried in
            // the same frame.
            if (miss == null) continue;

            Vector3 dir = (miss.transform.position - npcPos).normalized;

            // создаём пулю
            GameObject bulletObj = Instantiate(_bulletPrefab, npcPos, Quaternion.identity);
            
            // Atan2 turns the direction into a Z angle in degrees: a target straight above gives
            // 90, one straight left gives 180.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            bulletObj.transform.rotation = Quaternion.Euler(0f, 0f, angle);

            // A Bullet component receives speed 20; without one, a Rigidbody2D if present is given
            // velocity dir times 20 directly.
            Bullet bullet = bulletObj.GetComponent<Bullet>();
            if (bullet != null)
            {
                bullet.SetSpeed(20); 
            }
            else
            {
                Rigidbody2D rb = bulletObj.GetComponent<Rigidbody2D>();
                if (rb != null) rb.linearVelocity = dir * 20f;
            }
            
            AudioSource.PlayClipAtPoint(_endSource, _endSimpleCutsceneNPC.transform.position);

            yield return new WaitForSeconds(delayBetweenShots);
        }
    }
    
    /// <summary>
    /// Uses the first PlayerController and CheckpointController found; both must exist in the
    /// scene.
    /// </summary>
    private void TeleportPlayer()
    {
        PlayerController player = FindObjectOfType<PlayerController>();
        CheckpointController checkpoint = FindObjectOfType<CheckpointController>();
        
        player.transform.position = checkpoint.transform.position;
    }

    /// <summary>
    /// Clears the text, then appends one character every _typingSpeed seconds and restarts the
    /// typing sound on each; 20 characters at 0.05 seconds take about 1 second. Spaces count as
    /// characters and also play the sound.
    /// </summary>
    private IEnumerator TypeText(string text)
    {
        _dialogueText.text = "";
        
        foreach (char letter in text.ToCharArray())
        {
            _dialogueText.text += letter;
            
            // --- ВОСПРОИЗВОДИМ ЗВУК ---
            _typingSound.Play(); 
            
            yield return new WaitForSeconds(_typingSpeed);
        }
    }

    // --- АНИМАЦИЯ ДВИЖЕНИЯ ---
    IEnumerator MovePlayerTo(Transform playerTransform, Vector3 targetPos, float duration)
    {
        Vector3 startPos = playerTransform.position;
        float time = 0;

        // The sign of localScale.x sets facing: positive when the target is to the right, negative
        // otherwise, including a target straight above or below.
        if (targetPos.x > startPos.x)
        {
            playerTransform.localScale = new Vector3(Mathf.Abs(playerTransform.localScale.x), playerTransform.localScale.y, playerTransform.localScale.z);
        }
        else
        {
            playerTransform.localScale = new Vector3(-Mathf.Abs(playerTransform.localScale.x), playerTransform.localScale.y, playerTransform.localScale.z);
        }
        
        // Progress is time over duration: with duration 2, the player is halfway after 1 second.
        // Lerp clamps values above 1, and the last assignment snaps exactly to targetPos; a zero
        // duration skips the loop and snaps at once.
        while (time < duration)
        {
            time += Time.deltaTime;
            // Lerp плавно переходит от А к Б
            playerTransform.position = Vector3.Lerp(startPos, targetPos, time / duration);
            yield return null;
        }
        playerTransform.position = targetPos;
    }

    // --- АНИМАЦИЯ ИСЧЕЗНОВЕНИЯ (ФЕЙД) ---
    IEnumerator FadeOutSprite(SpriteRenderer sr, float duration)
    {
        // Keeps the sprite's RGB and lerps only alpha down to 0 over duration.
        Color startColor = sr.color;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0);

        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            sr.color = Color.Lerp(startColor, endColor, time / duration);
            yield return null;
        }
        sr.color = endColor; // Гарантируем полную прозрачность
    }
}
