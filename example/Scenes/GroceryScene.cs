namespace KidsApp.Example
{
	/// <summary>The Grocery scene.</summary>
	public static class GroceryScene
	{
		public static void Build()
		{
			Rig.Build();
		}
	}
}
