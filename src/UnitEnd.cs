/*
 * Marker node with no behaviour beyond the base; DrawProperties is empty.
 */
using UnityEngine;

namespace telnotia
{
        public class UnitEnd : Node
        {
                protected override void DrawProperties()
                {
                }
        }
}
