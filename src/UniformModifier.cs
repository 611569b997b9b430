/// This sample demonstrates how you can create your own ProceduralImageModifier and apply it.
[UnityEngine.UI.ProceduralImage.ModifierID("Uniform")]
public class UniformModifier : UnityEngine.UI.ProceduralImage.ProceduralImageModifier
{
    public float Radius { get => radius; set
        {
            radius = value;
        } }
    [UnityEngine.SerializeField]
    private float radius;

    /// <summary>
    /// All four corners use the serialized radius unchanged, whatever the rect size.
    /// </summary>
    public override UnityEngine.Vector4 CalculateRadius(UnityEngine.Rect imageRect)
    {
        float radius = Radius;
        return new UnityEngine.Vector4(radius, radius, radius, radius);
    }

}
