namespace VehicleDynamics
{
    public static class MathUtils
    {
        /// <summary>
        /// Maps value linearly from the range fromMin..fromMax to toMin..toMax (not clamped).
        /// </summary>
        public static float Scale(float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
        }
    }
}
