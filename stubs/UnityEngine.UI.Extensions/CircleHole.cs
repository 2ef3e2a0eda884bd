// Stand-in for UI Extensions: CircleHole, a Graphic with a round hole of radiusPecent (percent of its size); it draws nothing here.
namespace UnityEngine.UI.Extensions
{
    public class CircleHole : Graphic
    {
        public float radiusPecent;
    }
}
