/*
 * Registers each door in the static allDoors list on Awake. Doors never remove themselves, so
 * ClearDoorsCache must empty the list. position uses the attached PlayerTarget's stopPosition when
 * there is one, and otherwise the door's own position. The arrow hint starts hidden, and
 * BlinkArrow sets its animator flag and visibility together.
 */
using KidsApp.Core.Player;
using Sh.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace KidsApp.Core.Home
{
  [RequireComponent(typeof(Selectable))]
  public class Door : MonoBehaviour
  {
    public static List<Door> allDoors = new List<Door>(10);

    public static void ClearDoorsCache()
    {
      if (allDoors != null)
      {
        allDoors.Clear();
      }
    }

    public Animator arrowAnim;
    public Door targetDoor;

    Selectable button;
    PlayerTarget playerTarget;
    SpriteRenderer arrowRend;

    void Awake()
    {
      allDoors.Add(this);
    }

    void Start()
    {
      playerTarget = GetComponent<PlayerTarget>();

      arrowRend = arrowAnim.GetComponent<SpriteRenderer>();
      arrowRend.enabled = false;
    }

    public Vector3 position
    {
      get { return playerTarget ? (Vector3)playerTarget.stopPosition : transform.position; }
    }

    public bool CanPassDoor()
    {
      return true;
    }

    public bool isArrowBlinking { get; private set; }

    public void BlinkArrow(bool enable)
    {
      // With an inactive arrow animator, nothing changes and isArrowBlinking keeps its old value.
      if (!arrowAnim.isActiveAndEnabled)
      {
        return;
      }

      arrowAnim.SetBool("Blink", enable);
      isArrowBlinking = enable;
      arrowRend.enabled = enable;
    }
  }
}
