/*
 * Ties a scene object to one entry of the shared food table by index.
 */
using UnityEngine;

namespace KidsApp.Core.Grocery
{
  public class Food : MonoBehaviour
  {
    public int foodIndex;

    public FoodManager.FoodData foodData
    {
      get { return FoodManager.current.foodData[foodIndex]; }
    }
  }
}
