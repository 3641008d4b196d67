/*
 * Runs the home intro. It locks the player's clicks and hides the greeting and nagging buttons,
 * optionally waits autoStartUpDelay, walks the player to stopPosition, disables the room's other
 * colliders and shows the buttons on arrival. A button click locks input, plays the matching
 * speech and waits for it. It then lets the item interact, restores colliders and clicks, and
 * deactivates the intro.
 */
using KidsApp.Core.Grocery;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace KidsApp.Core.Home
{
  using Sh.Tools;
  using Player;

  public class HomeIntro : MonoBehaviour
  {
    public Transform stopPosition;
    public FloatToggleProperty autoStartUpDelay = new FloatToggleProperty(true, 1);
    public HomeItem greeting;
    public HomeItem nagging;
    public AudioClip sfxGreeting;
    public AudioClip sfxNagging;

    Collider2D[] subColliders;
    HomePlayer player;

    IEnumerator Start()
    {
      player = HomeManager.current.player;
      subColliders = HomeManager.current.defaultRoom.GetComponentsInChildren<Collider2D>();

      greeting.GetComponent<Selectable>().onSelected.AddListener(() => HandleButtonsClick(greeting));
      nagging.GetComponent<Selectable>().onSelected.AddListener(() => HandleButtonsClick(nagging));

      player.LockClick();

      greeting.gameObject.SetActive(false);
      nagging.gameObject.SetActive(false);

      if (autoStartUpDelay.enabled)
      {
        yield return new WaitForSeconds(autoStartUpDelay.value);
      }

      player.TrySetTarget(stopPosition.position, BasePlayer.TargetSpace.World);
      EnableSubColliders(false);
      // ShowButtons unsubscribes itself, so the buttons are shown only on the first arrival.
      player.onReachDestination += ShowButtons;
    }

    private void EnableSubColliders(bool value)
    {
      Array.ForEach(subColliders, c =>
      {
        // Colliders under the intro itself stay enabled so its buttons remain clickable.
        if (!c.transform.IsChildOf(transform))
        {
          c.enabled = value;
        }
      });
    }

    public void ShowButtons()
    {
      player.onReachDestination -= ShowButtons;

      greeting.gameObject.SetActive(true);
      nagging.gameObject.SetActive(true);
    }

    public void HandleButtonsClick(HomeItem buttonItem)
    {
      Selectable.LockClick();

      StartCoroutine(WaitForSpeech(buttonItem, () =>
      {
        bool isOk = buttonItem.Interact(player);

        // When Interact returns false, the objective's onDone is invoked directly so the intro can
        // still finish.
        if (!isOk)
        {
          HomeManager.current.FindObjective(buttonItem.objective).onDone.Invoke();
        }

        player.UnlockClick();

        EnableSubColliders(true);
        gameObject.SetActive(false);
        Selectable.UnlockClick();
      }));
    }

    IEnumerator WaitForSpeech(HomeItem buttonItem, Action callback)
    {
      player.audioSource.clip = buttonItem == greeting ? sfxGreeting : sfxNagging;
      player.audioSource.Play();

      // Waits half a second beyond the speech clip's length.
      yield return new WaitForSeconds(player.audioSource.clip.length + 0.5f);

      if (callback != null) callback();
    }
  }
}
