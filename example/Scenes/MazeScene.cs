namespace KidsApp.Example
{
	/// <summary>The Maze scene.</summary>
	public static class MazeScene
	{
		public static void Build()
		{
			Rig.Build();
		}
	}
}
