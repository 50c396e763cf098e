/*
 * Flow node that, on its first Process call, only logs a message and completes at once.
 */
using UnityEngine;

namespace telnotia
{
    /// <summary>
    /// Focus Update node
    /// </summary>
    public class FocusUpdate : Node
    {
        protected override void DrawProperties()
        {
        }

        public override void Process()
        {
            if (IsCompleted) return;

            Debug.Log("FocusUpdate> Process");

            IsCompleted = true;
        }
    }
}
