using UnityEngine;

namespace telnotia
{
    /// <summary>
    /// Focus Remove node
    /// </summary>
    public class FocusRemove : Node
    {
        protected override void DrawProperties()
        {
        }
    }
}
