/*
 * Starts the program through the loading scene and checks the main menu's widgets, its star and
 * population lines and its music. Tapping Play must then reach level 1.
 */
using Xunit;

namespace Tests;

// The program starts through the loading scene into the main menu.
public class MenuTests
{
    [Fact]
    public void StartShowsTheMainMenu()
    {
        Game.Start();
        var menu = MenuUI.self;
        var screen = Game.Printed("screen");

        Assert.True(Game.Shown(menu.totalStarsWidget) && Game.Shown(menu.playButton) && Game.Shown(menu.shopButton));
        Assert.True(Game.Shown(menu.settingsButton) && Game.Shown(menu.logo));
        Assert.Contains("TotalStars: 0", screen);
        // The population line is compared with GameManager's own total, not a fixed number.
        Assert.Contains("CityPopulation: " + GameManager.GetTotalCityPopulation(), screen);
        Assert.Contains(Game.Output, l => l == "♪ menu-music");
        Assert.False(Game.Shown(GameplayUI.self.currentLevelAnim));

        Assert.Contains("CurrentLevel: LvL 1", Game.Printed("tap PlayButton", "wait 2", "screen"));
    }
}
