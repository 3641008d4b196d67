/*
 * Adds a per-event point value to the shared GameManager score when this object receives the OnDie
 * or OnPickup message, such as the one Vulnerable.Die sends.
 */
using UnityEngine;

namespace KidsApp.Core
{
	public class Scorable : MonoBehaviour 
	{
		#region Variables
		public int scoreDamage = 10;
		public int scoreDie = 100;
		public int scorePickup = 500;
		#endregion
		
		void Start()
		{
		}
		
		void Update () 
		{
		}
		
		void OnDie(string hitterTag)
		{
			ApplyScore(scoreDie);
		}
		
		void OnPickup(Pickable pickable)
		{
			ApplyScore(scorePickup);
		}
		
		public void ApplyScore(int score)
		{
			// Negative amounts lower the score.
			GameManager.Current.Score += score;
		}
	}
}
