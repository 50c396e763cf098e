/*
 * Flow node that hides one target GameObject after a delay given in milliseconds. It marks itself
 * complete only once the target is hidden, or at once when no target is set.
 */
using UnityEngine;

namespace telnotia
{
    public class HideObject : Node
    {
        [HideInInspector]
        public GameObject target;

        [HideInInspector]
        public float delay;

        public override void Initialize(int id, Vector2 position, object nodeType, ConnectionInternal.ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
        {
        }

        public override void Reinit()
        {
            base.Reinit();
        }

        protected override void DrawProperties()
        {
        }

        public override void Process()
        {
            if (IsCompleted) return;

            // onlyOnce keeps the per-frame Process calls from restarting the timer while Hide is
            // pending; Hide clears it again.
            if (onlyOnce) return;
            onlyOnce = true;

            // error handling
            if (target == null)
            {
                Debug.Log("HideObject> target not assigned.");
                IsCompleted = true;
                onlyOnce = false;
                return;
            }

            // stop first 
            CancelInvoke();
            // start counting (timeDelay)
            Invoke("Hide", (delay / 1000.0f));
        }

        /// <summary>
        /// Invoke finds this method by its name, so renaming it breaks the delayed hide; a delay of
        /// 1500 waits 1.5 seconds.
        /// </summary>
        private void Hide()
        {
            if (target != null) target.SetActive(false);
            IsCompleted = true;
            onlyOnce = false;
        }

        /// <summary>
        /// Hides the target at once, with no delay and without touching completion.
        /// </summary>
        public override void FastProcess()
        {
            if (target != null) target.SetActive(false);
        }
    }
}
