using Obi;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
  /// <summary>
  /// Manages logic of a terrain that will be deformed by an Obi emitter pouring obi particles and changing the heightmap
  /// of the terrain under it.
  /// </summary>
  [RequireComponent(typeof(TerrainWrapper))]
  [RequireComponent(typeof(TerrainRenderer))]
  [RequireComponent(typeof(ObiCollider))]
  public class DeformableTerrain : MonoBehaviour
  {
    /// <summary>
    /// The probability from 0 (0%) to 1 (100%) that when cutting the terrain dust appears
    /// </summary>
    [Tooltip("The probability from 0 (0%) to 1 (100%) that when cutting the terrain dust appears")]
    [Range(0, 1)]
    public float dustProbabilityOnCut = 0.5f;

    /// <summary>
    /// Speed at which the interpolation of terrain changes (eg, when mergin particles), given in units
    /// </summary>
    [Tooltip("Speed at which the interpolation of terrain changes (eg, when mergin particles), given in units")]
    [Header("EFFICIENCY AND STABILITY TWEAKS")]
    public float interpolationSpeed = 0.20f;

    /// <summary>
    /// Max distance at which the terrain is activated underneath, not allowing changes like particle merging.
    /// The smallest, the more efficient. Use debugUtils to debug this
    /// </summary>
    [Tooltip("Max distance at which the terrain is activated underneath, not allowing changes like particle merging. " +
      "The smallest, the more efficient. Use debugUtils to debug this")]
    public float maxActiveDistance = 2.0f;

    /// <summary>
    /// The number of samples to grow the area underneath a terrain modifier, bigger is slower but dissallows merging particles and other modifications around it
    /// </summary>
    [Range(0, 5)]
    [Tooltip("The number of samples to grow the area underneath a terrain modifier, bigger is slower but dissallows merging particles and other modifications around it")]
    public int activeAreaOffsetSamples = 2;

    /// <summary>
    /// Disable merge to let particles flow over the terrain even if they touch it. Disable for testing purposes
    /// </summary>
    [Tooltip("Disable merge to let particles flow over the terrain even if they touch it. Disable for testing purposes")]
    [Header("PARTICLE MERGING")]
    public bool enableMerge = true;
    /// <summary>
    /// The threshold to merge. Set to negative value to disable merge
    /// </summary>
    [Tooltip("The threshold to the maximum cinetic energy of a particle to merge into the terrain. Set to negative value to disable merge")]
    public float mergeThreshold = 0.01f;

    /// <summary>
    /// True if we want to interpolate to the target position instead of changing the position instantly (which can generate jumps
    /// on the particles!)
    /// </summary>
    [Tooltip("True if we want to interpolate to the target position instead of changing the position instantly (which can generate jumps on the particles!)")]
    public bool interpolateMerge = true;

    /// <summary>
    /// Enable or disable erosion (movement of soil by itself without the effect of any modifier)
    /// </summary>
    [Header("EROSION")]
    [Tooltip("Enable or disable erosion (movement of soil by itself without the effect of any modifier)")]
    public bool enableErosion = true;

    /// <summary>
    /// Number of seconds to wait until the terrain performs erosion on all samples marked for erosion.
    /// </summary>
    [Tooltip("Number of seconds to wait until the terrain performs erosion on all samples marked for erosion.")]
    public float erosionWaitTime = 2f;

    /// <summary>
    /// Degrees of inclination from which erosion is performed (higher will make terrain look more compact)
    /// </summary>
    [Range(0, 90)]
    [Tooltip("Degrees of inclination from which erosion is performed (higher will make terrain look more compact)")]
    public int slopeThreshold = 45;

    /// <summary>
    /// The percentage of soil that is moved each step. A very high number Near 1 will make the system unstable. Use lower values
    /// </summary>
    [Tooltip("The percentage of soil that is moved each step. A very high number Near 1 will make the system unstable. Use lower values")]
    [Range(0.0f, 0.8f)]
    public float compressionRatio = 0.1f;

    /// <summary>
    /// Enable compaction if the soil can be pressed down to make it more compact. Otherwise it will not be changed unless cut
    /// </summary>
    [Header("COMPACTION")]
    [Tooltip("Enable compaction if the soil can be pressed down to make it more compact. Otherwise it will not be changed unless cut")]
    public bool enableCompaction = true;

    /// <summary>
    /// The speed at which the compaction is performed. This is a fake value, not based on reality
    /// </summary>
    [Tooltip("The speed at which the compaction is performed. This is a fake value, not based on reality")]
    public float compactionSpeed = 0.2f;

    /// <summary>
    /// Not used in compaction right now. Density is Mass / Volume. It describes the amount of mass on each unit of volume. The more, the heavier the material.
    /// </summary>
    [Tooltip("Not used in compaction right now. Density is Mass / Volume. It describes the amount of mass on each unit of volume. The more, the heavier the material.")]
    public float initialDensity = 0.5f;

    /// <summary>
    /// Initial value from 0 to 1 of the void ratio. 0 means maximum compaction. It can never be 1 (meaning all is void! impossible)
    /// </summary>
    [Range(0, 0.9f)]
    [Tooltip("Initial value from 0 to 1 of the void ratio. 0 means maximum compaction. It can never be 1 (meaning all is void! impossible)")]
    public float initialVoidRatio = 0.5f;

    /// <summary>
    /// The obi particle emitter must be attached to a solver.
    /// There can be a several solvers in the scene but one must manage everything that wants
    /// to interact.
    /// </summary>	
    [Tooltip("The obi particle emitter must be attached to a solver. There can be a several solvers in the scene but one must manage everything that wants to interact.")]
    public ObiSolver _obiSolver;

    [Tooltip("Objects on this layers will stop ground growing completely when it arrives next to them")]
    public LayerMask growStoppingLayers;

    [Tooltip("Optional particle system to play when we destroy terrain")]
    [Header("DUST")]
    public ParticleSystem dustParticleSystem;
    [Tooltip("LOD and vegetation calculation updates are delayed until this time has passed. It will make things faster. See if it affects.")]
    public float LODUpdateDelay;

    private int _id;

    private ObiCollider _obiCollider;

    private TerrainCollider _collider;
    private bool _isInitialized = false;
    private bool _isDirty = false;

    /// <summary>
    /// Obi Emitter, loaded in Initialize function.
    /// </summary>
    protected internal ObiEmitter _obiEmitter;
    /// <summary>
    /// When visual merge is enabled, it is possible to interpolate particles and terrain progressively
    /// </summary>
    protected internal TerrainRenderer _terrainRenderer;
    /// <summary>
    /// Merger implementation
    /// </summary>
    protected internal ParticleMerger _particleMerger;
    /// <summary>
    /// Generator class
    /// </summary>
    protected internal ParticleGenerator _particleGenerator;
    /// <summary>
    /// Class that implements erosion algorithm performed by this terrain
    /// </summary>
    protected internal Eroder _eroder;
    /// <summary>
    /// The compactor which will perform changes to the density and voidRatio values
    /// </summary>
    protected internal Compactor _compactor;

    private TerrainWrapper _internalTerrain;

    #region sampling

    private float _sampleSizeX;
    private float _sampleSizeZ;
    private int _numSamplesX;
    private int _numSamplesZ;
    private float _minX;
    private float _minZ;
    private float _maxX;
    private float _maxZ;

    #endregion

    #region particles
    private float _particleDiameterNormalized;
    private float _particleRadius;

    /// <summary>
    /// Buffer 2D with the target heights. When these terrain heights differ from the current ones by a quantity, the system will
    /// interpolate to make changes smooth.
    /// </summary>
    private float[,] _targetHeights;

    /// <summary>
    /// The densities
    /// </summary>
    private float[,] _densities;

    /// <summary>
    /// Sample data will contain grid data for all values(like if it is in need erosion check, or it is interpolating)
    /// </summary>
    private SampleStatus[,] _sampleData;

    #endregion

    #region optimization
    /// <summary>
    /// Ponderation to determine soil needed to grow terrain
    /// </summary>
    float[,] _accumulatedCutPercentages;
    List<Sample> _needErosionSamples;
    List<Sample> _interpolatingSamples;
    List<Sample> _interpolatingSamplesBackup;
    List<Sample> _underModifiedSamples;
    List<int> _modifiedSamples;
    List<int> _modifiedSamplesBackup;
    float _maxSizeY;
    float _LODUpdateDelayCounter;

    #endregion

    #region events

    /// <summary>
    /// A terrain modifier has modified a series of samples belonging to this terrain
    /// </summary>
    /// <param name="data">The terrain affected by the modification and the sample indices</param>
    public delegate void TerrainModifiedHandler(ModifiedTerrainData data);
    /// <summary>
    /// Event notifying the terrain has modified some samples
    /// </summary>
    public event TerrainModifiedHandler OnTerrainModified;

    /// <summary>
    /// The delegate to take over of when particles from a emitter merge with this terrain.
    /// </summary>
    /// <param name="id">The id of this terrain</param>
    /// <param name="emitter">The emitter whose particles merged</param>
    public delegate void ParticleMergedEventHandler(int id, ObiEmitter emitter);
    /// <summary>
    /// The event to handle when the particles of some emitter merged with this terrain.
    /// </summary>
    public event ParticleMergedEventHandler OnParticleMerged;
    #endregion
    private float _erosionTimeCounter;

    #region accessors

    public int NumSamplesX { get { return _numSamplesX; } }

    public int NumSamplesZ { get { return _numSamplesZ; } }

    public float SampleSizeX
    {
      get { return _sampleSizeX; }
    }

    public float SampleSizeZ
    {
      get { return _sampleSizeZ; }
    }

    public float Width
    {
      get
      {
        return (_numSamplesX - 1) * _sampleSizeX;
      }
    }
    public float Depth
    {
      get
      {
        return (_numSamplesZ - 1) * _sampleSizeZ;
      }
    }

    public float MaxSizeY
    {
      get
      {
        return _maxSizeY;
      }
    }

    public float ParticleDiameter
    {
      get
      {
        return _sampleSizeX;
      }
    }
    public float ParticleRadius
    {
      get
      {
        return _particleRadius;
      }
    }

    public Bounds MaximumBounds
    {
      get
      {
        return _internalTerrain.GetMaximumBounds();
      }
    }

    public Bounds Bounds
    {
      get
      {
        return _internalTerrain.GetBounds();
      }
    }

    public TerrainCollider Collider
    {
      get
      {
        return _collider;
      }
    }

    public bool IsInitialized
    {
      get
      {
        return _isInitialized;
      }
    }

    public int Id
    {
      get
      {
        return _id;
      }
    }

    #endregion

    #region awake
    private void Awake()
    {
      _obiCollider = GetComponent<ObiCollider>();
      _collider = GetComponent<TerrainCollider>();
      _internalTerrain = GetComponent<TerrainWrapper>();
      _terrainRenderer = GetComponent<TerrainRenderer>();

    }
    #endregion

    #region init
    /// <summary>
    /// Initializes the terrain for modifications coming from Obi engine into Unity terrains.
    /// </summary>
    /// <param name="solver">The solver in charge of managing the physical properties of particles, and therefore terrain too.</param>
    /// <param name="emitter">The emitter is in charge of instantiating new particles and destroying them. When this terrain generates
    /// changes in heightmap, particles are created through the emitter</param>
    protected internal void Initialize(Manager manager, ObiSolver solver, ObiEmitter emitter, int id)
    {
      _obiSolver = solver;
      _obiEmitter = emitter;
      // A speed of 0 stops the emitter from emitting on its own, so particles come only from cuts.
      _obiEmitter.speed = 0;

      _id = id;

      // Assign variables to init the terrain
      _numSamplesX = _internalTerrain.GetWidthResolution();
      _numSamplesZ = _internalTerrain.GetHeightResolution();
      _sampleSizeX = _internalTerrain.GetSampleSizeX();
      _sampleSizeZ = _internalTerrain.GetSampleSizeZ();
      _maxSizeY = _internalTerrain.GetMaxHeight();

      // This reduces to 1 / (_numSamplesX - 1): one sample width as a fraction of terrain width.
      // Example: 513 samples gives 1/512.
      _particleDiameterNormalized = _sampleSizeX / ((_numSamplesX - 1) * _sampleSizeX);
      _particleRadius = _sampleSizeX / 2f;

      Bounds bounds = _internalTerrain.GetBounds();

      _minX = bounds.min.x;
      _minZ = bounds.min.z;
      _maxX = bounds.max.x;
      _maxZ = bounds.max.z;

      UpdateCollider();
      // Target heights start as a copy of the current heightmap, so no sample interpolates until a
      // target is changed.
      _targetHeights = _internalTerrain.GetHeightsCopy();

      _densities = new float[_numSamplesX, _numSamplesZ];
      _sampleData = new SampleStatus[_numSamplesX, _numSamplesZ];
      _accumulatedCutPercentages = new float[_numSamplesX, _numSamplesZ];

      for (int x = 0; x < _numSamplesX; x++)
      {
        for (int z = 0; z < _numSamplesZ; z++)
        {
          _densities[x, z] = initialDensity;
          _sampleData[x, z] = SampleStatus.None;
          _accumulatedCutPercentages[x, z] = 0;
        }
      }

      _needErosionSamples = new List<Sample>();
      _interpolatingSamples = new List<Sample>();
      _interpolatingSamplesBackup = new List<Sample>();
      _underModifiedSamples = new List<Sample>();
      _modifiedSamples = new List<int>();
      _modifiedSamplesBackup = new List<int>();
      //
      // Init manager classes
      //
      _particleGenerator = new ParticleGenerator(_obiSolver, this, _obiEmitter);
      _particleMerger = new ParticleMerger(this, mergeThreshold);
      _particleMerger.OnParticleMerged += OnParticleMergedEvent;
      _eroder = new Eroder(this, slopeThreshold, compressionRatio);
      _compactor = new Compactor(this, initialVoidRatio);

      // Initialization must finish before the end-of-frame loop runs, because that loop uses the
      // lists created above.
      StartCoroutine(EndOfFrameActions());
      _isInitialized = true;
      InitializedEvent?.Invoke();
    }
#endregion

#region clear
    private void ClearUnderModifierSamples()
    {
      foreach (Sample s in _underModifiedSamples)
      {
        SetSampleStatus(s.x, s.z, SampleStatus.UnderModifier, false);
      }
      _underModifiedSamples.Clear();
    }

    private void ClearModifiedSamples()
    {
      foreach (int index in _modifiedSamples)
      {
        // This reverses FromTwoToOneDimensionIndex: x = index % width, z = index / width.
        SetSampleStatus(index % _numSamplesX, index / _numSamplesX, SampleStatus.Modified, false);
      }
      _modifiedSamples.Clear();
    }

    private void ClearNeedErosionSamples()
    {
      foreach (Sample s in _needErosionSamples)
      {
        SetSampleStatus(s.x, s.z, SampleStatus.NeedsErosionCheck, false);
      }
      _needErosionSamples.Clear();
    }
    #endregion

    #region utils
    /// <summary>
    /// Makes the collider taller/smaller depending if there is an intersection btw terrains
    /// </summary>
    private void UpdateCollider()
    {
      // With visual merge on, the collider is extended by twice the merge distance, so particles
      // near the surface still register contact.
      float extentsY = _terrainRenderer.enableVisualMerge ? _terrainRenderer.visualMergeDistance * 2 : 0;
      _internalTerrain.UpdateCollider(extentsY);
    }

    public int FromTwoToOneDimensionIndex(int x, int z)
    {
      // Index is row-major with z as the row. Example: width 10, x 3, z 2 gives 23.
      return z * _numSamplesX + x;
    }

    public void FromOneToTwoDimensionIndex(int index, out int x, out int z)
    {
      z = index / _numSamplesX;
      x = index % _numSamplesX;
    }

    /// <summary>
    /// Returns true if the position given is over the terrain 's bounds in x and z bounds
    /// </summary>
    /// <param name="x">X coordinate</param>
    /// <param name="z">Z coordinate</param>
    public bool IsPositionOverTerrain(float x, float z)
    {
      return x >= _minX && x <= _maxX && z >= _minZ && z <= _maxZ;
    }

    public int GetNearestSampleX(float posX)
    {
      // Clamping keeps the result within 0 to NumSamples - 1. Adding half a sample before flooring
      // rounds to the nearest sample: with size 1, an offset of 2.6 gives sample 3.
      posX = Mathf.Clamp(posX, _minX, _maxX);
      posX -= transform.position.x;
      posX += _sampleSizeX / 2;
      posX /= _sampleSizeX;
      return Mathf.FloorToInt(posX);
    }

    public int GetNearestSampleZ(float posZ)
    {
      posZ = Mathf.Clamp(posZ, _minZ, _maxZ);
      posZ -= transform.position.z;
      posZ += _sampleSizeZ / 2;
      posZ /= _sampleSizeZ;
      return Mathf.FloorToInt(posZ);
    }

    public Vector2 GetSampleSize()
    {
      return new Vector2(_sampleSizeX, _sampleSizeZ);
    }

    public float GetSampleDensity(int x, int z)
    {
      // The upper check uses > rather than >=, so an index equal to the count gets past this test
      // and fails on the array access instead.
      if (x < 0 || x > _numSamplesX || z < 0 || z > _numSamplesZ)
      {
        throw new IndexOutOfRangeException("Sample density for an incorrect sample: x: " + x + " - z: " + z);
      }

      return _densities[x, z];
    }

    public float GetSampleVolume(int x, int z, float depth = float.MaxValue)
    {
      if (x < 0 || x > _numSamplesX || z < 0 || z > _numSamplesZ)
      {
        throw new IndexOutOfRangeException("Sample volume for an incorrect sample: x: " + x + " - z: " + z);
      }
      // Heights are normalized 0 to 1, so the height is multiplied by _maxSizeY before the column
      // volume is worked out.
      float sampleHeight = _internalTerrain.GetHeight(x, z) * (_maxSizeY);

      // Depth caps the column: only the top part down to depth counts, which defaults to the full
      // height.
      if (sampleHeight > depth)
      {
        sampleHeight = depth;
      }

      return sampleHeight * _sampleSizeX * _sampleSizeZ;
    }

    /// <summary>
    /// Gets the cut percentage a sample has accumulated (from 0 to 1 meaning 0 to 100 percentage)
    /// </summary>
    /// <param name="x">X coordinate</param>
    /// <param name="z">Z coordinate</param>
    public float GetAccumulatedCutPercentage(int x, int z)
    {
      return _accumulatedCutPercentages[x, z];
    }

    /// <summary>
    /// Get target heights that the terrain will reach once all particles are created
    /// </summary>
    public float[,] GetTargetHeights()
    {
      return _targetHeights;
    }

    public Vector3 GetPositionFromSample(int sampleX, int sampleZ, bool includeHeight = false, bool worldSpace = false)
    {
      if (sampleX >= _numSamplesX || sampleZ >= _numSamplesZ
        || sampleX < 0 || sampleZ < 0)
      {
        throw new ArgumentException("Sample index is out of range : " + sampleX + " - " + sampleZ);
      }
      Vector3 result = new Vector3(sampleX * _sampleSizeX, 0, sampleZ * _sampleSizeZ);

      if (includeHeight)
      {
        result.y = GetHeight(sampleX, sampleZ, false);
      }

      if (worldSpace)
      {
        result += transform.position;
      }

      return result;
    }
    #endregion

    #region setting_heights

    /// <summary>
    /// Sets the offset value on a given sample
    /// </summary>
    /// <param name="sampleX">Sample index in x axis</param>
    /// <param name="sampleZ">Sample index in z axis</param>
    /// <param name="heightOffset">The offset, normalized or as real value</param>
    /// <param name="normalizedValue">Set to true if the offset is given in normalized range (0-1), false if it is given as a heightmap value</param>
    /// <returns>Not normalized offset added (return 0 if terrain wasn't modified)</returns>
    public float SetHeightOffset(int sampleX, int sampleZ, float heightOffset, bool normalizedValue = true)
    {
      // A zero offset returns at once, so it does not mark the terrain dirty.
      if (heightOffset == 0)
      {
        return 0;
      }
      if (sampleX >= _numSamplesX || sampleZ >= _numSamplesZ
        || sampleX < 0 || sampleZ < 0)
      {
        return 0;
      }
      if (!normalizedValue)
      {
        heightOffset = heightOffset / (_maxSizeY);
      }
      float currentHeight = GetHeight(sampleX, sampleZ);

      // The return value is the offset that was actually applied, after clamping to 0 to 1 and the
      // raycast limit, not the offset that was asked for.
      SetHeight_Internal(sampleX, sampleZ, currentHeight + heightOffset);
      heightOffset = GetHeight(sampleX, sampleZ) - currentHeight;
      if (!normalizedValue)
      {
        return heightOffset * (_maxSizeY);
      }
      return heightOffset;
    }

    /// <summary>
    /// Sets the heightmap value directly
    /// </summary>
    /// <param name="sampleX">Sample in x axis</param>
    /// <param name="sampleZ">Sample in z axis</param>
    /// <param name="newHeight">The new height</param>
    /// <param name="normalizedValue">True if the new height value is given as a normalized value in range 0-1. If not, it must be given in
    /// heightmap raw values range</param>
    /// <returns>Final height of the terrain (not modified if 0)</returns>
    public float SetHeight(int sampleX, int sampleZ, float newHeight, bool normalizedValue = true)
    {
      if (sampleX >= _numSamplesX || sampleZ >= _numSamplesZ || sampleX < 0 || sampleZ < 0)
      {
        return 0;
      }
      if (!normalizedValue)
      {
        newHeight = newHeight / (_maxSizeY);
      }
      newHeight = SetHeight_Internal(sampleX, sampleZ, newHeight);
      if (!normalizedValue)
      {
        return newHeight * (_maxSizeY);
      }
      return newHeight;
    }

    private float SetHeight_Internal(int x, int z, float height)
    {
      //Clamping height
      height = Mathf.Clamp(height, 0, 1);
      // The terrain is flagged dirty even when the height turns out unchanged, which causes a
      // collider refresh next frame.
      _isDirty = true;
      //check if we increase height quantity
      float currentHeight = GetHeight(x, z);
      float diffHeight = height - currentHeight;
      // An unchanged height returns 0, not the height, and the sample is not recorded as modified.
      // Note that _isDirty is already set above.
      if (diffHeight == 0)
      {
        return 0;
      }

      //check for interception with other terrain, clamp the new height to prevent this
      if (diffHeight > 0 && GetSampleStatus(x, z, SampleStatus.UnderModifier))
      {
        float heightRange = diffHeight * _internalTerrain.GetMaxHeight();
        //Check how high can we grow
        RaycastHit hitData;
        Ray ray = new Ray(GetPositionFromSample(x, z, true, true), Vector3.up);
        //Penetration
        if (Physics.Raycast(ray, out hitData, heightRange, growStoppingLayers))
        {
          diffHeight = hitData.distance - 0.001f;
          height = currentHeight + diffHeight / _internalTerrain.GetMaxHeight();
        }
      }

      _internalTerrain.SetHeight(x, z, height);

      // Samples are stored as one-dimensional indices and may repeat within a frame;
      // ProcessModifiedSamples removes duplicates before notifying.
      _modifiedSamples.Add(FromTwoToOneDimensionIndex(x, z));
      SetSampleStatus(x, z, SampleStatus.Modified, true);

      return height;
    }

    /// <summary>
    /// Sets the target height to interpolate from the current terrain height
    /// </summary>
    /// <param name="sampleX">Sample index x</param>
    /// <param name="sampleZ">Sample index z</param>
    /// <param name="height">Target height to interpolate to</param>
    /// <param name="normalizedValue">True if the height is given as a normalized value</param>
    public void SetTargetHeight(int sampleX, int sampleZ, float height, bool normalizedValue = true)
    {
      if (sampleX >= _numSamplesX || sampleZ >= _numSamplesZ
        || sampleX < 0 || sampleZ < 0)
      {
        throw new System.ArgumentException("Sample index is out of range");
      }
      if (!normalizedValue)
      {
        height = height / (_maxSizeY);
      }
      height = Mathf.Clamp(height, 0, 1);
      _targetHeights[sampleX, sampleZ] = height;

      // Interpolation is turned on only when the target differs from the current height, so no-op
      // targets never enter the list.
      float currentHeight = GetHeight(sampleX, sampleZ);
      if (currentHeight == height)
      {
        SetSampleStatus(sampleX, sampleZ, SampleStatus.Interpolating, false);
      }
      else
      {
        SetSampleStatus(sampleX, sampleZ, SampleStatus.Interpolating, true);
      }
    }

    public float SetTargetHeightOffset(int sampleX, int sampleZ, float heightOffset, bool normalizedValue = true)
    {
      if (heightOffset == 0)
      {
        return 0;
      }
      if (sampleX >= _numSamplesX || sampleZ >= _numSamplesZ
        || sampleX < 0 || sampleZ < 0)
      {
        throw new System.ArgumentException("Sample index is out of range");
      }
      if (!normalizedValue)
      {
        heightOffset = heightOffset / (_maxSizeY);
      }

      float previousTarget = _targetHeights[sampleX, sampleZ];
      float finalHeight = previousTarget + heightOffset;
      finalHeight = Mathf.Clamp(finalHeight, 0, 1);
      _targetHeights[sampleX, sampleZ] = finalHeight;

      float currentHeight = GetHeight(sampleX, sampleZ);
      if (currentHeight == finalHeight)
      {
        SetSampleStatus(sampleX, sampleZ, SampleStatus.Interpolating, false);
      }
      else
      {
        SetSampleStatus(sampleX, sampleZ, SampleStatus.Interpolating, true);
      }
      // Returns the offset that was applied to the target, after clamping.
      return finalHeight - previousTarget;
    }

    /// <summary>
    /// Resets a target height and make it equal the current height of the terrain on a sample
    /// </summary>
    /// <param name="x">Sample index x</param>
    /// <param name="z">Sample index z</param>
    public void ResetTargetHeight(int x, int z)
    {
      // The target is set equal to the current height, so SetTargetHeight clears the flag.
      SetTargetHeight(x, z, GetHeight(x, z));
      SetSampleStatus(x, z, SampleStatus.Interpolating, false);
    }

    /// <summary>
    /// Gets a flag value for a given sample
    /// </summary>
    /// <param name="x">x index</param>
    /// <param name="z">z index</param>
    /// <param name="flag">The flag to question</param>
    /// <returns>True is the flag is set on a sample</returns>
    public bool GetSampleStatus(int x, int z, SampleStatus flag)
    {
      return (_sampleData[x, z] & flag) == flag;
    }

    /// <summary>
    /// Sets a flag value for a given sample
    /// </summary>
    /// <param name="x">x index</param>
    /// <param name="z">z index</param>
    /// <param name="flag">The flag to set</param>
    /// <param name="newStatus">The new flag value</param>
    public void SetSampleStatus(int x, int z, SampleStatus flag, bool newStatus = true)
    {
      if (x < 0 || z < 0 || x >= _numSamplesX || z >= _numSamplesZ)
      {
        return;
      }

      if (newStatus)
      {
        Sample s = new Sample(x, z);
        switch (flag)
        {
          case SampleStatus.UnderModifier:
            // UnderModifier marks a whole square around the sample, not just the sample. With
            // activeAreaOffsetSamples = 2 that is up to 5 x 5 = 25 samples, fewer at the edges.
            ActivateUnderModifiedSample(x, z);
            break;
          case SampleStatus.Interpolating:
            // The list is only appended when the flag was not already set, so a sample appears in
            // _interpolatingSamples at most once while the flag stays on. Setting the flag before
            // adding would break this.
            if (!GetSampleStatus(x, z, flag))
            {
              _interpolatingSamples.Add(s);
            }
            break;
          case SampleStatus.NeedsErosionCheck:
            if (!GetSampleStatus(x, z, flag))
            {
              _needErosionSamples.Add(s);
            }
            break;
          default:
            break;
        }
        _sampleData[x, z] |= flag;
      }
      else
      {
        //Substract flag
        _sampleData[x, z] &= ~flag;
        // Clearing Modified, UnderModifier or Interpolating always queues the sample for an
        // erosion check, because each means its height may have changed or a tool has left it.
        // Clearing NeedsErosionCheck queues nothing, so the recursion ends after one level.
        switch (flag)
        {
          case SampleStatus.Modified:
            SetSampleStatus(x, z, SampleStatus.NeedsErosionCheck, true);
            break;
          case SampleStatus.UnderModifier:
            SetSampleStatus(x, z, SampleStatus.NeedsErosionCheck, true);
            break;
          case SampleStatus.Interpolating:
            SetSampleStatus(x, z, SampleStatus.NeedsErosionCheck, true);
            break;
          default:
            break;
        }
      }
    }

    /// <summary>
    /// Will set all samples into the active area around the position indicated by sampleX and sampleZ.
    /// </summary>
    /// <param name="in_x">X position of a sample</param>
    /// <param name="in_z">Z position of a sample</param>
    private void ActivateUnderModifiedSample(int in_x, int in_z)
    {
      for (int x = in_x - activeAreaOffsetSamples; x <= in_x + activeAreaOffsetSamples; ++x)
      {
        if (x >= 0 && x < _numSamplesX)
        {
          for (int z = in_z - activeAreaOffsetSamples; z <= in_z + activeAreaOffsetSamples; ++z)
          {
            if (z >= 0 && z < _numSamplesZ)
            {

              // Only samples not yet flagged are added, so _underModifiedSamples holds each sample
              // once and ClearUnderModifierSamples clears each flag exactly once.
              if (!GetSampleStatus(x, z, SampleStatus.UnderModifier))
              {
                _underModifiedSamples.Add(new Sample(x, z));
              }
              _sampleData[x, z] |= SampleStatus.UnderModifier;
            }
          }
        }
      }
    }

    public float GetHeight(int x, int z, bool normalized = true, bool worldSpace = false)
    {
      float result = _internalTerrain.GetHeight(x, z);
      if (!normalized)
      {
        result *= (_maxSizeY);
      }
      if (worldSpace)
      {
        result += transform.position.y;
      }
      return result;
    }

    /// <summary>
    /// Returns the target height for a sample
    /// </summary>
    /// <param name="x">X index of the sample</param>
    /// <param name="z">Z index of the sample</param>
    /// <param name="normalized">True if you want a value in normalized range (0 to 1)</param>
    /// <returns>Target height for a sample</returns>
    public float GetTargetHeight(int x, int z, bool normalized = true)
    {
      float result = _targetHeights[x, z];
      if (!normalized)
      {
        result *= (_maxSizeY);
      }
      return result;
    }

    public float GetTerrainTopPos(bool worldPosition = false)
    {
      float maxHeight = _internalTerrain.GetBounds().max.y;

      if (worldPosition)
      {
        maxHeight += transform.position.y;
      }

      // With visual merge, the reported top is lowered by the merge distance.
      if (_terrainRenderer.enableVisualMerge)
      {
        maxHeight -= _terrainRenderer.visualMergeDistance;
      }

      return maxHeight;
    }

    #endregion setting_heights

    #region Update

    float _interpolationThreshold = 0.0001f;

    /// <summary>
    /// Terrain interpolates to the target height over time. Target height can be set calling SetTargetHeight.
    /// </summary>
    private void InterpolateCurrentToTargetHeight()
    {
      if (_interpolatingSamples.Count == 0)
      {
        return;
      }

      //Relative displacement each step
      float interpolationDisplacement = interpolationSpeed * Time.fixedDeltaTime;

      _interpolatingSamplesBackup.Clear();

      foreach (Sample t in _interpolatingSamples)
      {
        float currentHeight = _internalTerrain.GetHeight(t.x, t.z);
        float diffWithTarget = _targetHeights[t.x, t.z] - currentHeight;
        float absDiff = Mathf.Abs(diffWithTarget);

        if (absDiff > _interpolationThreshold)
        {
          //Missing direction to reach the target
          float interpolationStep = interpolationDisplacement * Mathf.Sign(diffWithTarget);

          //We do not want to overshoot over the target
          if (Mathf.Abs(interpolationStep) > absDiff)
          {
            SetHeight_Internal(t.x, t.z, _targetHeights[t.x, t.z]);
            SetSampleStatus(t.x, t.z, SampleStatus.Interpolating, false);
          }
          else
          {
            SetHeight_Internal(t.x, t.z, currentHeight + interpolationStep);
            _interpolatingSamplesBackup.Add(t);
          }
        }
        else
        {
          // Differences within _interpolationThreshold snap straight to the target so the sample
          // does not creep forward indefinitely.
          SetHeight_Internal(t.x, t.z, _targetHeights[t.x, t.z]);
          SetSampleStatus(t.x, t.z, SampleStatus.Interpolating, false);
        }
      }

      // The two lists are swapped rather than reallocated so no garbage is created each tick.
      // Samples that reached their target were dropped by not copying them over.
      _interpolatingSamples.Clear();
      List<Sample> tmp = _interpolatingSamples;
      _interpolatingSamples = _interpolatingSamplesBackup;
      _interpolatingSamplesBackup = tmp;
    }

    public void Cut(List<Manager.BornParticleData> pendingParticlesData, int x, int z, float height, bool isNormalized = true)
    {
      //calculate how much we remove
      float terrainHeight = GetHeight(x, z, isNormalized);
      //Cut only if necessary
      if (terrainHeight <= height)
      {
        return;
      }
      float finalHeight = SetHeight(x, z, height, isNormalized);
      // The target is reset so interpolation does not grow the cut sample back up.
      ResetTargetHeight(x, z);

      if (dustParticleSystem != null && UnityEngine.Random.Range(0, 1f) < dustProbabilityOnCut)
      {
        CreateDust(x, z);
      }

      // The cut height, terrain minus final, becomes a column of pending particles. The returned
      // value carries the leftover fraction for this sample into the next cut.
      float accumulatedCutPercentage = _particleGenerator.CreateParticleColumn(pendingParticlesData, x, z, terrainHeight - finalHeight,
      _accumulatedCutPercentages[x, z], isNormalized);
      //set new accumulated cut percentage
      _accumulatedCutPercentages[x, z] = accumulatedCutPercentage;
    }

    public void CreateDust(int sampleX, int sampleZ)
    {
      ParticleSystem nps = Instantiate(
        dustParticleSystem,
        GetPositionFromSample(sampleX, sampleZ, true, true),
        Quaternion.identity,
        transform);

      var main = nps.main;
      //Little variation for lifetime
      main.startLifetime = main.startLifetime.constant + UnityEngine.Random.Range(-1f, 1f);

      nps.Play();
    }

    public void CreateParticleColumn(List<Manager.BornParticleData> particleData, int x, int z, float height,
      bool isNormalized = true, float heightOffset = 0)
    {
      _particleGenerator.CreateParticleColumn(particleData, x, z, height, _accumulatedCutPercentages[x, z],
        isNormalized, heightOffset);
    }

    #endregion Update

    #region obi_particles
    /**
     * Notifies the particles that are in contact of the terrain collider. They can interact if they merge.
     */
    public void NotifyParticlesImpact(
      Obi.ObiSolver obiSolver,
      Manager.ContactData[] contactData,
      int[] contactIndices,
      int start,
      int end)
    {
      if (enableMerge)
      {
        _particleMerger.NotifyParticlesImpact(obiSolver, contactData, contactIndices, start, end);
      }
      // The renderer is notified even when merging is off, so visual merge still reacts to
      // contacts.
      _terrainRenderer.NotifyParticlesImpact(obiSolver, contactData, contactIndices, start, end);
    }
    #endregion

    #region updates

    IEnumerator EndOfFrameActions()
    {
      while (true)
      {
        yield return new WaitForEndOfFrame();

        if (enableErosion)
          ProcessNeedErosionSamples();

        ProcessModifiedSamples();
      }
    }

    private void ProcessNeedErosionSamples()
    {
      //Erosion is performed each erosionWaitTime seconds
      if (_erosionTimeCounter > erosionWaitTime)
      {
        _erosionTimeCounter = 0;
        // The samples are eroded first and their flags cleared afterwards. Clearing the
        // NeedsErosionCheck flag queues nothing new.
        _eroder.ErodeTerrain(_needErosionSamples);
        ClearNeedErosionSamples();
      }
      _erosionTimeCounter += Time.deltaTime;
    }

    /// <summary>
    /// The list being notified is swapped out before the flags are cleared. Clearing Modified
    /// queues erosion checks, and SetHeight calls during the event go into the fresh list instead
    /// of the one handed to listeners.
    /// </summary>
    private void ProcessModifiedSamples()
    {
      //Remove duplicates
      MathUtils.RemoveDuplicatesAndSortList(_modifiedSamples);

      List<int> tmp = _modifiedSamples;
      _modifiedSamples = _modifiedSamplesBackup;
      _modifiedSamplesBackup = tmp;

      // This clears the Modified flags of the swapped-in list, which holds the previous frame's
      // already-notified samples, and then empties it. The list passed to OnTerrainModified stays
      // intact until the next swap.
      ClearModifiedSamples();
      //Notify 
      if (_modifiedSamplesBackup.Count > 0)
      {
        // Listeners receive the backup list itself, not a copy, so it is reused two frames later;
        // anyone keeping the data must copy it.
        var data = new ModifiedTerrainData(Id, _modifiedSamplesBackup);
        OnTerrainModified?.Invoke(data);
      }
    }

    public void FrameStartupActions()
    {
      if (!_isInitialized)
      {
        return;
      }
      // UnderModifier flags last only one frame; modifiers must set them again each frame after
      // this call.
      ClearUnderModifierSamples();

      // The Obi collider height data is rebuilt only when a height changed since the last frame,
      // because rebuilding is costly.
      if (_isDirty)
      {
        //Update collider
        UpdateCollider();

        ((_obiCollider.Tracker) as ObiTerrainShapeTracker).UpdateHeightData();
        _obiCollider.UpdateIfNeeded(this, null);

        _isDirty = false;
      }
    }


    private void OnParticleMergedEvent(int id)
    {
      OnParticleMerged?.Invoke(id, _obiEmitter);
    }

    /// <summary>
    /// Just reset heightmap data to prevent changes
    /// </summary>
    internal void Reset()
    {
      _internalTerrain.Reset();
    }

    private void FixedUpdate()
    {
      if (!_isInitialized)
      {
        return;
      }
      // LOD and vegetation are refreshed at most every LODUpdateDelay seconds; a delay of 0
      // refreshes every tick.
      _LODUpdateDelayCounter -= Time.fixedDeltaTime;

      //Updates LOD and vegetation if necessary
      if (_LODUpdateDelayCounter <= 0)
      {
        _LODUpdateDelayCounter = LODUpdateDelay;
        _internalTerrain.UpdateLODandVegetation();
      }

      InterpolateCurrentToTargetHeight();
    }

    private void OnCollisionStay(Collision collision)
    {
      if (!enableCompaction)
      {
        return;
      }
      TerrainModifier t = collision.collider.GetComponent<TerrainModifier>();
      //If it is compactor an collides over the terrain
      if (t != null && t.ModifierType == TerrainModifier.Type.COMPACTOR)
      {
        _compactor.OnContact(t, collision);
      }
    }

    #endregion

    private List<int> particlesToGrow = new List<int>();

    #region editor
    private void OnDestroy()
    {
      StopCoroutine(EndOfFrameActions());

      if (_obiEmitter != null && _obiEmitter.EmitterMaterial != null)
      {
        DestroyImmediate(_obiEmitter.EmitterMaterial);
      }
    }
    #endregion
    /// <summary>
    /// Event triggered when initialization is completed
    /// </summary>
    public delegate void InitializeEvent();

    /// <summary>
    /// When the initialization of this terrain is completed
    /// </summary>
    public event InitializeEvent InitializedEvent;


    /// <summary>
    /// These are bit flags: a sample may hold several at once, so every value must stay a distinct
    /// power of two.
    /// </summary>
    [Flags]
    public enum SampleStatus
    {
      /// <summary>
      /// No flag
      /// </summary>
      None = 0,
      /// <summary>
      /// Samples generates changes on the terrain
      /// </summary>
      Modified = 1,
      /// <summary>
      /// Sample check if it needs erosion
      /// </summary>
      NeedsErosionCheck = 2,
      /// <summary>
      /// If it interpolates to maintain current target height
      /// </summary>
      Interpolating = 4,
      /// <summary>
      /// The sample is under a terrain modifier.
      /// </summary>
      UnderModifier = 8
    }

    public struct Sample
    {
      public int x, z;
      public Sample(int x, int z)
      {
        this.x = x;
        this.z = z;
      }
    }

    /// <summary>
    /// When terrains send data, they are normally accessed in off the main thread
    /// </summary>
    public struct ModifiedTerrainData
    {
      private readonly int _id;
      public List<int> modifiedSamples;

      public int id
      {
        get
        {
          return _id;
        }
      }

      /// <summary>
      /// Constructor
      /// </summary>
      public ModifiedTerrainData(int id, List<int> modifiedSamples)
      {
        _id = id;
        this.modifiedSamples = modifiedSamples;
      }
    }
  } //End of class
} //End of namespace
