/*
 * Builds the street: a HomeManager with an intro animation state and both credits buttons, then
 * one clickable house per stage, placed left to right, each with its GameEntry, and the gem room's
 * padlock sprite.
 */
using KidsApp.Core.MainStreet;
using UnityEngine;

namespace KidsApp.Example
{
	/// <summary>The street: one house a stage, the gem house behind its padlock, and the credits buttons.</summary>
	public static class MainStreetScene
	{
		public static void Build()
		{
			var rig = Rig.Build(null, true);
			rig.gameManager.autoHideBtnInGameMenu = false;
			var manager = Make.Add<HomeManager>("Street");
			manager.gameObject.AddComponent<Animator>().AddState("StreetIntro", 3f);
			manager.btnCreditsInMenu = rig.menuCredits;
			manager.btnCreditsOnScreen = Make.Button("CreditsButton", rig.ui.transform);
			manager.stages = new GameEntry[Rig.Stages.Length];
			for (int i = 0; i < Rig.Stages.Length; i++)
			{
				// Houses start at x = -7.5 and sit 3 apart, so the fourth one lands at 1.5.
				var house = Make.Clickable(Rig.Stages[i], manager.transform, -7.5f + 3 * i, 0, 2.5f, 3f);
				var entry = manager.stages[i] = house.gameObject.AddComponent<GameEntry>();
				entry.stageName = Rig.Stages[i];
				entry.animator = house.gameObject.AddComponent<Animator>();
				// Delays grow by 0.2 per house: 0, then 0.2, then 0.4, and so on.
				entry.animationDelay = 0.2f * i;
				entry.isGemHouse = Rig.Stages[i] == "GemRoom";
			}
			manager.gemRoomPadlock = Make.Sprite("GemRoomPadlock", manager.transform, 7.5f, -1f).transform;
		}
	}
}
