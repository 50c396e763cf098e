/*
 * Connection subtype adding a public removal callback; Draw only defers to the base drawing.
 */
using UnityEngine;
using System;

namespace telnotia
{
    public class Connection : ConnectionInternal
    {
        public Action<Connection> onClickRemoveConnection = null;

        public override void Draw()
        {
            base.Draw();
        }
    }
}
