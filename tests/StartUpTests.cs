/*
 * Checks in the host process that the splash scene shows first and the main menu appears only
 * after a wait.
 */
using Xunit;

public class StartUpTests
{
	[Fact]
	public void SplashGoesOnToTheMainMenuPageOnlyAfterItsDelay()
	{
		string[] pages = MenuTests.Shown(Start.Run("show; wait 3; show"));
		Assert.Contains("scene: Splash (0)", pages[0]);
		Assert.Contains("scene: Menu (1)", pages[1]);
		Assert.Contains("[btnSinglePlayer]", pages[1]);
		Assert.DoesNotContain("[btnQuickGame]", pages[1]);
	}
}
