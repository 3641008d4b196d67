namespace KidsApp.Example
{
	/// <summary>The GemRoom scene.</summary>
	public static class GemRoomScene
	{
		public static void Build()
		{
			Rig.Build();
		}
	}
}
