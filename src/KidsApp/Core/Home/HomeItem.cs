/*
 * Links a scene item to a HomeManager objective by name. Interact returns false with no feedback
 * if the objective is done. Otherwise it calls Do. On success it approves after the objective's
 * approveDelay, stops the blink, fires onInteract and runs the optional transition. On failure it
 * disapproves at once.
 */
using KidsApp.Core.Transitions;
using Sh.Tools;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace KidsApp.Core.Home
{
  public class HomeItem : MonoBehaviour
  {
    [HomeManager.Objective(true)]
    public string objective;
    public Animator animBlink;
    public UnityEvent onInteract;
    [Header("Transition:")]
    public FadeTransition transition;
    public SpriteRenderer endTransitionSpriteRend;

    /// <summary>
    /// The end sprite stays hidden until the transition completes.
    /// </summary>
    protected virtual void Start()
    {
      if (endTransitionSpriteRend)
      {
        endTransitionSpriteRend.gameObject.SetActive(false);
      }
    }

    public virtual bool Interact(HomePlayer player)
    {
      int i = HomeManager.current.FindObjectiveIndex(objective);
      var obj = HomeManager.current.objectives[i];
      if (obj.isDone)
      {
        return false;
      }

      bool ok = HomeManager.current.objectives[i].Do();
      if (ok)
      {
        StartCoroutine(ScheduleTask(HomeManager.current.objectives[i].approveDelay, () =>
        {
          player.Approve();
        }));
        Blink(false);
        onInteract.Invoke();

        if (transition)
        {
          BeginTransition(player);
        }
      }
      else
      {
        player.Disapprove();
      }

      return ok;
    }

    /// <summary>
    /// A zero delay runs the task in the same call, so the player approves before Blink and
    /// onInteract run.
    /// </summary>
    IEnumerator ScheduleTask(float delay, Action task)
    {
      if (delay == 0)
      {
        task();
        yield break;
      }

      yield return new WaitForSeconds(delay);

      task();
    }

    /// <summary>
    /// Moves from the player's walk sprite to the end sprite and reveals it when done, so
    /// endTransitionSpriteRend must be set whenever transition is.
    /// </summary>
    void BeginTransition(HomePlayer player)
    {
      transition.StartTransition(player.animWalk.transform.position, endTransitionSpriteRend.transform.position, () =>
      {
        endTransitionSpriteRend.gameObject.SetActive(true);
      });
    }

    protected void Blink(bool enable)
    {
      if (animBlink)
      {
        animBlink.SetBool("Blink", enable);
      }
    }
  }
}
