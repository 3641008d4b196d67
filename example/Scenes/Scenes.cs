using UnityEngine;

namespace KidsApp.Example
{
	/// <summary>The game's scenes, in build order, as the host's build settings list them.</summary>
	public static class Scenes
	{
		public static void Register()
		{
			Host.RegisterScene("Splash", SplashScene.Build);
			Host.RegisterScene("MainStreet", MainStreetScene.Build);
			Host.RegisterScene("ClothStore", ClothStoreScene.Build);
			Host.RegisterScene("Grocery", GroceryScene.Build);
			Host.RegisterScene("Home", HomeScene.Build);
			Host.RegisterScene("Maze", MazeScene.Build);
			Host.RegisterScene("Mosque", MosqueScene.Build);
			Host.RegisterScene("GemRoom", GemRoomScene.Build);
		}
	}
}
