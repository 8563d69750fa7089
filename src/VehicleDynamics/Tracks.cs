/*
 * Gates the left and right inputs of a tracked controller. Each input is scaled by the product of
 * all registered rate modifiers and zeroed while the engine is off or any blocker is present.
 * Blockers and rates are keyed by the caller's object, so each source manages only its own entry.
 * SetVehicle must run first, because it creates the collections and resolves the controller and
 * engine.
 */
using System;
using System.Collections.Generic;

namespace VehicleDynamics
{
    public class Tracks : IVehicleReliant, ITracks
    {
        private VehiclePhysics.Specialized.VPTrackedVehicleController trackVehicleController;
        private IEngine engine;
        private List<object> blockersList;
        private Dictionary<object, float> rateModifiersDict;
        public float LeftTrack { get; private set; }
        public float RightTrack { get; private set; }
        public bool IsBlocked { get; private set; }
        private float _speedRate = 1f;

        public void SetLeftTrackInput(float input)
        {
            // The scaled, gated value is stored and read by AreTracksMoving. New rates or blocks
            // apply only from the next input call.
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
            // Either track's absolute input above 0.5 counts, including reverse.
            if (Math.Abs(LeftTrack) > 0.5f || Math.Abs(RightTrack) > 0.5f)
                return true;
            return false;
        }
        public void SetVehicle(Vehicle vehicle)
        {
            blockersList = new List<object>();
            rateModifiersDict = new Dictionary<object, float>();
            trackVehicleController = (VehiclePhysics.Specialized.VPTrackedVehicleController)vehicle.VehicleBase;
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
                if (!blockersList.Contains(blocker)) blockersList.Add(blocker);
            }
            else
            {
                if (blockersList.Contains(blocker)) blockersList.Remove(blocker);
            }

            // IsBlocked stays true until every registered blocker has released.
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
            // Recomputed from scratch each time. For example, rates 0.7 and 0.5 give 0.35.
            _speedRate = 1f;
            foreach (var rm in rateModifiersDict.Values)
            {
                _speedRate *= rm;
            }
        }
    }
}
