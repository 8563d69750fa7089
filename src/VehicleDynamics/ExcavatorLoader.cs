/*
 * Drives a tracked excavator's boom, arm, rear bucket and opening front bucket through the shared
 * Excavator logic. Boom, arm, swing and rear bucket inputs pass only when non-zero, the engine is
 * on, the excavator is enabled and unblocked, and no collision lies in the requested direction.
 * The front bucket skips collision checks but can be held shut while the tracks move. SetVehicle
 * must run before any input, since it also applies the level-cylinder setting and fetches the
 * tracks.
 */
using UnityEngine;
using VehiclePhysics;
using VehiclePhysics.Specialized;

namespace VehicleDynamics
{
/// <summary>
/// Wrapper for the VPP's ExcavatorLoaderControl component.
/// </summary>
public class ExcavatorLoader : Excavator, IExcavatorLoader, IVehicleReliant
{
    ExcavatorLoaderSettings settings;
    ITracks tracks;

    public ExcavatorLoader(ExcavatorLoaderSettings _settings) {
        this.settings = _settings;
        SetSettings(_settings);
    }

    public void SetVehicle(Vehicle vehicle)
    {
        SetVehicleInParent(vehicle);
        // Runs after SetVehicleInParent because excavatorControl is null until then.
        excavatorControl.autoLeveling = this.settings.usesLevelCylinder;
        // Needed by CanBucketBeOpened; before SetVehicle, opening the front bucket would fail.
        tracks = vehicle.GetInteriorComponent<ITracks>();
    }

    public void SetSwingInput(float input)
    {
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
            
            // Collision tests use the boom's own transform and also count contacts on the arm and
            // rear bucket.
            if ((input > 0 && !IsAffectedByCollision(Vector3.up, Joint.Boom, BoomValues.directionTransform)) ||
                (input < 0 && !IsAffectedByCollision(-Vector3.up, Joint.Boom, BoomValues.directionTransform)) || input == 0 )
            {
                this.excavatorControl.boomInput = input;
            }
            else
            {
                if (IsAguilonModeResolve())
                {
                    this.excavatorControl.boomInput = 0;
                }
                else
                {
                    // The squared compression ramp lets the boom push into an obstacle gradually
                    // instead of being stopped when aguilon mode is off.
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
        if (input != 0 && IsOn() && this.Enabled && !isBlocked)
        {
            RearBucketValues.isWorking = true;


            if ((input > 0 && !IsAffectedByCollision(Vector3.up, Joint.Bucket, RearBucketValues.directionTransform)) ||
                (input < 0 && !IsAffectedByCollision(-Vector3.up, Joint.Bucket, RearBucketValues.directionTransform)) || input == 0)
            {
                // Unlike the backhoe, input reaches the rear bucket channel unchanged in sign.
                this.excavatorControl.rearBucketInput = input;
            }
            else
            {
                this.excavatorControl.rearBucketInput = 0;
            }

        }
        else
        {
            RearBucketValues.isWorking = false;
            this.excavatorControl.rearBucketInput = 0;

        }
    }

    public void SetFrontBucketInput(float input)
    {
        // No collision check applies here; besides the usual gates, the bucket stays shut while
        // CanBucketBeOpened is false.
        if (input != 0 && IsOn() && this.Enabled && CanBucketBeOpened() && !isBlocked)
        {
            FrontBucketValues.isWorking = true;
            this.excavatorControl.frontBucketInput = input;
        }
        else
        {
            FrontBucketValues.isWorking = false;
            this.excavatorControl.frontBucketInput = 0f;
        }
    }

	public float GetBucketInput()
	{
		return this.excavatorControl.rearBucketInput;
	}

    public float GetFrontBucketInput()
    {
        return this.excavatorControl.frontBucketInput;
    }

	public float BucketPosition {
		get
		{
			return this.excavatorControl.rearBucketPosition;
		}
	}

    public float FrontBucketPosition
    {
        get
        {
            return this.excavatorControl.frontBucketPosition;
        }
    }

    /// <summary>
    /// Splits the front bucket input by sign into two pedals: positive values open, e.g. 0.7 gives
    /// open 0.7 and close 0.
    /// </summary>
    public float GetOpenBucketPedal()
    {
        float openInput = 0;
        if (this.excavatorControl.frontBucketInput > 0)
            openInput = this.excavatorControl.frontBucketInput;

        return openInput;
    }

    /// <summary>
    /// Negative input is reported as a positive close amount, e.g. -0.4 gives close 0.4 and open 0.
    /// </summary>
    public float GetCloseBucketPedal()
    {
        float closeInput = 0;
        if (this.excavatorControl.frontBucketInput < 0)
            closeInput = Mathf.Abs(this.excavatorControl.frontBucketInput);
        
        return closeInput;
    }

    public Quaternion BucketLocalRotation
    {
        get
        {
            return this.excavatorControl.rearBucketJoint.transform.localRotation;
        }
    }

    public Quaternion FrontBucketLocalRotation
    {
        get
        {
            return this.excavatorControl.frontBucketJoint.transform.localRotation;
        }
    }

    public bool IsBucketOpeningWorking()
    {
        return FrontBucketValues.isWorking;
    }

    private bool CanBucketBeOpened()
    {
        // When the setting is off the bucket can always open; when on, it opens only while the
        // tracks are still.
        return !settings.areTracksBlockingBucketOpening || !tracks.AreTracksMoving();
    }
}
}
