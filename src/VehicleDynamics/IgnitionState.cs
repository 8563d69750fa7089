namespace VehicleDynamics
{
    /// <summary>
    /// Key positions; the order is the key's travel.
    /// </summary>
    public enum IgnitionState
    {
        Off,
        Drive,
        Ignite
    }

    public delegate void KeyStatusChange(IgnitionState keyStatus);
}
