namespace KidsApp.Example
{
	/// <summary>The Mosque scene.</summary>
	public static class MosqueScene
	{
		public static void Build()
		{
			Rig.Build();
		}
	}
}
