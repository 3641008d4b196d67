/*
 * Feeds the grocery character and scores what it eats. Reaching a food starts OnFeeding, which
 * hides the food, locks clicks and flies its sprite to transitionTarget. When that ends, OnFeeded
 * counts the serving, updates both health figures, plays the eating clip and then shows approval
 * or disapproval. waitForAnimation and curGaf hold the pending wait and the visible clip, so
 * StopCurrentAnimation can cancel them before the win or fail clip plays.
 */
using GAF.Core;
using KidsApp.Core.Player;
using KidsApp.Core.Transitions;
using KidsApp.UI;
using Sh.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KidsApp.Core.Grocery
{
  public class GroceryPlayer : BasePlayer
  {
    public FadeTransition transition;
    public Transform transitionTarget;

    public GAFBakedMovieClip gafEating;
    public GAFBakedMovieClip gafPositiveFeedback;
    public GAFBakedMovieClip gafNegativeFeedback;
    public GAFBakedMovieClip gafWin;
    public GAFBakedMovieClip gafFail;

    public bool useClampedHealth = true;
    public float waitingTimeForEatingAnim = 3;

    /// <summary>
    /// Maps foodIndex to the number of servings eaten so far.
    /// </summary>
    Dictionary<int, int> foodFed;

    /// <summary>
    /// GroceryManager compares this value with its threshold to decide the round.
    /// </summary>
    public int health
    {
      get { return useClampedHealth ? clampedHealth : unclampedHealth; }
    }

    public int unclampedHealth
    {
      get; private set;
    }

    public int clampedHealth
    {
      get; private set;
    }

    SpriteRenderer animWalkSpriteRend;

    protected override void Start()
    {
      base.Start();

      foodFed = new Dictionary<int, int>(FoodManager.current.foodData.Length);
      clampedHealth = 0;

      // The bar is scaled to the win threshold and starts empty.
      var b = GameManager.Current.screenSpaceUI.healthBar;
      b.maxValue = GroceryManager.current.goalNutrientThreshold;
      b.Value = 0;
    }

    protected override void OnReachDestination()
    {
      if (target.transform)
      {
        var food = target.transform.GetComponent<Food>();
        // A food that is already hidden has been eaten, so reaching it again does nothing.
        if (food && food.gameObject.activeSelf)
        {
          OnFeeding(food);
        }
      }
    }

    void OnFeeding(Food newFood)
    {
      newFood.gameObject.SetActive(false);
      var s = newFood.GetComponent<Selectable>();
      // Clicks stay locked until the eating wait ends.
      Selectable.LockClick();

      // Copy rotation
      transition.begin.transform.rotation = s.transform.rotation;
      transition.begin.transform.localScale = s.transform.localScale;

      // The food's sprite and tint move from its position to transitionTarget, and OnFeeded runs
      // when the transition finishes.
      transition.StartTransition(
          s.spriteRenderer.sprite,
          s.defaultTint,
          null,
          Color.white,
          newFood.transform.position,
          transitionTarget.position,
          () =>
          {
            OnFeeded(newFood);
          });
    }

    void OnFeeded(Food newFood)
    {
      var fd = newFood.foodData;
      // count includes the serving being eaten now.
      var count = foodFed.ContainsKey(newFood.foodIndex) ? foodFed[newFood.foodIndex] : 0;
      foodFed[newFood.foodIndex] = ++count;

      // Example: nutrient 2 with extraPortion 1 gives max 2, so the third serving (count 3) feels
      // bad.
      var feelBad = fd.nutrient < 0 || count > fd.max;

      // A non-negative food eaten past max subtracts its nutrient, so in the example above the
      // third serving takes 2 away. A negative food simply adds its negative nutrient. A
      // zero-nutrient food past max feels bad but leaves health unchanged.
      if (fd.nutrient >= 0 && count > fd.max)
      {
        // Only remove nutrient once
        clampedHealth -= fd.nutrient;
      }
      else
      {
        clampedHealth += fd.nutrient;
      }

      // The running value is clamped after every serving, so surplus is lost: health 4 plus
      // nutrient 3 becomes 5 when the threshold is 5.
      clampedHealth = Mathf.Clamp(clampedHealth, 0, GroceryManager.current.goalNutrientThreshold);

      // The unclamped figure is rebuilt from all counts on each serving rather than updated step
      // by step.
      unclampedHealth = 0;

      foreach (var i in foodFed.Keys)
      {
        var eatenData = FoodManager.current.foodData[i];
        var eatenCount = foodFed[i];

        if (eatenData.nutrient < 0)
        {
          unclampedHealth += eatenData.nutrient * eatenCount;
        }
        else
        {
          // Good servings up to max add to health and each extra one subtracts: nutrient 2, max 2
          // and count 3 give 4 − 2 = 2.
          var portion = Mathf.Clamp(eatenCount, 0, eatenData.max);
          unclampedHealth += eatenData.nutrient * portion;

          if (eatenData.nutrient >= 0)
          {
            // Only remove nutrient once
            var extra = Mathf.Max(0, eatenCount - eatenData.max);
            unclampedHealth -= eatenData.nutrient * extra;
          }
        }
      }

      PlayGAF(gafEating);

      // The handle is kept so StopCurrentAnimation can cancel this wait before its callback
      // updates the bar and gives feedback.
      StartCoroutine(waitForAnimation = WaitForAnimation(waitingTimeForEatingAnim, () =>
      {
        PlayGAF(gafEating, false);
        GameManager.Current.screenSpaceUI.healthBar.Value = useClampedHealth ? clampedHealth : unclampedHealth;

        if (feelBad)
        {
          Disapprove();
        }
        else
        {
          Approve();
        }

        Selectable.UnlockClick();
      }));
    }

    public override void Approve()
    {
      base.Approve();

      PlayGAF(gafPositiveFeedback);

      // The wait lasts as long as whatever clip audioSource holds once base.Approve has run.
      StartCoroutine(waitForAnimation = WaitForAnimation(audioSource.clip.length, () =>
      {
        PlayGAF(gafPositiveFeedback, false);
        Selectable.UnlockClick();
      }));
    }

    public override void Disapprove()
    {
      base.Disapprove();

      PlayGAF(gafNegativeFeedback);

      StartCoroutine(waitForAnimation = WaitForAnimation(audioSource.clip.length, () =>
      {
        PlayGAF(gafNegativeFeedback, false);
        Selectable.UnlockClick();
      }));
    }

    public override void OnApproveAnimCompleted()
    {
    }

    public override void OnDisapproveAnimCompleted()
    {
    }

    /// <summary>
    /// Shows and plays, or hides and stops, the clip and records it in curGaf. The walk sprite is
    /// hidden while any clip is shown.
    /// </summary>
    void PlayGAF(GAFBakedMovieClip gaf, bool play = true)
    {
      gaf.gameObject.SetActive(play);

      if (play)
      {
        gaf.play();
        curGaf = gaf;
      }
      else
      {
        gaf.stop();
        curGaf = null;
      }

      if (!animWalkSpriteRend)
      {
        animWalkSpriteRend = animWalk.GetComponent<SpriteRenderer>();
      }
      animWalkSpriteRend.enabled = !play;
    }

    /// <summary>
    /// waitForAnimation is cleared before the callback runs, so a callback that starts a new wait
    /// (as Approve does) keeps its own handle.
    /// </summary>
    IEnumerator WaitForAnimation(float duration, System.Action callback)
    {
      yield return new WaitForSeconds(duration);

      waitForAnimation = null;
      callback();
    }

    IEnumerator waitForAnimation;
    GAFBakedMovieClip curGaf;

    /// <summary>
    /// Cancels any pending wait so that its callback cannot replace the clip shown next.
    /// </summary>
    public void StopCurrentAnimation()
    {
      if (waitForAnimation != null)
      {
        StopCoroutine(waitForAnimation);
        waitForAnimation = null;
      }

      if (curGaf)
      {
        PlayGAF(curGaf, false);
      }

      StopPlayingAudio();
    }

    public void PlayWinAnim()
    {
      StopCurrentAnimation();
      PlayGAF(gafWin);
    }

    public void PlayFailAnim()
    {
      StopCurrentAnimation();
      PlayGAF(gafFail);
    }
  }
}
