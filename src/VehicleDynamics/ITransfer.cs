/*
 * Declares the transfer case lever positions and a control that sets them and the differential
 * lock. Each of the two settings can be read back and raises its own event.
 */
using System;

namespace VehicleDynamics
{
    /// <summary>
    /// Transfer case lever positions.
    /// </summary>
    public enum TransferState
    {
        TwoH,
        FourH,
        FourL
    }

    public interface ITransfer
    {
        TransferState TransferPosition { get; }

        bool DifferentialBlock { get; }

        event Action OnTransfer;

        event Action OnDifferential;

        void SetTransferInput(TransferState transferInput);

        void SetDifferentialBlock(bool blockInput);
    }
}
