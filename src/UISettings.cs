/*
 * When run, this node appends its configured slot items to the shared ModularCommonUI list and
 * completes in the same call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace telnotia
{
        public class UISettings : Node
        {
                /// <summary>
                /// The array starts empty, so AddRange still gets a non-null array when nothing was
                /// configured.
                /// </summary>
                public ModularCommonUI.SlotItem[] optionUnits = new ModularCommonUI.SlotItem[0];
                public int sizeOptionUnits;
                public Vector2 scrollPosOptionUnits;

                #region "Protected Methods"

                protected override void DrawProperties()
                {
                }

                public override void Process()
                {
                        if (IsCompleted) return;

                        if (ModularCommonUI.Instance != null)
                                ModularCommonUI.Instance.assemUnitSlotItems.AddRange(optionUnits);

                        IsCompleted = true;
                }

                #endregion
        }
}
