/*
 * Picks an element at random, weighted by probability, from a working list that Reset fills from
 * elements and Exclude shrinks; Choose needs at least one element in that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sh.Tools
{
	[System.Serializable]
	public class RandomProbabilities
	{
		public RandomElement[] elements;

		#region Private fields
		private ArrayList filtered = new ArrayList();
		#endregion
		
		public void Reset()
		{
			filtered.Clear();
			filtered.AddRange(elements);
		}

		public void Exclude(string elementName)
		{
			foreach(RandomElement e in filtered)
			{
				if (e.name.ToUpper().Equals(elementName.ToUpper()))
				{
					filtered.Remove(e);
					// Stops at the first case-insensitive match, since continuing the foreach
					// after a removal would break the enumerator.
					break;
				}
			}
		}
		
		public RandomElement Choose()
		{
			float total = 0f;

			foreach (RandomElement elem in filtered)
			{
				total += elem.probability;
			}
			
			// With weights 1 and 3, a point of 2 out of 4 skips the first (2 >= 1, leaving 1) and
			// lands in the second.
			float randomPoint = UnityEngine.Random.value * total;
			
			for (int i= 0; i < filtered.Count; i++)
			{
				float p = (filtered[i] as RandomElement).probability;
				if (randomPoint < p)
					return filtered[i] as RandomElement;
				else
					randomPoint -= p;
			}
			
			// Reached when the point equals the total, since Random.value can return 1.
			return filtered[filtered.Count-1] as RandomElement;
		}
		
		public RandomElement FindElement(string elementName)
		{
			foreach (RandomElement elem in elements)
			{
				if (elem.name.ToUpper().Equals(elementName.ToUpper()))
					return elem;
			}
			
			return null;
		}
		
		[System.Serializable]
		public class RandomElement
		{
			public string name;
			public float probability;
		}
	}
}
