// Stand-in for Unity UI Extensions' UILineRenderer: a line through its points, drawn by the
// renderer (nothing is drawn here).
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : Graphic
    {
        public Vector2[] Points = new Vector2[0];

        public void Clear() { Points = new Vector2[0]; }
    }
}
