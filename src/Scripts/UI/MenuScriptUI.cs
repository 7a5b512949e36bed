/*
 * Main menu handlers for switching to settings, showing a volume-like value as a percentage,
 * starting the game and quitting.
 */
using TMPro;
using UnityEngine;

public class MenuScriptUI : MonoBehaviour
{
    [SerializeField] private GameObject _frontMenu;
    [SerializeField] private GameObject _settingsMenu;
    [SerializeField] private TMP_Text _tmpOverall;

    public void ChangeSettingsMenu()
    {
        // Each panel is flipped independently, so the swap works when exactly one of them is
        // active.
        _settingsMenu.SetActive(!_settingsMenu.activeInHierarchy);
        _frontMenu.SetActive(!_frontMenu.activeInHierarchy);
    }

    public void UpdateValueUI(float value)
    {
        // A 0 to 1 value is shown as a whole percent: 0.756 becomes "76".
        _tmpOverall.text = Mathf.RoundToInt(value * 100f).ToString();
    }

    public void StartGame()
    {
        // The scene has to be in the build settings to load by name.
        UnityEngine.SceneManagement.SceneManager.LoadScene("IntroducingLevel");
    }
    
    public void Exit()
    {
        Application.Quit();
    }
}
