/*
 * Node with no step behaviour of its own; its only override is DrawProperties, which has an empty
 * body.
 */
using UnityEngine;

namespace telnotia
{
        public class ProgressUpdate : Node
        {
                public ProgressUpdate()
                {
                        
                }

                protected override void DrawProperties()
                {
                }
        }
}
