/*
 * Drives the rear arm of a backhoe through the shared Excavator logic. Each setter passes input to
 * the VPP control only when it is non-zero, the engine is on, the arm is enabled and no blocker is
 * registered, and it zeroes the control input otherwise. Where a collision lies in the requested
 * direction the joint is stopped, except the boom outside aguilon mode, which is let through on a
 * rising pressure ramp. SetVehicle must be called before any input, since it sets up the control,
 * engine and collision data.
 */
using UnityEngine;
using VehiclePhysics;
using VehiclePhysics.Specialized;

namespace VehicleDynamics
{
/// <summary>
/// Wrapper for the VPP's ExcavatorLoaderControl component.
/// </summary>
public class ExcavatorBackhoe : Excavator, IExcavatorBackhoe, IVehicleReliant
{
    ExcavatorBackhoeSettings settings;

    /// <summary>
    /// Keeps its own typed settings and also hands them to the base, which reads the aguilon flag
    /// from them.
    /// </summary>
    public ExcavatorBackhoe(ExcavatorBackhoeSettings _settings) {
        this.settings = _settings;
        SetSettings(_settings);
    }

    public void SetVehicle(Vehicle vehicle)
    {
        SetVehicleInParent(vehicle);
    }

    public void SetSwingInput(float input)
    {
        // Any failed condition also clears isWorking, so the joint reads as idle while the engine
        // is off or the arm is blocked.
        if (input != 0 && IsOn() && this.Enabled && !isBlocked)
        {
            SwingValues.isWorking = true;
            if ((input > 0f && !IsAffectedByCollision(Vector3.right, Joint.Swing, SwingValues.directionTransform)) ||
                (input < 0f && !IsAffectedByCollision(-Vector3.right, Joint.Swing, SwingValues.directionTransform)) || input == 0)
            {
                this.excavatorControl.swingInput = input;
            }
            else
            {
                this.excavatorControl.swingInput = 0f;
            }
        }
        else
        {
            SwingValues.isWorking = false;
            this.excavatorControl.swingInput = 0f;
        }
    }

    public void SetBoomInput(float input)
    {
        if (input != 0 && IsOn() && this.Enabled && !isBlocked)
        {
            BoomValues.isWorking = true;

            if ((input > 0 && !IsAffectedByCollision(Vector3.up, Joint.Boom, BoomValues.directionTransform)) ||
                (input < 0 && !IsAffectedByCollision(-Vector3.up, Joint.Boom, BoomValues.directionTransform)) || input == 0)
            {
                this.excavatorControl.boomInput = input;
            }
            else
            {
                // With aguilon mode on, a boom collision stops the boom outright; otherwise input
                // is scaled by the squared compression ramp, so the boom pushes in gradually.
                if (IsAguilonModeResolve())
                {
                    this.excavatorControl.boomInput = 0;
                }
                else
                {
                    this.excavatorControl.boomInput = input * HydraulicCompresionFactor(input, ref BoomValues);
                }
            }
        }
        else
        {
            BoomValues.isWorking = false;
            this.excavatorControl.boomInput = 0;
        }
    }

    public void SetArmInput(float input)
    {
        if (input != 0 && IsOn() && this.Enabled && !isBlocked)
        {
            ArmValues.isWorking = true;

            if ((input > 0 && !IsAffectedByCollision(Vector3.up, Joint.Arm, ArmValues.directionTransform)) ||
                (input < 0 && !IsAffectedByCollision(-Vector3.up, Joint.Arm, ArmValues.directionTransform)) || input == 0)
            {
                this.excavatorControl.armInput = input;
            }
            else
            {
                this.excavatorControl.armInput = 0;
            }
        }
        else
        {
            ArmValues.isWorking = false;
            this.excavatorControl.armInput = 0;
        }
    }

    public void SetBucketInput(float input)
    {
        // The sign is flipped before every check below, so collision directions and the value
        // stored on the control use the negated input.
        input = -input;
        if (input != 0 && IsOn() && this.Enabled && !isBlocked)
        {
            RearBucketValues.isWorking = true;


            if ((input > 0 && !IsAffectedByCollision(Vector3.up, Joint.Bucket, RearBucketValues.directionTransform)) ||
                (input < 0 && !IsAffectedByCollision(-Vector3.up, Joint.Bucket, RearBucketValues.directionTransform)) || input == 0)
            {
                // The backhoe bucket drives the control's front bucket channel, while isWorking
                // and the collision transform come from RearBucketValues.
                this.excavatorControl.frontBucketInput = input;
            }
            else
            {
                this.excavatorControl.frontBucketInput = 0;
            }

        }
        else
        {
            RearBucketValues.isWorking = false;
            this.excavatorControl.frontBucketInput = 0;

        }
    }

    public float GetBucketInput()
    {
        // Returns the value stored after negation, so it has the opposite sign to what was passed
        // to SetBucketInput.
        return this.excavatorControl.frontBucketInput;
    }

    public float BucketPosition
    {
        get
        {
            return this.excavatorControl.frontBucketPosition;
        }
    }

    public Quaternion BucketLocalRotation
    {
        get
        {
            return this.excavatorControl.frontBucketJoint.transform.localRotation;
        }
    }
}
}
