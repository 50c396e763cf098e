/*
 * Clears the unit name through the static onRemoveUnitName callback on Reinit, Process and
 * FastProcess. Only Process marks the step complete.
 */
using System;
using UnityEngine;

namespace telnotia
{
        public class UnitNameRemove : Node
        {
                /// <summary>
                /// Because the field is static, one set of subscribers serves every instance. It is
                /// a separate field from UnitNameUpdate.onRemoveUnitName.
                /// </summary>
                public static Action onRemoveUnitName;

                public override void Reinit()
                {
                        base.Reinit();

                        if (onRemoveUnitName != null)
                                onRemoveUnitName();
                }

                public override void Process()
                {
                        if (IsCompleted) return;

                        if (onRemoveUnitName != null)
                                onRemoveUnitName();

                        IsCompleted = true;
                }

                public override void FastProcess()
                {
                        if (onRemoveUnitName != null)
                                onRemoveUnitName();
                }
        }
}
