/*
 * Drives the main menu. On Start it renames the game window through the Win32 FindWindow and
 * SetWindowText calls, then wires the start button to load scene 1 and the exit button to quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class MenuUIController : MonoBehaviour
{
    public Button startButton;
    public Button exitButton;

    /// <summary>
    /// user32.dll exists only on Windows.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool SetWindowText(System.IntPtr hwnd, string lpString);

    [DllImport("user32.dll")]
    public static extern System.IntPtr FindWindow(string className, string windowName);

    void Start()
    {
        //Window renaming
        System.IntPtr window = FindWindow(null, "New Unity Project");
        // If no window has that exact title, FindWindow returns a null handle and the rename has
        // no effect.
        SetWindowText(window, "Rebugify");

        startButton.onClick.AddListener(StartButtonClick);
        exitButton.onClick.AddListener(ExitButtonClick);
    }


    void Update()
    {
    }


    void StartButtonClick()
    {
        // Loads by build index, so the scene order in the build settings decides which scene
        // opens.
        SceneManager.LoadScene(1);
    }

    void ExitButtonClick()
    {
        ExitGame();
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
