/// This sample demonstrates how you can create your own ProceduralImageModifier and apply it.
[UnityEngine.UI.ProceduralImage.ModifierID("Round")]
public class RoundModifier : UnityEngine.UI.ProceduralImage.ProceduralImageModifier
{
    /// For simplicity we always take half the minimum dimension, which always results in a circle
    public override UnityEngine.Vector4 CalculateRadius(UnityEngine.Rect imageRect)
    {
        // Every corner gets half the shorter side, so a 200 by 80 rect gets radius 40 on all four
        // corners.
        float radius = UnityEngine.Mathf.Min(imageRect.width, imageRect.height) * 0.5f;
        return new UnityEngine.Vector4(radius, radius, radius, radius);
    }
}
