/*
 * Fifth wheel component whose coupled state is read from IsCoupled and set through SetState.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public interface IFifthWheel : IComponent
    {
        bool IsCoupled { get; }

        void SetState(bool isCoupled);
    }
}
