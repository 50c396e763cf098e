/*
 * Node subclass whose only member is an empty DrawProperties override.
 */
using UnityEngine;

namespace telnotia
{
    public class Environments : Node
    {
        protected override void DrawProperties()
        {
        }
    }
}
