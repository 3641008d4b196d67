using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	public class StartTests
	{
		[Fact]
		public void SplashLoadsTheStreet()
		{
			Play.Start("Splash");
			Host.Run(3.5f);
			Assert.StartsWith("scene: MainStreet", Host.Describe());
		}
	}
}
