/*
 * Graph node that, once processed, clears the shared UI's action name if that UI exists, then
 * marks itself completed so later Process calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class ActionEnd : Node
    {
        protected override void DrawProperties()
        {
        }

        public override void Process()
        {
            if (IsCompleted)
            {
                return;
            }

            Debug.Log("ActionEnd> Process");

            if (ModularCommonUI.Instance != null)
            {
                ModularCommonUI.Instance.ActionName = string.Empty;
            }

            IsCompleted = true;
        }
    }
}
