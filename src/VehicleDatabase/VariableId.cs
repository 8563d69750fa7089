/*
 * Integer ids naming kinds of vehicle-related data such as telemetry, statistics, sounds and
 * settings, using each value from 0 to 14 exactly once; declaration order differs from numeric
 * order.
 */
namespace VehicleDatabase
{
    public static class VariableId
    {
        public const int IsBus = 1;

        public const int HUDDataVehicle = 8;

        public const int Infractions = 9;

        public const int Telemetry = 11;

        public const int AllowedLanes = 12;

        public const int HUDConfigurationParameters = 13;

        public const int SerializableSettings = 2;

        public const int CameraVehicleData = 0;

        public const int VehicleSounds = 3;

        public const int Statistics = 4;

        public const int CameraSettings = 5;

        public const int TelemetryForBabel = 6;

        public const int CommonGraph = 7;

        public const int HandicappedGraph = 10;

        public const int CustomServiceImpl = 14;
    }
}
