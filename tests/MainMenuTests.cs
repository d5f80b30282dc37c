/*
 * Loads the main menu, starts a game through it and checks that the lander spawns about 50 above
 * the terrain at its x. It then reloads the menu to check that its exit button sets the host's
 * quit flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void playLoadsTheGameWithTheLanderAboveTheGroundAndExitQuits()
    {
        Play.load("MainMenu");
        Host.Step();
        MainMenuControl menu = Play.get<MainMenuControl>("MainMenu");

        menu.openGameScene();
        Host.Step();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Host.Step();
        Transform lander = Play.find("Lander");
        float ground = Play.get<TerrainGenerator>("Terrain").getHeight(lander.position.x);
        Assert.InRange(lander.position.y - ground, 49.5f, 50.5f);

        Play.load("MainMenu");
        Host.Step();
        Assert.False(Host.quit);
        Play.get<MainMenuControl>("MainMenu").exitGame();
        Assert.True(Host.quit);
    }
}
