using Xunit;

public class StartUpTests
{
	[Fact]
	public void SplashGoesOnToTheMenuAfterItsDelay()
	{
		string output = Start.Run("show; wait 3; show");
		int menu = output.IndexOf("scene: Menu (1)");
		Assert.True(output.IndexOf("scene: Splash (0)") >= 0 && menu > output.IndexOf("scene: Splash (0)"), output);
	}
}
