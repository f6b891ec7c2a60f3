/*
 * Plays the game end to end through a harness. Game.Start builds the world, and Game.Command sends
 * keys, button names and window sizes. Game.Run and Engine.Frame move time forward. Each test then
 * reads the result back from scene objects: text labels, panels, the camera rect, and the worm,
 * hole and food cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Each job played as a player does, with keys, frames and buttons, on the example's own scenes.
/// The engine is one world, so the tests run one after another, each from a fresh world.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The expected strings such as "Length: 2  Lives: 3" rely on this two-space separator and on
    /// the order in which the labels are found.
    /// </summary>
    private static string Texts => string.Join("  ", Object.FindObjectsByType<TMP_Text>().Select(t => t.text));
    /// <summary>
    /// The tests read this transform's z to see the wall slide in and its local y to see it drop.
    /// </summary>
    private static Transform Wall => Object.FindFirstObjectByType<LevelManager>().cutout.transform;

    /// <summary>
    /// Single throws if no panel, or more than one, has this name, so a misnamed panel fails the
    /// test instead of reading as hidden.
    /// </summary>
    private static bool Visible(string panel) => Scenes.panels.Single(p => p.name == panel).activeSelf;

    /// <summary>
    /// Seed 5 cuts the first hole at (8, 0) and (8, 1), with the food at (8, 1).
    /// </summary>
    private static void Stage()
    {
        Game.Start();
        // The seed is set after Start and before the stage loads, so the hole cut on loading
        // always comes from seed 5.
        Random.InitState(5);
        Game.Command("GoToStage");
    }

    [Fact]
    public void MenuShowsCreditsAndLoadsEachScene()
    {
        Game.Start();
        Game.Command("OpenCredits");
        Assert.True(Visible("Credits"));
        Game.Command("CloseCredits");
        Assert.False(Visible("Credits"));
        Game.Command("GoToTutorial");
        Assert.Equal("Tutorial", SceneManager.activeScene);
        Game.Command("GoToStage");
        Assert.Equal("Stage", SceneManager.activeScene);
        Game.Command("esc");
        Game.Command("ExitToMenu");
        Assert.Equal("MainMenu", SceneManager.activeScene);

        bool quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed before the assert so it does not stay attached in the shared
        // world for later tests.
        Application.quitting += onQuit;
        Game.Command("Exit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void NextSlideHidesOnlyTheSlideBeforeIt()
    {
        Game.Start();
        Game.Command("GoToTutorial");
        // With three panels, NextSlide 0 and NextSlide 3 leave every panel shown, and NextSlide 1
        // hides only panel 0.
        Game.Command("NextSlide 0");
        Game.Command("NextSlide 3");
        Assert.Equal(new[] { true, true, true }, Scenes.panels.Select(p => p.activeSelf));
        Game.Command("NextSlide 1");
        Assert.Equal(new[] { false, true, true }, Scenes.panels.Select(p => p.activeSelf));
    }

    [Fact]
    public void WindowIsLetterboxedToSixteenByNine()
    {
        Game.Start();
        // 800 by 600 has an aspect of 1.333 against 1.778, so the view height is 1.333 / 1.778 =
        // 0.75 and its y is (1 - 0.75) / 2 = 0.125.
        Game.Command("window 800 600");
        Rect rect = Camera.allCameras.Single().rect;
        Assert.Equal((0, 0.125, 1, 0.75), (rect.x, Math.Round(rect.y, 4), rect.width, Math.Round(rect.height, 4)));
        // 2560 by 1080 is wider than 16:9, so the bars go to the sides: width 1.778 / 2.370 = 0.75
        // and x 0.125. The tuple below lists width, x, y, height.
        Game.Command("window 2560 1080");
        rect = Camera.allCameras.Single().rect;
        Assert.Equal((0.75, 0.125, 0, 1), (Math.Round(rect.width, 2), Math.Round(rect.x, 3), rect.y, rect.height));
    }

    [Fact]
    public void MusicStartsOnceAndPlaysOnThroughTheStage()
    {
        Game.Start();
        AudioManager music = Object.FindFirstObjectByType<AudioManager>();
        Game.Command("GoToStage");
        Game.Command("esc");
        Game.Command("ExitToMenu");
        // The instance found on the menu must still be the only one after the round trip, and it
        // must still be playing.
        Assert.Same(music, Object.FindObjectsByType<AudioManager>().Single());
        Assert.True(music.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void KeysStepTheWormAndItsOwnBodyBlocksIt()
    {
        Stage();
        // Game.Worm lists the head first. From the start at (6, 0), (5, 0), d moves the head to
        // (7, 0). Then a, which would turn back into the body, changes nothing.
        Game.Command("d");
        Assert.Equal(new[] { (7, 0), (6, 0) }, Game.Worm());
        Game.Command("a");
        Assert.Equal(new[] { (7, 0), (6, 0) }, Game.Worm());

        // A held D followed by W, given 0.6 s, takes the worm to (8, 0) and then up to (8, 1), the
        // food cell of seed 5.
        Engine.Press(KeyCode.D);
        Engine.Frame(Game.FrameLength);
        Engine.Press(KeyCode.W);
        Game.Run(0.6f);
        Assert.Equal(new[] { (8, 1), (8, 0) }, Game.Worm());
    }

    [Fact]
    public void CutoutIsAPathOfTheGivenLengthWithTheFoodAtItsEnd()
    {
        Stage();
        GridGenerator grid = Object.FindFirstObjectByType<GridGenerator>();
        // The list is fetched once, so the checks in the loop assume that CreateCutout refills
        // this same list.
        var path = (List<Vector2Int>)typeof(GridGenerator).GetField("path", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
        TextWriter console = Console.Out;
        var log = new StringWriter();
        // Console output is captured so the test can find the "restarting" message from the
        // 60-cell cutout.
        Console.SetOut(log);
        // A second cutout replaces the first; 60 cells meet dead ends and restart; 1 makes 2.
        foreach (int length in new[] { 5, 60, 1 })
        {
            grid.CreateCutout(length);
            Game.Run(Game.FrameLength);
            var cells = path.Select(cell => (cell.x, cell.y)).ToList();
            // A length of 1 gives two cells, the same as a length of 2.
            Assert.Equal(Math.Max(length, 2), cells.Count);
            // The path must start on row 0, in a column from 6 to 11.
            Assert.Equal((0, true), (cells[0].y, cells[0].x >= 6 && cells[0].x <= 11));
            // Each step between neighbouring cells has a Manhattan distance of exactly 1.
            Assert.All(cells.Zip(cells.Skip(1)), step => Assert.Equal(1, Math.Abs(step.First.x - step.Second.x) + Math.Abs(step.First.y - step.Second.y)));
            // Game.Hole lists its cells by row, then by column.
            Assert.Equal(cells.OrderBy(cell => cell.y).ThenBy(cell => cell.x), Game.Hole());
            Assert.Equal(289 - cells.Count, grid.gridParent.Count(tile => tile.CompareTag("Wall")));
            Assert.Equal(new[] { cells[^1] }, Game.FoodCell());
        }
        Console.SetOut(console);
        Assert.Contains("restarting", log.ToString());
    }

    [Fact]
    public void WallWaitsSlidesInAndDropsWithTheWormBackAtItsStart()
    {
        Stage();
        Game.Command("w");
        // After 2.5 s the wall is still waiting at z = 10. By 9 s it has slid into place with the
        // worm still in the hole.
        Game.Run(2.5f);
        Assert.Equal(10, Wall.position.z);
        Game.Run(6.5f);
        Assert.Equal(new Vector3(-2.46f, -0.287f, -0.709f), Wall.localPosition);
        Assert.Equal(new[] { (6, 1), (6, 0) }, Game.Worm());
        // 0.6 s later the wall has dropped and the worm is back at its start. Lives stay at 3
        // because the worm fit the hole.
        Game.Run(0.6f);
        Assert.True(Wall.localPosition.y < -1);
        Assert.Equal(new[] { (6, 0), (5, 0) }, Game.Worm());
        Assert.Equal("Length: 2  Lives: 3", Texts);
    }

    [Fact]
    public void FoodEatenAsTheWallArrivesGrowsTheWormAtTheDrop()
    {
        Stage();
        // The moves d, d, w take the head through (7, 0) and (8, 0) to the food at (8, 1).
        Game.Command("ddw");
        Assert.Equal(Game.FoodCell().Single(), Game.Worm()[0]);
        Game.Run(10);
        Assert.Empty(Game.FoodCell());
        Assert.Equal("Length: 3  Lives: 3", Texts);
        Assert.Equal(3, Game.Worm().Count);
    }

    [Fact]
    public void EachWallsFallCostsOneLifeUntilGameOverAndPlayAgain()
    {
        Stage();
        Game.Command("s");
        Assert.Equal("Length: 2  Lives: 2", Texts);
        // A second s before the next wall costs nothing. Only after the 12 s wait does s take
        // another life.
        Game.Command("s");
        Assert.Equal("Length: 2  Lives: 2", Texts);
        Game.Run(12);
        Game.Command("s");
        Assert.Equal("Length: 2  Lives: 1", Texts);
        // The last fall leaves the body under the burger, which it eats as the wall drops.
        Game.Run(11.4f);
        Game.Command("ddds");
        Assert.True(Visible("GameOver"));
        Game.Run(15);
        // Once the game is over, the wall holds its position for the next 12 s.
        Vector3 stopped = Wall.position;
        Game.Run(12);
        Assert.Equal(stopped, Wall.position);

        Game.Command("PlayAgain");
        Assert.Equal("Length: 2  Lives: 3", Texts);
        Assert.False(Visible("GameOver"));
        // PlayAgain resets the lives, hides GameOver and sends the wall back to its waiting point.
        Assert.Equal(10, Wall.position.z);

        // Game over again while the wall waits to slide: PlayAgain ends that wall's loop.
        Game.Command("s");
        Game.Run(12);
        // The burger eaten in the game lost grows no worm in the new one.
        Assert.Equal("Length: 2  Lives: 2", Texts);
        Game.Command("s");
        Game.Run(11.4f);
        Game.Command("s");
        Game.Command("PlayAgain");
        Game.Run(2.5f);
        // After PlayAgain the new wall waits at z = 10, and the next fall takes the lives from 3
        // to 2.
        Assert.Equal(10, Wall.position.z);
        Game.Command("s");
        Assert.Equal("Length: 2  Lives: 2", Texts);
    }

    [Fact]
    public void PauseHoldsTheWallUntilUnpauseAndExitRestoresTime()
    {
        Stage();
        Game.Run(4);
        Game.Command("esc");
        Assert.True(Visible("Pause"));
        // While paused, the wall's z stays the same over a second. After Unpause it moves closer
        // within 0.5 s.
        float z = Wall.position.z;
        Game.Run(1);
        Assert.Equal(z, Wall.position.z);
        Game.Command("Unpause");
        Game.Run(0.5f);
        Assert.True(Wall.position.z < z);
        Game.Command("esc");
        Game.Command("ExitToMenu");
        // Leaving for the menu from pause must set the time scale back to 1.
        Assert.Equal(("MainMenu", 1f), (SceneManager.activeScene, Time.timeScale));
    }

    [Fact]
    public void CameraRisesTowardTheClimbingWorm()
    {
        Stage();
        Game.Command("www");
        // The second of running gives the camera time to move toward the raised worm.
        Game.Run(1);
        // Head at row 3 and body at row 2: a mean height of 2.5 cells, and one above it.
        Assert.InRange(Object.FindFirstObjectByType<Camera>().transform.position.y, 1.5f, 2.5f * Scenes.Cell + 1);
    }
}
