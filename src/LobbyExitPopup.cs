/*
 * Handles the exit popup: OK passes control to the ExitApplication component on the same
 * GameObject, and Cancel hides the popup.
 */
using UnityEngine;

namespace telnotia
{
    public class LobbyExitPopup : MonoBehaviour
    {
        public void OnOk()
        {
            ExitApplication app = GetComponent<ExitApplication>();
            if (app == null)
            {
                Debug.LogError("Component 'ExitApplication' not found.");
                return;
            }

            app.Confirm();
        }

        public void OnCancel()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The EventHandler overloads ignore their argument, so either signature can be wired up.
        /// </summary>
        public void OnOk(EventHandler eventHandler)
        {
            OnOk();
        }

        public void OnCancel(EventHandler eventHandler)
        {
            OnCancel();
        }
    }
}
