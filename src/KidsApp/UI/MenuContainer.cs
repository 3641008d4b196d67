/*
 * Hides and shows one menu screen, remembers which UI element had focus, and raises onShowing on
 * each Show before the screen is activated.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KidsApp.UI
{
    public class MenuContainer : MonoBehaviour
    {
        public GameObject defaultSelection;
        GameObject lastSelection;

        public event EventHandler onShowing; 

        public virtual void Hide(bool forgetSelection = false)
        {
            lastSelection = forgetSelection ? null : EventSystem.current.currentSelectedGameObject;
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            if (onShowing != null)
                onShowing(this, null);
            gameObject.SetActive(true);

            var selectionObject = lastSelection ? lastSelection : defaultSelection;
            // Clearing the selection first makes the next call count as a change even when the
            // same object was already selected.
            if (EventSystem.current.currentSelectedGameObject == selectionObject)
                EventSystem.current.SetSelectedGameObject(null);

            EventSystem.current.SetSelectedGameObject(selectionObject); //set focus on default UI element
        }
    }
}
