/*
 * Shows the length and lives counters from Player and opens or closes the game-over and pause
 * overlays. It also routes Play Again back into Player.ResetScene and leaves for the main menu
 * scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{
    public Player player;
    public TMP_Text lengthScore;
    public TMP_Text livesCounter;
    public GameObject gameOverLayover;
    public GameObject pauseLayover;
    private void Start()
    {
        
        // The fixed 2 matches the length Player reaches in its own Start.
        lengthScore.text = "Length: 2";
        livesCounter.text = "Lives: " + player.lives.ToString();


    }
    public void UpdateLength()
    {
        lengthScore.text = "Length: " + player.BodyLength.ToString();
    }

    public void UpdateLives()
    {
        livesCounter.text = "Lives: " + player.lives.ToString();

    }

    public void UpdateUI()
    {
        UpdateLives();
        UpdateLength();
    }

    public void DisplayGameOver() {

        gameOverLayover.SetActive(true);

    }

    public void PlayAgain()
    {
        player.ResetScene();
    }

    public void Pause()
    {
        pauseLayover.SetActive(true);
        // A timeScale of 0 freezes Time.deltaTime and scaled WaitForSeconds, so the worm's slides
        // and the cutout loop halt until Unpause restores 1.
        Time.timeScale = 0;


    }

    public void Unpause()
    {
        pauseLayover.SetActive(false);
        Time.timeScale = 1;
    }

    public void ExitToMenu()
    {

        SceneManager.LoadScene("MainMenu");
        // The scale is reset so the menu and later scenes do not start frozen after leaving from
        // the pause overlay.
        Time.timeScale = 1;


    }
}
