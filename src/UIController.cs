/*
 * Drives the pause, end-game and score canvases and wires their buttons to GameManager. Start
 * stores the instance in the static current and binds the four button listeners, so every button
 * reference must be assigned in the scene. Resume hides the pause menu, then toggles pause in
 * GameManager. Restart reloads the active scene by its build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;


public class UIController : MonoBehaviour
{

    public static UIController current;

    public GameObject pauseMenuCanvas;
    public GameObject endGameCanvas;
    public GameObject scoreCanvas;

    #region SceneVariables
    public Button _pauseMenuExitButton;

    public Button _pauseMenuResumeButton;

    public Button _endGameMenuExitButton;

    public Button _endGameMenuRestartButton;

    public TextMeshProUGUI endScoreText;

    public TextMeshProUGUI gameScoreText;

    #endregion SceneVariables

    void Start(){
        current = this;
        BindListeners();
    }

    private void BindListeners()
    {
        _pauseMenuExitButton.onClick.AddListener(PauseMenuExitButtonClicked);
        _pauseMenuResumeButton.onClick.AddListener(PauseMenuResumeButtonClicked);
        _endGameMenuExitButton.onClick.AddListener(EndMenuExitButtonClicked);
        _endGameMenuRestartButton.onClick.AddListener(EndMenuRestartButtonClicked);
    }
    
    void Update(){
        
    }

    private void PauseMenuExitButtonClicked()
    {
        GameManager.Current.ExitGame();
    }

    private void PauseMenuResumeButtonClicked()
    {
        HidePauseMenu();
        GameManager.Current.TogglePause();
    }

    private void EndMenuExitButtonClicked()
    {
        GameManager.Current.ExitGame();
    }

    private void EndMenuRestartButtonClicked()
    {
        // Reloading the scene rebuilds its objects, but static fields such as Package.BaseSpeed
        // keep their values.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void UpdateScore(int score)
    {
        gameScoreText.text = score.ToString();
    }

    
    public void ShowEndGameMenu(int score)
    {
        // The pause menu is closed first so the two menus never show together. The score canvas is
        // hidden because endScoreText now carries the score.
        if (pauseMenuCanvas.activeInHierarchy){
            HidePauseMenu();
        }
        endGameCanvas.SetActive(true);
        scoreCanvas.SetActive(false);
        endScoreText.text = "Score: " + score.ToString();
    }

    public void HideEndGameMenu()
    {
        endGameCanvas.SetActive(false);
    }
    public void ShowPauseMenu(){
        pauseMenuCanvas.SetActive(true);
    }
    public void HidePauseMenu(){
        pauseMenuCanvas.SetActive(false);
    }
}
