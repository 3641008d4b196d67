using KidsApp.UI;

namespace KidsApp.Example
{
	/// <summary>The splash screen, which loads the street after its delay.</summary>
	public static class SplashScene
	{
		public static void Build()
		{
			Make.Sprite("SplashLogo");
			Make.Add<Splashscreen>("Splash");
		}
	}
}
