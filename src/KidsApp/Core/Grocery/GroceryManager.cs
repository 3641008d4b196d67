/*
 * Runs one grocery round. Clicks are locked at start and StartGame unlocks them; StopGame locks
 * them again and compares the player's health with goalNutrientThreshold to pick a win or a fail.
 * A win sets and saves the gems-achieved flag, then chains the gem animation, the level-finish
 * message and the win sound. A fail goes straight to the level finish. The static current is set
 * in Awake and cleared in OnDestroy so that other scripts can read the threshold.
 */
using KidsApp.UI;
using Sh.Tools;
using System.Collections;
using UnityEngine;

namespace KidsApp.Core.Grocery
{
  public class GroceryManager : MonoBehaviour
  {
    public static GroceryManager current;
    public string msgWin = "!ﺕﺰﻓ ﺪﻘﻟ ،ﺖﻨﺴﺣﺃ";
    public string msgFail = "!ﺕﺮﺴﺧ ﺪﻘﻟ";
    public AudioClip sfxWin;
    public AudioClip sfxFail;
    public GroceryPlayer player;
    public GemAnimation gemAnimation;
    public int goalNutrientThreshold = 5;

    private void Awake()
    {
      current = this;
    }

    void Start()
    {
      // Clicks stay locked until StartGame calls UnlockClick.
      Selectable.ResetLockClick();
      Selectable.LockClick();
      LoadGame();
    }

    private void OnDestroy()
    {
      current = null;
    }

    public void RestartGame()
    {
      // The pause is lifted before the reload so that the new scene is not entered while
      // IsGamePaused still holds.
      if (GameManager.Current.IsGamePaused)
      {
        GameManager.Current.ResumeGame();
      }
      UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    public void StartGame()
    {
      GameManager.Current.ShowBtnInGameMenu(true);
      Selectable.UnlockClick();
    }

    public void StopGame()
    {
      Selectable.LockClick();

      // Health equal to the threshold counts as a win: with the default 5, health 5 wins and 4
      // fails.
      if (player.health >= goalNutrientThreshold)
      {
        Win();
      }
      else
      {
        Fail();
      }
    }

    void Win()
    {
      // The flag is set first so that SaveIfChanged has a change to write.
      StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value = 1;
      SaveGame();

      player.PlayWinAnim();

      GameManager gm = GameManager.Current;

      // The finish screen waits for the gem animation, and its callback plays the win sound.
      StartCoroutine(PlayGemAnimation(() =>
      {
        StartCoroutine(gm.FinishLevel(msgWin, () =>
        {
          gm.audioMenuSfx.PlayOneShot(sfxWin);
        }));
      }));
    }

    void Fail()
    {
      player.PlayFailAnim();

      GameManager gm = GameManager.Current;

      StartCoroutine(gm.FinishLevel(msgFail, () =>
      {
        gm.audioMenuSfx.PlayOneShot(sfxFail);
      }));
    }

    /// <summary>
    /// Waits 2 seconds, triggers Show, waits 2 more, then runs nextAction, so the finish starts
    /// about 4 seconds after a win.
    /// </summary>
    IEnumerator PlayGemAnimation(System.Action nextAction)
    {
      yield return new WaitForSeconds(2f); // Wait for GAF animation

      gemAnimation.GetComponent<Animator>().SetTrigger("Show");

      yield return new WaitForSeconds(2f);

      nextAction();
    }

    void SaveGame()
    {
      StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.SaveIfChanged();
    }

    /// <summary>
    /// Reads the stored flag at the start of the round.
    /// </summary>
    void LoadGame()
    {
      StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Load();
    }
  }
}
