/*
 * Graph node that sends its action name, or string.Empty when the name is empty, through a static
 * update callback on first processing and again on every fast pass.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class ActionStart : Node
    {
        // 제스처 이름 업데이트 기능 전달 void Action(string actionName) 전달
        public static Action<string> onUpdateActionName = null;

        [HideInInspector]
        public string actionName = default;

        protected override void DrawProperties()
        {
        }

        public override void Reinit()
        {
            base.Reinit();
        }

        public override void Process()
        {
            if (IsCompleted)
            {
                return;
            }

            if (onUpdateActionName != null)
            {
                // Length is read here, so actionName must be non-null whenever a subscriber is
                // attached.
                if (actionName.Length != 0)
                {
                    onUpdateActionName(actionName);
                }
                else
                {
                    onUpdateActionName(string.Empty);
                }
            }

            IsCompleted = true;
        }

        /// <summary>
        /// Same dispatch as Process but without the IsCompleted guard, so it fires on each call.
        /// </summary>
        public override void FastProcess()
        {
            if (onUpdateActionName != null)
            {
                if (actionName.Length != 0)
                {
                    onUpdateActionName(actionName);
                }
                else
                {
                    onUpdateActionName(string.Empty);
                }
            }            
        }
    }
}
