namespace KidsApp.Example
{
	/// <summary>The Home scene.</summary>
	public static class HomeScene
	{
		public static void Build()
		{
			Rig.Build();
		}
	}
}
