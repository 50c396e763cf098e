/*
 * Pushes unitName to the static onUpdateUnitName subscribers on Process and FastProcess. On Reinit
 * it calls its own onRemoveUnitName instead. Process completes in a single call, while FastProcess
 * only raises the callback.
 */
using System;
using UnityEngine;

namespace telnotia
{
        public class UnitNameUpdate : Node
        {
                public static Action<string> onUpdateUnitName;
                /// <summary>
                /// This is separate from UnitNameRemove.onRemoveUnitName, so listeners must
                /// subscribe to this class's field to be called from Reinit.
                /// </summary>
                public static Action onRemoveUnitName;

                [HideInInspector] public string unitName;

                protected override void DrawProperties()
                {
                }

                public override void Reinit()
                {
                        base.Reinit();

                        if (onRemoveUnitName != null)
                                onRemoveUnitName();
                }

                public override void Process()
                {
                        if (IsCompleted) return;


                        if (onUpdateUnitName != null)
                                onUpdateUnitName(unitName);

                        IsCompleted = true;
                }

                public override void FastProcess()
                {
                        if (onUpdateUnitName != null)
                                onUpdateUnitName(unitName);
                }
        }
}
