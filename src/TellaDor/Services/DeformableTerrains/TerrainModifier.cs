/*
 * Marks terrain samples touched by this collider and reports blade cuts. Once IsInitialized is
 * set, each FrameStartupActions call first refreshes Velocity, then InteractWithTerrain acts by
 * ModifierType. BLADE and COMPACTOR raycast up from the terrain base at each sample under the
 * collider's bounds. ZONE_ACTIVATOR marks every sample in those bounds, and AREA_ACTIVATOR marks a
 * square around its position when it is close enough to the ground. ParticleMerger skips merges on
 * samples marked UnderModifier.
 */
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    [RequireComponent(typeof(Collider))]
    public partial class TerrainModifier : MonoBehaviour
    {
        public enum Axis
        {
            X,
            Y,
            Z
        }
        public enum Direction
        {
            POSITIVE,
            NEGATIVE
        }

        public enum Type
        {
            BLADE, COMPACTOR, ZONE_ACTIVATOR, AREA_ACTIVATOR
        }
        /// <summary>
        /// Raised for a blade with the terrain, the sample indices and the raycast hit distance
        /// from the terrain base.
        /// </summary>
        public delegate void TerrainCutEventHandler(DeformableTerrain terrain, int x, int z, float distance);
        public event TerrainCutEventHandler OnTerrainCut;

        [SerializeField] public Type ModifierType = Type.COMPACTOR;
        public Axis cutAxis;
        public Direction cutDirection;

        [Tooltip("Debug information to display a line pointing at the cut direction")][SerializeField] public bool showCutVectorInScene = false;

        /// <summary>
        /// Greatest height above the terrain surface at which AREA_ACTIVATOR still acts.
        /// </summary>
        public float activationHeight = 3;

        /// <summary>
        /// Half-width of the activated square in world units, turned into samples using SampleSizeX
        /// for both axes.
        /// </summary>
        public float activatedAreaSize = 3;

        public Manager Manager
        {
            set
            {
                _manager = value;
            }
        }
        public Vector3 Velocity
        {
            get
            {
                return _velocity;
            }
        }
        [HideInInspector]
        public bool IsInitialized = false;

        private float cutDirectionRayLength = 1;

        private Manager _manager;
        Collider colliderComp;
        Rigidbody _rb;

        void OnEnable()
        {
            colliderComp = GetComponent<Collider>();
            UpdateCutDirectionInfo();
        }

        void Awake()
        {
            // The gizmo flag is cleared at start-up, so the cut vector only shows if it is turned
            // on again afterwards.
            showCutVectorInScene = false;
            colliderComp = GetComponent<Collider>();
            UpdateCutDirectionInfo();
            if (colliderComp == null)
            {
                Debug.LogError("A TerrainModifier should always contain a collider attached to it. Object: " + this.gameObject);
            }
        }

        void OnValidate()
        {
            UpdateCutDirectionInfo();
        }

        void Start()
        {
            // A compactor needs a solid collider and a blade needs a trigger; a wrong setting is
            // logged and forced.
            if (ModifierType == Type.COMPACTOR && colliderComp.isTrigger)
            {
                Debug.LogError("Terrain Modifier on " + gameObject.name + " has a solid modifier and it is trigger. Setting to normal collider. Please fix.");
                colliderComp.isTrigger = false;
                return;
            }
            if (ModifierType == Type.BLADE && !colliderComp.isTrigger)
            {
                Debug.LogError("Terrain Modifier on " + gameObject.name + " has a blade modifier and it is not a trigger. Setting to trigger. Please fix.");
                colliderComp.isTrigger = true;
            }
        }

        void UpdateCutDirectionInfo()
        {
            // Unit vector along the chosen local axis, signed by direction: Axis.Y with NEGATIVE
            // gives (0, -1, 0).
            _cutDirectionVector = new Vector3(
                        ( cutAxis==Axis.X ? 1 : 0) * (cutDirection==Direction.POSITIVE ? 1 : -1),
                        ( cutAxis==Axis.Y ? 1 : 0) * (cutDirection==Direction.POSITIVE ? 1 : -1),
				(cutAxis==Axis.Z ? 1 : 0) * (cutDirection==Direction.POSITIVE ? 1 : -1));
		
			if (colliderComp == null)
			{
				return;
			}
			// The ray length is the full world-space bounds size along the axis and is read only
			// by the gizmo.
			switch (cutAxis)
            {
                case Axis.X:
                    cutDirectionRayLength = colliderComp.bounds.extents.x * 2;
                    break;
                case Axis.Y:
                    cutDirectionRayLength = colliderComp.bounds.extents.y * 2;
                    break;
                case Axis.Z:
                    cutDirectionRayLength = colliderComp.bounds.extents.z * 2;
                    break;
                default:
                break;
            }
        }
        public void FrameStartupActions()
        {
            if (!IsInitialized)
            {
                return;
            }
            else if (colliderComp.attachedRigidbody != null)
            {
                _velocity = colliderComp.attachedRigidbody.velocity;
            }
            else
            {
                // Without a rigidbody, velocity is the position change over one fixed step, so
                // this expects one call per fixed update. _previousPosition only advances in this
                // branch.
                _velocity = (transform.position - _previousPosition) / Time.fixedDeltaTime;
                _previousPosition = transform.position;
            }
            InteractWithTerrain();
        }

        void InteractWithTerrain()
        {
            if (ModifierType == Type.AREA_ACTIVATOR)
            {
                ActivateTerrainArea();
                return;
            }
            var terrain = _manager.GetNearestTerrain(colliderComp);
            if (terrain == null)
            {
                return;
            }
            var bounds = colliderComp.bounds;
            var minBound = bounds.min;
            var maxBound = bounds.max;
            // Bounds are turned into sample indices clamped to 0..NumSamples - 1; the loops below
            // include the upper index.
            int xMin = (int)Mathf.Max(Mathf.Min(minBound.x/terrain.SampleSizeX, terrain.NumSamplesX - 1), 0);
            int xMax = (int)Mathf.Max(Mathf.Min(maxBound.x/terrain.SampleSizeX, terrain.NumSamplesX - 1), 0);
            int zMin = (int)Mathf.Max(Mathf.Min(minBound.z/terrain.SampleSizeZ, terrain.NumSamplesZ - 1), 0);
            int zMax = (int)Mathf.Max(Mathf.Min(maxBound.z/terrain.SampleSizeZ, terrain.NumSamplesZ - 1), 0);
            
            Ray ray = new Ray(Vector3.zero, Vector3.up);
            
            float upMargin = terrain.MaxSizeY;
            
            var terrainHeight = terrain.transform.position.y;

            RaycastHit hit;

            for (int  x = xMin; x <= xMax; x++)
            {
                for (int z = zMin; z <= zMax; z++)
                {
                    var samplePosition = terrain.GetPositionFromSample(x, z, true, true);
                    ray.origin = new Vector3(samplePosition.x, terrainHeight , samplePosition.z) ;
                    // Distance from the terrain base up to just below the sample's surface: a
                    // surface 1.2 above the base gives 1.19. A blade hit shorter than this lies
                    // under the surface.
                    var distanceToCheck = samplePosition.y - terrainHeight - 0.01f;
                    if (ModifierType == Type.BLADE || ModifierType == Type.COMPACTOR)
                    {
                        // Tests only this modifier's collider, reaching maxActiveDistance above
                        // the surface. Samples whose column the collider does not cross are left
                        // alone.
                        if (!colliderComp.Raycast(ray, out hit, distanceToCheck + terrain.maxActiveDistance))
                        {
                            continue;
                        }
                        if (ModifierType == Type.BLADE)
                        {
                            var terrainCollider =
                                _manager.GetCollidingTerrain(colliderComp);

                            // A cut needs movement along the world-space cut direction, contact
                            // with a terrain collider reported by the manager, and a hit below the
                            // sample surface.
                            if (Vector3.Dot(_velocity, transform.localToWorldMatrix.MultiplyVector(_cutDirectionVector)) > 0 &&
                                terrainCollider != null && distanceToCheck > hit.distance)
                            {
                                OnTerrainCut?.Invoke(terrain, x, z, hit.distance);
                            }
                            
                        }

                        // Blades and compactors flag each sample whose ray hit, whether or not a
                        // cut was raised.
                        terrain.SetSampleStatus(x, z, DeformableTerrain.SampleStatus.UnderModifier);
                    }
                    else
                    {
                        // ZONE_ACTIVATOR flags each sample in the bounds without raycasting.
                        terrain.SetSampleStatus(x, z, DeformableTerrain.SampleStatus.UnderModifier);
                    }
                }
            }
        }

        private void ActivateTerrainArea()
        {
            var terrain = _manager.GetUnderneathTerrain(transform.position);
            if (terrain == null)
            {
                return;
            }
            float height = transform.position.y;
            int xSample = terrain.GetNearestSampleX(transform.position.x);
            int zSample = terrain.GetNearestSampleZ(transform.position.z);
            // When the object is more than activationHeight above the surface at the nearest
            // sample, nothing is marked.
            if (height - terrain.GetHeight(xSample, zSample) > activationHeight)
            {
                return;
            }
            // Size 3 over sample size 0.5 gives 6, and the loops then run from xSample - 4 to
            // xSample + 4, nine samples per axis.
            var extraSample = Mathf.RoundToInt(activatedAreaSize / terrain.SampleSizeX);
            for (int i = xSample - extraSample + 2; i < xSample + extraSample - 1; i++)
            {
                for (int j = zSample - extraSample + 2; j < zSample + extraSample - 1; j++)
                {
                    // Each sample is checked against its own height, so only those within
                    // activationHeight are flagged.
                    if (height - terrain.GetHeight(i, j) < activationHeight)
                    {
                        terrain.SetSampleStatus(i, j, DeformableTerrain.SampleStatus.UnderModifier);
                    }
                }
            }
        }

        void OnDrawGizmosSelected()
        {
            if (!showCutVectorInScene || ModifierType != Type.BLADE)
            {
                return;
            }
            // The collider is fetched here when it is not cached yet.
            if (colliderComp == null)
                colliderComp = GetComponent<Collider>();
            if (colliderComp == null)
                return;

            // Draws from the bounds centre along the cut direction rotated into world space, with
            // the length set by UpdateCutDirectionInfo.
            Gizmos.DrawRay(colliderComp.bounds.center, transform.localToWorldMatrix.MultiplyVector(_cutDirectionVector * cutDirectionRayLength));
        }
    }
}
