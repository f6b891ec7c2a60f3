/*
 * Handles the main menu buttons: it hides tutorial slides, switches scenes by name, toggles the
 * credits panel and quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{ 
    public GameObject[] slides;
    public GameObject Credits;

    /// <summary>
    /// Hides the slide before the given index, so num 1 hides slides[0]. A num of 0 or at least
    /// slides.Length is ignored, so the last slide is never hidden here.
    /// </summary>
    public void NextSlide(int num)
    {
        if (num > 0 && num < slides.Length)
        {
            slides[num-1].SetActive(false);
        }
    }

    public void GoToTutorial()
    {

        SceneManager.LoadScene("Tutorial");

    }


    public void GoToStage()
    {
        SceneManager.LoadScene("Stage");

    }

    public void OpenCredits()
    {
        Credits.SetActive(true);
    }

    public void CloseCredits()
    {
        Credits.SetActive(false);
    }

    public void Exit()
    {
        Application.Quit();

    }
}
