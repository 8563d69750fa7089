namespace VehicleDynamics
{
    /// <summary>
    /// A vehicle door, as IDoorCollection's events hand it over.
    /// </summary>
    public class Door
    {
    }
}
