// Stand-in for the physics package's common tools' biased ratio (EdyCommonTools.BiasedRatio): a 0..1
// ratio bent by a bias from -1 to 1 (0 keeps it linear, positive raises it, negative lowers it).
namespace EdyCommonTools
{
    public static class BiasedRatio
    {
        public static float BiasedLerpRaw(float ratio, float bias)
        {
            float b = (bias + 1f) * 0.5f;
            return ratio / ((1f / b - 2f) * (1f - ratio) + 1f);
        }
    }
}
