/*
 * Flow node that, on its first Process call, empties the detail popup's slots, hides the popup
 * through ModularCommonUI, and completes.
 */
using UnityEngine;

namespace telnotia
{
    public class DetailPopupRemove : Node
    {
        protected override void DrawProperties()
        {
        }

        public override void Process()
        {
            if (IsCompleted) return;

            ModularCommonUI.Instance.ClearDetailSlots();
            ModularCommonUI.Instance.DeactivateDetailPopup();

            IsCompleted = true;
        }
    }
}
