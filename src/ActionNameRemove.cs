/*
 * Graph node that fires a shared static remove-action-name callback when reset, on its first
 * processing, and on every fast pass.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class ActionNameRemove : Node
    {
        // 제스처 이름 업데이트 기능 비활성화 기능 전달 void Action() 전달
        public static Action onRemoveActionName = null;

        public override void Reinit()
        {
            base.Reinit();

            if (onRemoveActionName != null)
            {
                onRemoveActionName();
            }
        }

        public override void Process()
        {
            if (IsCompleted)
            {
                return;
            }

            if (onRemoveActionName != null)
            {
                onRemoveActionName();
            }
            
            IsCompleted = true;
        }
        
        /// <summary>
        /// Skips the IsCompleted guard and never sets it, so every fast pass fires the callback
        /// again.
        /// </summary>
        public override void FastProcess()
        {
            if (onRemoveActionName != null)
            {
                onRemoveActionName();
            }
        }        
    }
}
