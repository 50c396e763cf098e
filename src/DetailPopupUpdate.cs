/*
 * Flow node that sends its sprite array, as a new list made by ToList, to the subscribers of the
 * static onUpdateDetailPopup. It completes within the same Process call.
 */
using System;
using System.Linq;
using UnityEngine;

namespace telnotia
{
    public class DetailPopupUpdate : Node
    {
        [HideInInspector]
        public Sprite[] sprites = new Sprite[0];

        [HideInInspector]
        public bool showArray;

        [HideInInspector]
        public int arraySize;

        [HideInInspector]
        public Vector2 scrollPos;

        public static Action<System.Collections.Generic.List<Sprite>> onUpdateDetailPopup;

        public override void Initialize(int id, Vector2 position, object nodeType, ConnectionInternal.ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
        {
        }

        protected override void DrawProperties()
        {
        }

        public override void Reinit()
        {
            base.Reinit();
        }

        public override void Process()
        {
            if (IsCompleted) return;

            // onlyOnce is set and cleared inside this one call; on later frames it is the
            // IsCompleted check that stops a second send.
            if (onlyOnce) return;
            onlyOnce = true;

            // Update detail popup with sprites.
            onUpdateDetailPopup(sprites.ToList());

            IsCompleted = true;
            onlyOnce = false;
        }

        public override void FastProcess()
        {
        }
    }
}
