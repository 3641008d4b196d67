/*
 * Holds the food table that Food objects and the grocery player index into. The manager is found
 * by its tag on first access and then cached.
 */
using System;
using UnityEngine;

namespace KidsApp.Core.Grocery
{
  public class FoodManager : MonoBehaviour
  {
    [Serializable]
    public struct FoodData
    {
      public string title;
      public int nutrient;
      public int extraPortion;

      /// <summary>
      /// The first serving counts toward max, so extraPortion 2 gives max 3.
      /// </summary>
      public int max { get { return extraPortion + 1; } }
    }

    public FoodData[] foodData;

    private static FoodManager _current;
    public static FoodManager current
    {
      get
      {
        // The Unity null check also fails once the cached manager is destroyed, so the tag lookup
        // runs again after that.
        if (!_current)
        {
          _current = GameObject.FindGameObjectWithTag("FoodManager").GetComponent<FoodManager>();
        }
        return _current;
      }
    }
  }
}
