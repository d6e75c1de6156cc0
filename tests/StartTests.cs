/*
 * Checks that Play from Main makes level 0 current, hands it the scene's shared UIController, and
 * leaves its own camera inactive, so Camera.main is another camera.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void PlayFromTheMenuInstantiatesLevelZeroWithTheSharedUiAndCamera()
    {
        LevelController level = Game.ToLevel();
        Assert.Equal(0, GameManager.instance.currentLevel);
        Assert.Same(GameObject.Find("UI").GetComponent<UIController>(), level.ui);
        Assert.Equal("Main Camera", level.mainCamera.name);
        Assert.False(level.mainCamera.activeSelf);
        Assert.Equal("Camera", Camera.main.name);
    }
}
