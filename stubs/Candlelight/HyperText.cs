// Stand-in for Candlelight HyperText: a UI Text with the font it draws with
using UnityEngine;
using UnityEngine.UI;

namespace Candlelight.UI
{
    public class HyperText : Text
    {
        public Font FontToUse { get { return font; } }
    }
}
