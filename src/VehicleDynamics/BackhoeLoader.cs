/*
 * Switches a vehicle between its front loader arm and its rear backhoe arm to match the way the
 * operator seat faces, and moves the cargo anchor with it. CreateIfBackhoeLoader builds an
 * instance only when the vehicle has both arm components. The constructor finds the cargo manager
 * and the two anchor switchers, and orders the switchers front then back by local z. The seat
 * starts at the enum default, front, with the backhoe disabled. SetSeatPosition then toggles which
 * arm is enabled, releasing one anchor before anchoring the other.
 */
using VehiclePhysics;
using VehiclePhysics.Specialized;

namespace VehicleDynamics
{
public class BackhoeLoader : IBackhoeLoader
{
    public enum SeatPositionType
    {
        front,
        back
    }

    /// <summary>
    /// Never assigned in the constructor, so it starts as front, the enum's first value, matching
    /// the backhoe being disabled there.
    /// </summary>
    private BackhoeLoader.SeatPositionType seatPosition;

    private IWheelLoader frontArm;
    private IExcavatorBackhoe backArm;

    private CargoAnchorSwitcher frontCargoAnchor;
    private CargoAnchorSwitcher backCargoAnchor;
    private CargoManager cargoManager;
    private Vehicle vehicle;

    public static BackhoeLoader CreateIfBackhoeLoader(Vehicle v)
    {
        var frontArm = v.GetInteriorComponent<IWheelLoader>();
        var backArm = v.GetInteriorComponent<IExcavatorBackhoe>();
        // A vehicle with only one of the two arms yields null, so callers must check the result.
        if (frontArm != null && backArm != null)
        {
            return new BackhoeLoader(v, frontArm, backArm);
        }

        return null;
    }

    private BackhoeLoader(Vehicle v, IWheelLoader frontArm, IExcavatorBackhoe backArm)
    {
        this.vehicle = v;
        this.frontArm = frontArm;
        this.backArm = backArm;
        cargoManager = v.GetComponentInChildren<CargoManager>();
        this.FindCargoAndAnchors(v);
        // Only the backhoe is switched off here; the front arm keeps whatever ArmEnabled state it
        // already has.
        backArm.Enabled = false;
    }

    private void FindCargoAndAnchors(Vehicle v)
    {
        cargoManager = v.GetComponentInChildren<CargoManager>();
        var anchorSwitchers = v.GetComponentsInChildren<CargoAnchorSwitcher>();
        // Sorting by descending local z puts the most forward switcher at index 0 and the rearmost
        // at index 1; fewer than two switchers makes the indexing below throw.
        System.Array.Sort(anchorSwitchers, this.SortCargoAnchorSwitcher);
        this.frontCargoAnchor = anchorSwitchers[0];
        this.backCargoAnchor = anchorSwitchers[1];
    }

    private int SortCargoAnchorSwitcher(CargoAnchorSwitcher a, CargoAnchorSwitcher b)
    {
        // Positions are compared in the vehicle's local space, so the order holds however the
        // vehicle is turned in the world.
        float distA = vehicle.transform.InverseTransformPoint(a.transform.position).z;
        float distB = vehicle.transform.InverseTransformPoint(b.transform.position).z;
        if (distA > distB)
        {
            return -1;
        }

        return 1;
    }

    public BackhoeLoader.SeatPositionType SeatPosition
    {
        get { return this.seatPosition; }
    }

    public void SetSeatPosition(BackhoeLoader.SeatPositionType position)
    {
        // Requesting the current position does nothing, so anchors are not released and
        // re-anchored on repeated calls.
        if (this.seatPosition != position)
        {
            switch (position)
            {
                case SeatPositionType.front:
                    frontArm.ArmEnabled = true;
                    backArm.Enabled = false;
                    this.SetFrontCargoAnchor();
                    break;
                case SeatPositionType.back:
                    frontArm.ArmEnabled = false;
                    backArm.Enabled = true;
                    this.SetBackCargoAnchor();
                    break;
            }
            this.seatPosition = position;
        }
    }

    private void SetFrontCargoAnchor()
    {
        this.SwitchCargoAnchor(this.frontCargoAnchor, this.backCargoAnchor);
    }

    private void SetBackCargoAnchor()
    {
        this.SwitchCargoAnchor(this.backCargoAnchor, this.frontCargoAnchor);
    }

    private void SwitchCargoAnchor(CargoAnchorSwitcher newAnchor, CargoAnchorSwitcher anchorToBeReleased)
    {
        // The old anchor lets go before the new one takes the same cargo manager.
        anchorToBeReleased.Release(cargoManager);
        newAnchor.Anchor(cargoManager);
    }
}
}
