/*
 * Runs the round loop while the player has lives. Each round returns the grid parent to its spawn,
 * builds a cutout whose path is as long as the worm, waits, slides the cutout to a fixed end
 * point, then drops it by 8 units. Early in the drop the player is reset, grown if the burger was
 * eaten, and the UI refreshed. Falls reported by FailTrigger cost at most one life per round
 * through the fallenIntoWater guard.
 */
using System.Collections;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public GameObject cutout;
    public int level = 1;
    public float moveDuration = 5f;
    public GridGenerator gridGenerator;
    public Player player;
    /// <summary>
    /// Local position where the cutout's slide ends, before the drop.
    /// </summary>
    Vector3 cutoutEndPosition = new Vector3(-2.46f, -0.287f, -0.709f);
    public float waitforuntildrop = 1f;
    public float cutoutmovewaittime = 3f;
    private Vector3 cutoutSpawn;
    public UIManager uiManager;
    public bool fallenIntoWater = false;
    private Coroutine cutoutLoop;

    private void Start()
    {
        // The grid parent's world position at start becomes the spawn. Each round moves the parent
        // back to it, and MoveCutout uses it as the start of the slide.
        cutoutSpawn = gridGenerator.gridParent.position;
        StartCutoutGeneration();
    }
    /// <summary>
    /// A new game ends the loop of the last one, if it still runs, and clears its fall guard.
    /// </summary>
    public void StartCutoutGeneration()
    {
        if (cutoutLoop != null) StopCoroutine(cutoutLoop);
        fallenIntoWater = false;
        cutoutLoop = StartCoroutine(CutoutLoop());
    }

    private IEnumerator CutoutLoop()
    {
        // Lives are checked once per round, so after the last life is lost the current round
        // finishes and then the loop ends. StartCutoutGeneration starts a new loop.
        while (player.lives >0 )
        {
            gridGenerator.gridParent.position = cutoutSpawn;
            gridGenerator.CreateCutout(player.BodyLength);

            yield return new WaitForSeconds(cutoutmovewaittime);
            yield return MoveCutout();
        }

    }

    private IEnumerator MoveCutout()
    {
        float elapsedTime = 0f;
        Vector3 startPosition = cutoutSpawn;
        // Longer worms get slower slides by log base 6 of length + 1. With moveDuration 5, length
        // 2 gives 5 + ln 3 / ln 6 ≈ 5.61 s, and length 5 gives exactly 6 s.
        float newMoveDuration = moveDuration + Mathf.Log(player.BodyLength + 1) / Mathf.Log(6);

        while (elapsedTime < newMoveDuration)
        {
            float t = elapsedTime / newMoveDuration;
            cutout.transform.localPosition = Vector3.Lerp(startPosition, cutoutEndPosition, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The last lerp frame stops short of t = 1, so the cutout is snapped to the exact end
        // point.
        cutout.transform.localPosition = cutoutEndPosition;


        yield return new WaitForSeconds(waitforuntildrop);

        elapsedTime = 0f;
        startPosition = cutout.transform.localPosition;
        bool reset = false;


        // The drop always lasts one second and moves 8 units down from wherever the slide ended.
        while (elapsedTime < 1f)
        {

            float t = elapsedTime / 1f;
            Vector3 dropDistance = new Vector3(0f, -8, 0f);
            Vector3 endPosition = startPosition + dropDistance;

            cutout.transform.localPosition = Vector3.Lerp(startPosition, endPosition, t);
            elapsedTime += Time.deltaTime;
            // The reset flag limits this block to the first drop frame, whose elapsed time is at
            // most 0.5. It rebuilds the worm at the start, adds a segment and a length point if
            // the burger was eaten, and clears fallenIntoWater so the next round can cost a life
            // again.
            if (elapsedTime <= 0.5 && !reset)
            {
                if (player.lives > 0)
                {
                    player.ResetPosition();
                    if (player.gotTheBurger)
                    {
                        player.AddBodyPart();
                        player.IncrementBodyLength();
                        player.gotTheBurger = false;
                    }
                    
                }
                uiManager.UpdateUI();
                fallenIntoWater = false;


                reset = true;
            }
            yield return null;
        }
        yield return new WaitForSeconds(1f);


    }

    /// <summary>
    /// Several trigger hits in one round cost a single life, because the flag stays set until the
    /// drop in MoveCutout clears it.
    /// </summary>
    public void HandleFailTrigger()
    {
        if (!fallenIntoWater)
        {
            fallenIntoWater = true;

            player.LoseALife();
        }
    }


}
