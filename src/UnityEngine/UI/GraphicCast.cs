namespace UnityEngine.UI
{
    // Empty Graphic is for Raycast
    public class GraphicCast : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);
            // Clearing after the base fill leaves no vertices, so nothing is rendered.
            vh.Clear();
        }
    }
}
