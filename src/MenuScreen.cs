/*
 * Pause menu: Escape freezes time and shows this canvas; StartGame resumes time, shows the main
 * canvas and hides this one; the other buttons reload the main scene or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuScreen : MonoBehaviour
{
    public GameObject mainCanvas;
    public void StartGame()
    {
        Time.timeScale = 1;
        mainCanvas.SetActive(true);
        GetComponent<Canvas>().enabled = false;
    }

    public void RestartGame()
    {
        SceneManager.LoadScene("main");
    }
    public void QuitGame()
    {
        Application.Quit();
    }

    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Time.timeScale = 0;
            GetComponent<Canvas>().enabled = true;
        }
    }
}
