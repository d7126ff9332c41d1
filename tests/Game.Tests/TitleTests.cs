/*
 * Registers a Title and a MainMenu level, checks the title draws its tap prompt, and expects a
 * click at screen centre to load MainMenu and remove the title object.
 */
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void ClickOnTitleLoadsMainMenu()
    {
        Host.AddLevel("Title", () => Make("Title", Vector3.zero, typeof(Camera), typeof(TitleScreen)));
        Host.AddLevel("MainMenu", () => new GameObject("Menu"));
        Host.LoadFirstLevel();

        Host.Step(5);
        Assert.Equal("Title", Application.loadedLevelName);
        Assert.Contains(Host.Gui, r => r.Text == "Tap to Start");

        Click(640, 360);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Null(GameObject.Find("Title"));
    }
}
