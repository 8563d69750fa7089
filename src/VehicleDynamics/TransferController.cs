/*
 * Stores the transfer-case, differential lock and drive-range selections for vehicles with a
 * Chains component. SetTransferInput, SetDifferentialBlock and SetChains raise OnTransfer,
 * OnDifferential and OnChains so listeners can act. The TwoH, FourH and FourL setters only store
 * flags and raise nothing.
 */
using System;
using UnityEngine;

namespace VehicleDynamics
{
    public class TransferController : ITransfer, IComponent
    {
        VehiclePhysics.VehicleBase v;
        public TransferState TransferPosition{ get; private set; }
        public bool DifferentialBlock { get; private set; }
        public bool TwoH { get; private set; }
        public bool FourH { get; private set; }
        public bool FourL { get; private set; }

        public event Action OnChains;
        public event Action OnTransfer;
        public event Action OnDifferential;

        public TransferController(Vehicle vehicle)
        {
            this.v = vehicle.VehicleBase;
        }

        /// <summary>
        /// Returns null when the vehicle has no Chains component.
        /// </summary>
        public static TransferController CreateIfPickup(Vehicle vehicle)
        {
            if (vehicle.GetComponent<Chains>() != null)
            {
                return new TransferController(vehicle);
            }
            return null;
        }

        public void SetTransferInput(TransferState transferInput)
        {
            this.TransferPosition = transferInput;
            // The event fires on every call, even when the value did not change.
            if (OnTransfer != null) OnTransfer();
        }

        public void SetDifferentialBlock(bool blockInput)
        {
            this.DifferentialBlock = blockInput;
            if (OnDifferential != null) OnDifferential();
        }

        public void SetTwoH(bool twoH)
        {
            TwoH = twoH;
        }

        public void SetFourH(bool fourH)
        {
            FourH = fourH;
        }

        public void SetFourL(bool fourL)
        {
            FourL = fourL;
        }

        public void SetChains()
        {
            if (OnChains != null) OnChains();
        }
    } 
}
