/*
 * Gates the left and right track inputs of a hydraulic tracked controller. Each input is
 * multiplied by a combined speed rate and zeroed while the engine is off or any blocker is
 * registered. Blockers and rate modifiers are keyed by the caller's own object, so each source
 * lifts or replaces only its own entry. SetVehicle must run first, because it creates both
 * collections and resolves the controller and engine.
 */
using System;
using System.Collections.Generic;

namespace VehicleDynamics
{
    public class HydraulicTracks : IVehicleReliant, ITracks
    {
        private VehiclePhysics.Specialized.VPHydraulicTrackedVehicleController trackVehicleController;
        private IEngine engine;
        private List<object> blockersList;
        private Dictionary<object, float> rateModifiersDict;
        public float LeftTrack { get; private set; }
        public float RightTrack { get; private set; }
        public bool IsBlocked { get; private set; }
        private float _speedRate = 1f;

        public void SetLeftTrackInput(float input)
        {
            // The stored track value is the scaled, gated one, so AreTracksMoving sees it. A rate
            // or block change takes effect only at the next input call.
            input *= _speedRate;
            LeftTrack = IsOn() && !IsBlocked ? input : 0f;
            trackVehicleController.leftTrackInput = LeftTrack;
        }

        public void SetRightTrackInput(float input)
        {
            input *= _speedRate;
            RightTrack = IsOn() && !IsBlocked ? input : 0f;
            trackVehicleController.rightTrackInput = RightTrack;
        }
        public bool AreTracksMoving()
        {
            // Uses the absolute value, so reverse input above 0.5 also counts as moving.
            if (Math.Abs(LeftTrack) > 0.5f || Math.Abs(RightTrack) > 0.5f)
                return true;
            return false;
        }
        public void SetVehicle(Vehicle vehicle)
        {
            blockersList = new List<object>();
            rateModifiersDict = new Dictionary<object, float>();
            trackVehicleController = (VehiclePhysics.Specialized.VPHydraulicTrackedVehicleController)vehicle.VehicleBase;
            engine = vehicle.GetInteriorComponent<IEngine>();
        }

        private bool IsOn()
        {
            return engine.IsWorking();
        }
        public void SetBlocked(object blocker, bool isBlocked)
        {
            if (isBlocked)
            {
                // Duplicate blockers are ignored, so one release removes a caller's block.
                if (!blockersList.Contains(blocker)) blockersList.Add(blocker);
            }
            else
            {
                if (blockersList.Contains(blocker)) blockersList.Remove(blocker);
            }

            if (IsBlocked != blockersList.Count > 0) IsBlocked = blockersList.Count > 0;
        }
        public void SetSpeedRate(object identity, float rate)
        {
            if (!rateModifiersDict.ContainsKey(identity))
            {
                rateModifiersDict.Add(identity, rate);
            }
            else
            {
                rateModifiersDict[identity] = rate;
            }
            // The rate is the product of all registered modifiers. For example, 0.9 and 0.5 give
            // 0.45.
            _speedRate = 1f;
            foreach (var rm in rateModifiersDict.Values)
            {
                _speedRate *= rm;
            }
        }
    }
}
