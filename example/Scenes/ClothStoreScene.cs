namespace KidsApp.Example
{
	/// <summary>The ClothStore scene.</summary>
	public static class ClothStoreScene
	{
		public static void Build()
		{
			Rig.Build();
		}
	}
}
