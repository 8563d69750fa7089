/*
 * Door set contract indexed by int, with a main door and secondary doors that can be set, toggled,
 * opened or closed singly or as groups. OnDoorToggled and OnCloseFailed pass the door index and
 * Door, and DoorsState gives one bool per door. Blocking is done per index, while ForceUnblock
 * takes no index.
 */
using System;
using VehiclePhysics;
using VehicleDynamics;

namespace VehicleDynamics
{
    public interface IDoorCollection
    {
        event Action<int, Door> OnDoorToggled;

        event Action<int, Door> OnCloseFailed;

        int Count { get; }

        bool IsMainDoorOpen();

        bool IsSecondaryDoorsOpen();

        bool IsAnyOpen();

        bool IsOpen(int index);

        bool[] DoorsState { get; }

        bool AreAllDoorsOpen();

        void SetMainDoor(bool isOpen);

        void SetDoor(int index, bool isOpen);

        void SetSecondaryDoors(bool isOpen);

        void OpenAll();

        void CloseAll();

        void ToogleAll();

        void ToogleMainDoor();

        void ToogleDoor(int index);

        void ToogleSecondaryDoors();

        bool IsMainDoorBlocked { get; }

        bool IsSecondaryDoorBlocked { get; }

        void Block(int index);

        void Unblock(int index);

        void ForceUnblock();
    }
}
