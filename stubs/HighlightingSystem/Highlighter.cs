// Stand-in for the outline renderer (HighlightingSystem): keeps the highlight state, draws nothing.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool flashing { get; private set; }
        public Color flashColor1 { get; private set; }
        public Color flashColor2 { get; private set; }
        public float flashFrequency { get; private set; }

        public void FlashingOn(Color color1, Color color2, float freq)
        {
            // This stub only stores the values, whereas the real Highlighter flashes the outline
            // between both colours.
            flashing = true; flashColor1 = color1; flashColor2 = color2; flashFrequency = freq;
        }
        public void FlashingOff() => flashing = false;
    }

    public class HighlightingBase : MonoBehaviour { }
    public class HighlightingRenderer : HighlightingBase { }
}
