/*
 * Connects an Obi particle solver with the registered DeformableTerrains and TerrainModifiers.
 * Start sizes the contact, volume and size arrays to the solver's maxParticles, then subscribes to
 * solver and emitter events. Each solver step begins with terrain and modifier startup work, then
 * emits the particles that terrain cuts queued in _pendingParticlesData. On each collision event,
 * every particle keeps its closest terrain contact, the solver indices are grouped into one
 * contiguous slice per terrain and each terrain is notified. Update shrinks particles queued by
 * KillParticle until they are small enough to kill.
 */
using System.Collections.Generic;
using Obi;
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
[RequireComponent(typeof(ObiSolver))]
[RequireComponent(typeof(ObiEmitter))]
[RequireComponent(typeof(ObiInstancedParticleRenderer))]
public class Manager : MonoBehaviour
{
  /// <summary>
  /// Event handlers receive the id assigned by RegisterTerrain.
  /// </summary>
  public delegate void TerrainLoadedHandler(int id);
  public event TerrainLoadedHandler OnTerrainLoaded;
  public event TerrainLoadedHandler OnTerrainUnloaded;

  [Tooltip("Speed at which the particles grow or decrease size when interpolating size")]
  public float particleSizeInterpolationSpeed = 0.1f;
  [Tooltip("Size at which particles start or end their lifes while growing or decreasing size")]
  public float particleMinimumSize = 0.01f;
  [Tooltip("When we register pieces to collide with particles on runtime, they will have this collision material set on the new Obi Collider")]
  public ObiCollisionMaterial _defaultObiCollisionMaterial;
  
  [Tooltip("Multiply the calculated mass by this value to change the value by a scaled fake one")]
  public float particleFakeMassMultiplier = 1.0f;

  /// <summary>
  /// Modifiers get a startup call at every solver step begin.
  /// </summary>
  private List<TerrainModifier> _terrainModifiers = new List<TerrainModifier>();

  private ObiSolver _obiSolver;
  private ObiEmitter _obiEmitter;
  private ObiInstancedParticleRenderer _obiParticleRenderer;
  /// <summary>
  /// Its distribution count decides how many pending particles EmitPendingParticles emits.
  /// </summary>
  protected internal ObiEmitterShape _obiEmitterShape;

  private List<DeformableTerrain> _deformableTerrains = new List<DeformableTerrain>();
  /// <summary>
  /// Layer of the first registered terrain; -1 until then.
  /// </summary>
  private int terrainsLayer = -1;

  /// <summary>
  /// Nearest terrain contact for one solver particle; distance float.MaxValue marks an empty slot.
  /// </summary>
  public struct ContactData
  {
    public DeformableTerrain terrain;
    public float distance;
    public float volume;
    public ContactData(DeformableTerrain terrain, float distance, float volume)
    {
      this.terrain = terrain;
      this.distance = distance;
      this.volume = volume;
    }
  };

  /// <summary>
  /// Indexed by solver particle index.
  /// </summary>
  private ContactData[] _contacts;
  /// <summary>
  /// Solver indices grouped by terrain, using the slices in TerrainContactData.
  /// </summary>
  private int[] _contactIndices;
  /// <summary>
  /// Volume carried by each particle, stored at emission from BornParticleData.
  /// </summary>
  private float[] _particleVolumes;
  /// <summary>
  /// 0 for a live particle; KillParticle sets -1, and the collision handler then ignores that
  /// particle.
  /// </summary>
  private float[] _particleSizes;

  /// <summary>
  /// counter first holds the number of particles touching this terrain, then serves as a fill
  /// cursor; sliceStart and sliceEnd are inclusive bounds in _contactIndices.
  /// </summary>
  private class TerrainContactData
  {
    public DeformableTerrain terrain;
    public TerrainCollider collider;
    public int counter;
    public int sliceStart;
    public int sliceEnd;
    public TerrainContactData(DeformableTerrain terrain, TerrainCollider collider)
    {
      this.terrain = terrain;
      this.collider = collider;
    }
  }
  private List<TerrainContactData> _terrainAndContactsDB = new List<TerrainContactData>();
  /// <summary>
  /// Remembers the last matched entry to skip the list search when contacts repeat the same
  /// collider.
  /// </summary>
  private TerrainContactData lastTerrainData = null;
  /// <summary>
  /// These two and lastContactId cache the last Obi collider lookup, so consecutive contacts with
  /// the same id skip the dictionary.
  /// </summary>
  private TerrainCollider lastContactTerrainCollider = null;
  private Component lastContactComponent = null;

  private int lastTerrainId = -1;

  /// <summary>
  /// Solver indices of particles shrinking toward removal.
  /// </summary>
  private List<int> _shinkingParticles = new List<int>();
  /// <summary>
  /// Swapped with _shinkingParticles in Update to reuse both lists instead of allocating.
  /// </summary>
  private List<int> _shrinkingParticlesBackup = new List<int>();

  private struct SizeInterpolationData
  {
    public int particleId;
    public float goalSize;
    public SizeInterpolationData(int id, float size)
    {
      particleId = id;
      goalSize = size;
    }
  }

  private int lastContactId = -1;

  /// <summary>
  /// Smallest particle radius among registered terrains; MaxValue so the first Min takes the first
  /// terrain's radius.
  /// </summary>
  private float _maxCommonParticleRadius = float.MaxValue;

  // Particles //
  private int _currentParticle = -1;

  void Start()
  {
    _obiSolver = GetComponent<ObiSolver>();

    // Both arrays hold one entry per solver slot, so a solver particle index can address them
    // directly.
    _contacts = new ContactData[_obiSolver.maxParticles];
    _contactIndices = new int[_obiSolver.maxParticles];

    // Register delegates for the needed events on Obi
    _obiSolver.OnCollision += OnSolverCollisionEvent;
    _obiSolver.OnStepBegin += OnSolverStepBegan;

    _obiEmitter = GetComponent<ObiEmitter>();
    _obiEmitter.OnKillParticle += OnParticleKilled;

    _obiParticleRenderer = GetComponent<ObiInstancedParticleRenderer>();

    _particleVolumes = new float[_obiSolver.maxParticles];
    _particleSizes = new float[_obiSolver.maxParticles];

    if (FindObjectsOfType<Manager>().Length > 1)
    {
      Debug.LogError("There is more than one Deformable Terrain Manager on the scene. There can be onle one, otherwise errors and repeated computation will happen.");
    }

    // Adds and links a basic shape when none exists, so EmitPendingParticles always has a
    // distribution to read.
    _obiEmitterShape = _obiEmitter.GetComponent<ObiEmitterShapeBasic>();
    if (_obiEmitterShape == null)
    {
      // Case when the particle shape does not exist
      _obiEmitterShape = _obiEmitter.gameObject.AddComponent<ObiEmitterShapeBasic>();
      _obiEmitterShape.Emitter = _obiEmitter;
    }

    _currentParticle = -1;
  }

  /// <summary>
  /// Uses Obi collision contacts both for particle detectors and to hand each terrain the particles
  /// that touch it.
  /// </summary>
  void OnSolverCollisionEvent(object sender, ObiSolver.ObiCollisionEventArgs e)
  {
    // Check if we have any collision with the terrain and save the data on the contact database
    int contactsCount = e.contacts.Count;
    if (contactsCount == 0)
    {
      return;
    }

    Oni.Contact[] contactsArray = e.contacts.Data;

    for (int i = 0; i < contactsCount; ++i)
    {
      int particleIndex = contactsArray[i].particle;

      if (_particleSizes[particleIndex] != 0)
      {
        continue; // Dont react to the particles that already born and are getting interpolated the size
      }

      // Check whether the hitted collider corresponds to a terrain or not
      TerrainCollider terrainCollider = null;
      if (contactsArray[i].other == lastContactId)
      {
        terrainCollider = lastContactTerrainCollider;
      }
      else
      {
        // Updates the cache; if the component is not a TerrainCollider, the cached collider
        // becomes null and later contacts with the same id take the detector path.
        ObiColliderBase.idToCollider.TryGetValue(contactsArray[i].other, out lastContactComponent);

        terrainCollider = lastContactComponent as TerrainCollider;

        lastContactTerrainCollider = terrainCollider;
        lastContactId = contactsArray[i].other;
      }

      if (terrainCollider == null)
      {
        // Some other thing was touched. Check if it is a ParticleDetector, which means a particle has been touched.
        ParticleDetector detector = lastContactComponent.GetComponent<ParticleDetector>();
        if (detector != null && contactsArray[i].distance < 0 /*is colliding*/)
        {
          // Emitter arrays such as life are indexed within the actor, not by solver index.
          int actorIndex = _obiSolver.particleToActor[particleIndex].indexInActor;

          // Change the volume of the terrain if there is any 
          if (detector.gatherVolume && _obiEmitter.life[actorIndex] > 0)
          {
            // Sphere volume from the first radius, e.g. radius 0.1 gives about 0.00419.
            float size = _obiSolver.principalRadii[particleIndex].x;
            float volume = (4f / 3f) * Mathf.PI * size * size * size;
            detector.ChangeVolume(volume);
          }

          if (detector.destroyParticlesOnContact)
          {
            KillParticle(_obiEmitter, actorIndex, false);
          }
        }

        continue;
      }

      // Keeps only the contact with the smallest absolute distance per particle; an empty slot
      // holds MaxValue, so its first terrain contact always wins.
      if (Mathf.Abs(contactsArray[i].distance) >= Mathf.Abs(_contacts[particleIndex].distance))
      {
        continue;
      }

      // Fill solver-indexed structure so we can then create contact slices for each terrain
      TerrainContactData terrainContactData = null;
      if (lastTerrainData != null && lastTerrainData.collider == terrainCollider)
      {
        terrainContactData = lastTerrainData;
      }
      else
      {
        foreach (TerrainContactData terrainData in _terrainAndContactsDB)
        {
          if (terrainCollider == terrainData.collider)
          {
            terrainContactData = terrainData;
            lastTerrainData = terrainData;
            break;
          }
        }
      }

      // A terrain collider that is not registered with this manager is skipped.
      if (terrainContactData == null)
      {
        continue;
      }

      // Check whether _contacts[particleIndex] is empty or not to add or not the number to counter
      if (_contacts[particleIndex].distance >= float.MaxValue)
      {
        terrainContactData.counter += 1;
      }

      _contacts[particleIndex] = new ContactData(terrainContactData.terrain, contactsArray[i].distance, _particleVolumes[particleIndex]);
    }

    // Fill the _contactIndices array
    if (_terrainAndContactsDB.Count == 0)
    {
      ClearContactInfo();
      return;
    }

    // Manage indices to stablish where each terrain has her particles interacting on solver in the array
    int sliceStart = 0;
    // Lays slices end to end in registration order, e.g. counters 3 and 2 give 0..2 and 3..4; a
    // counter of 0 gives sliceEnd = sliceStart - 1, an empty range.
    int sliceEnd = 0;
    foreach (TerrainContactData contactData in _terrainAndContactsDB)
    {
      sliceEnd = sliceStart + contactData.counter - 1;
      contactData.sliceStart = sliceStart;
      contactData.sliceEnd = sliceEnd;
      // Reset so the fill pass below can use the counter as the next free position in the slice.
      contactData.counter = 0;

      sliceStart = sliceEnd + 1;
    }

    // Fill contact and particle indices
    for (int i = 0; i < _contacts.Length; ++i)
    {
      ContactData contact = _contacts[i];
      if (contact.terrain == null)
      {
        continue;
      }

      TerrainContactData contactData = null;
      foreach (TerrainContactData db in _terrainAndContactsDB)
      {
        if (db.terrain == contact.terrain)
        {
          contactData = db;
          break;
        }
      }

      _contactIndices[contactData.sliceStart + contactData.counter] = i;
      ++contactData.counter;
    }

    // Notify resulting data to the deformable terrains
    foreach (TerrainContactData terrainContactData in _terrainAndContactsDB)
    {
      // Every terrain gets the shared arrays plus its own inclusive bounds, including terrains
      // whose range is empty.
      terrainContactData.terrain.NotifyParticlesImpact(_obiSolver, _contacts, _contactIndices, terrainContactData.sliceStart, terrainContactData.sliceEnd);
    }

    // Clearing here makes each collision event start from empty slots.
    ClearContactInfo();
  }

  /// <summary>
  /// Runs once per solver slot; it is also what first sets the empty MaxValue markers, from
  /// RegisterTerrain or from the handler when no terrain is registered.
  /// </summary>
  void ClearContactInfo()
  {
    for (int i = 0; i < _contacts.Length; ++i)
    {
      _contacts[i] = new ContactData(null, float.MaxValue, 0);
    }

    for (int i = 0; i < _contactIndices.Length; ++i)
    {
      _contactIndices[i] = -1;
    }

    foreach (TerrainContactData contactData in _terrainAndContactsDB)
    {
      contactData.counter = 0;
      contactData.sliceStart = 0;
      contactData.sliceEnd = 0;
    }
  }

  // This method allows DeformableTerrainDatabase to get the max number of possible active particles
  public int GetMaxParticles()
  {
    return _obiSolver.maxParticles;
  }

  // This method allows DeformableTerrainDatabase to get the global position of each particle
  public Vector3 GetParticlePosition(int solverIndex)
  {
    return _obiSolver.positions[solverIndex];
  }

  // This method allows DeformableTerrainDatabase to get the global orientation of each particle
  public Quaternion GetParticleOrientation(int solverIndex)
  {
    return _obiSolver.orientations[solverIndex];
  }

  // This method allows DeformableTerrainDatabase to get the sorted particle diameter
  public float GetParticleSize(int solverIndex)
  {
    return _obiSolver.principalRadii[solverIndex].x;
  }

  // This method allows to get the particle size of the manager, just in case it is not active yet and we want to know what size it is going to have
  public float GetParticleSize()
  {
    if (_deformableTerrains.Count <= 0)
    {
      Debug.LogError("Trying to gather the particle size without having registered any terrain. Returning size 1");
      return 1;
    }
    
    // Uses the first registered terrain's diameter.
    return _deformableTerrains[0].ParticleDiameter;
  }

  public Material GetParticleMaterial()
  {
    return _obiParticleRenderer.material;
  }

  public Mesh GetParticleMesh()
  {
    return _obiParticleRenderer.mesh;
  }

  // This method allows DeformableTerrainDatabase to know how many particles are currently active
  public int GetNActiveParticles()
  {
    return _obiEmitter.ActiveParticles;
  }

  // This method allows DeformableTerrainDatabase to know at any time which particle is active
  public int GetActiveParticle(int i)
  {
    return _obiEmitter.particleIndices[i];
  }

  /// <summary>
  /// Filled by TerrainModifier cuts through DeformableTerrain.Cut, and paired by index with the
  /// emitter shape's distribution points.
  /// </summary>
  public List<BornParticleData> _pendingParticlesData = new List<BornParticleData>();
  public struct BornParticleData
  {
    public bool startSmall;
    public float volume;
    public float maxParticleSize;
    public BornParticleData(float vol, bool small, float goalSize)
    {
      volume = vol;
      startSmall = small;
      maxParticleSize = goalSize;
    }
  }

  /// <summary>
  /// Runs at each solver step begin after terrains and modifiers have done their startup.
  /// </summary>
  public void EmitPendingParticles()
  {
    int distributionCount = _obiEmitterShape.distribution.Count;
    if (distributionCount <= 0)
    {
      return;
    }

    // for each pending particle object
    for (int i = 0; i < distributionCount; ++i)
    {
      // _currentParticle is the position of the last active particle in particleIndices; it rises
      // per emission and falls in OnParticleKilled, so this stops once the emitter is full.
      if (_currentParticle >= _obiEmitter.NumParticles - 1)
      {
        // Dont put more particles because it is full
        break;
      }

      // Emit particle
      _obiEmitter.EmitParticle(0);
      BornParticleData bornData = _pendingParticlesData[i];

      // Update volumes
      int particleIndex = _obiEmitter.particleIndices[++_currentParticle];
      _particleVolumes[particleIndex] = bornData.volume;

      // Update orientation
      Quaternion rotation = UnityEngine.Random.rotation;
      // Setting both the orientation and the rest orientation keeps the random rotation as the
      // particle's rest pose.
      _obiSolver.orientations[particleIndex] = rotation;
      _obiSolver.restOrientations[particleIndex] = rotation;

      Vector3 size = new Vector3(bornData.maxParticleSize, bornData.maxParticleSize, bornData.maxParticleSize);
      _obiSolver.principalRadii[particleIndex] = size;
      // Radii are written to the solver and to the emitter's own array, which is indexed within
      // the actor.
      _obiEmitter.principalRadii[_obiSolver.particleToActor[particleIndex].indexInActor] = size;

      // Marks the particle live, so the collision handler counts its terrain contacts.
      _particleSizes[particleIndex] = 0;
    }

    // Push the data
    _obiEmitter.PushDataToSolver(ParticleData.ACTIVE_STATUS); 

    // Clean the array to allow new emissions
    _obiEmitterShape.distribution.Clear();
    _pendingParticlesData.Clear();
  }

  /// <summary>
  /// Returns the volume stored at emission, looked up by solver index.
  /// </summary>
  public float GetParticleVolume(ObiEmitter emitter, int index)
  {
    return _particleVolumes[index];
  }

  /// <summary>
  /// With interpolate the particle shrinks in Update before dying; otherwise its life is set to 0
  /// at once.
  /// </summary>
  internal void KillParticle(ObiEmitter emitter, int actorIndex, bool interpolate)
  {
    if (interpolate)
    {
      _shinkingParticles.Add(emitter.particleIndices[actorIndex]);
    }
    else
    {
      _obiEmitter.life[actorIndex] = 0;
    }

    // Marks the particle as dying so collisions with it are ignored from now on.
    _particleSizes[emitter.particleIndices[actorIndex]] = -1;
  }

  /// <summary>
  /// Keeps _currentParticle in step with the emitter's active count.
  /// </summary>
  void OnParticleKilled(object sender, ObiEmitter.ObiParticleEventArgs e)
  {
    _currentParticle--;
  }

  /// <summary>
  /// Adds an ObiCollider if the object lacks one, then applies the default collision material when
  /// one is set.
  /// </summary>
  public void RegisterParticleCollider(Collider collider)
  {
    ObiCollider obiCollider = collider.gameObject.GetComponent<ObiCollider>();
    if (obiCollider == null)
    {
      obiCollider = collider.gameObject.AddComponent<ObiCollider>();
    }

    if (obiCollider == null)
    {
      Debug.LogError("Cannot register this collider (" + collider.gameObject.name + " as a particle collider for Obi on DeformableTerrains");
    }

    if (_defaultObiCollisionMaterial != null)
    {
      obiCollider.CollisionMaterial = _defaultObiCollisionMaterial;
    }
  }

  public void SetFakeMultiplierToParticlesDetector()
  {
    ParticleDetector[] detectors = FindObjectsOfType<ParticleDetector>();
    foreach (ParticleDetector detector in detectors)
    {
      // Writes the multiplier into every detector's density field.
      detector.density = particleFakeMassMultiplier;
    }
  }

  private void OnSolverStepBegan(object sender, System.EventArgs e)
  {
    // Start replace particle graphics
    foreach (DeformableTerrain terrain in _deformableTerrains)
    {
      terrain.FrameStartupActions();
    }

    // Start terrain tools things if possible
    foreach (TerrainModifier modifier in _terrainModifiers)
    {
      modifier.FrameStartupActions();
    }

    EmitPendingParticles();
  }

  private void OnDestroy()
  {
    _terrainAndContactsDB.Clear();

    _obiSolver.OnStepBegin -= OnSolverStepBegan;
    _obiSolver.OnCollision -= OnSolverCollisionEvent;
  }

  private void Update()
  {
    if (_deformableTerrains.Count <= 0)
    {
      return;
    }
    // Survivors go into the backup list, which becomes the active list after the swap at the end.
    _shrinkingParticlesBackup.Clear();

    // Avoid repeated particles in the list that could cause bug
    MathUtils.RemoveDuplicatesAndSortList(_shinkingParticles);

    // Change size of particles
    foreach (int particle in _shinkingParticles)
    {
      // E.g. radius 0.05, speed 0.1 and deltaTime 0.02 give 0.048; from 0.05 down to a minimum of
      // 0.01 takes about 0.4 s.
      float newSize = _obiSolver.principalRadii[particle].x - particleSizeInterpolationSpeed * Time.deltaTime;
      ObiSolver.ParticleInActor pInActor = _obiSolver.particleToActor[particle];

      if (newSize > particleMinimumSize)
      {
        _shrinkingParticlesBackup.Add(particle);

        Vector3 size = new Vector3(newSize, newSize, newSize);
        _obiSolver.principalRadii[particle] = size;
        pInActor.actor.principalRadii[pInActor.indexInActor] = size;
      }
      else
      {
        // Once at or below the minimum, the particle is killed right away and drops out of the
        // list.
        KillParticle(pInActor.actor as ObiEmitter, pInActor.indexInActor, false);
      }
    }

    List<int> tmp_array = _shinkingParticles;
    _shinkingParticles = _shrinkingParticlesBackup;
    _shrinkingParticlesBackup = tmp_array;
  }

  public void ResetAllTerrains()
  {
    foreach (DeformableTerrain terrain in _deformableTerrains)
    {
      terrain.Reset();
    }
  }

  /// <summary>
  /// Assigns ids from ++lastTerrainId, so they start at 0 and unregistering does not reuse them.
  /// </summary>
  public void RegisterTerrain(DeformableTerrain terrain)
  {
    if (terrainsLayer == -1)
    {
      terrainsLayer = terrain.gameObject.layer;
    }
    else if (terrain.gameObject.layer != terrainsLayer)
    {
      Debug.LogError("All deformable terrains registered in this Deformable Terrains Manager should have the same layer set. " + terrain.gameObject.name + " should have " + LayerMask.LayerToName(terrainsLayer));
    }

    _deformableTerrains.Add(terrain);
    terrain.Initialize(this, _obiSolver, _obiEmitter, ++lastTerrainId);

    if (_deformableTerrains.Count > 1)
    {
      // _maxCommonParticleRadius holds the smallest radius of the terrains registered before.
      if (!Mathf.Approximately(terrain.ParticleRadius, _maxCommonParticleRadius))
      {
        Debug.LogWarning("Particle Radius is different for each deformable terrain associated with the same Solver. This will give differences of mass calculation until this is fixed.");
      }
    }
    else
    {
      // The first terrain sets the emitter resolution on a copy of the material, e.g. diameter
      // 0.05 gives (1 / 0.5)^3 = 8.
      ObiEmitterMaterial mat = Instantiate(_obiEmitter.EmitterMaterial);
      float sphereVolume = Mathf.Pow(1f / (10 * terrain.ParticleDiameter), 3);
      mat.resolution = sphereVolume;
      _obiEmitter.EmitterMaterial = mat;
      mat.CommitChanges();
    }

    _maxCommonParticleRadius = Mathf.Min(_maxCommonParticleRadius, terrain.ParticleRadius);

    // Merged particles are killed with shrinking.
    terrain.OnParticleMerged += OnTerrainParticleMerged;
    _terrainAndContactsDB.Add(new TerrainContactData(terrain, terrain.Collider));
    // Resets all slots and slices so the new contact entry starts empty.
    ClearContactInfo();
    
    OnTerrainLoaded?.Invoke(terrain.Id);
  }

  /// <summary>
  /// Drops the terrain's contact entry and clears lastTerrainData so no removed entry stays cached.
  /// </summary>
  public void UnregisterTerrain(DeformableTerrain terrain)
  {
    // Unregister also the terrain with the contacts
    TerrainContactData terrainContact = null;
    foreach (TerrainContactData d in _terrainAndContactsDB)
    {
      if (d.terrain == terrain)
      {
        terrainContact = d;
      }
    }
    
    if (terrainContact != null)
    {
      _terrainAndContactsDB.Remove(terrainContact);
      lastTerrainData = null;
    }
    terrain.OnParticleMerged -= OnTerrainParticleMerged;
    
    // Raised before removal from _deformableTerrains, so GetTerrain(id) still finds the terrain
    // inside the handler.
    OnTerrainUnloaded?.Invoke(terrain.Id);
    
    // Send the call through the pipeline
    _deformableTerrains.Remove(terrain);
  }

  /// <summary>
  /// Like GetCollidingTerrain, this returns the first match in registration order, but tests
  /// MaximumBounds instead of Bounds.
  /// </summary>
  public DeformableTerrain GetNearestTerrain(Collider collider)
  {
    foreach (DeformableTerrain terrain in _deformableTerrains)
    {
      if (terrain.MaximumBounds.Intersects(collider.bounds))
      {
        return terrain;
      }
    }

    return null;
  }

  public DeformableTerrain GetUnderneathTerrain(Vector3 position)
  {
    foreach(DeformableTerrain terrain in _deformableTerrains)
    {
      if (terrain.IsPositionOverTerrain(position.x, position.z))
      {
        return terrain;
      }
    }

    return null;
  }

  public DeformableTerrain GetCollidingTerrain(Collider collider)
  {
    foreach (DeformableTerrain terrain in _deformableTerrains)
    {
      if (terrain.Bounds.Intersects(collider.bounds))
      {
        return terrain;
      }
    }

    return null;
  }

  public DeformableTerrain GetTerrain(int id)
  {
    foreach (DeformableTerrain terrain in _deformableTerrains)
    {
      if (terrain.Id == id)
      {
        return terrain;
      }
    }

    return null;
  }

  void OnTerrainParticleMerged(int id, ObiEmitter emitter)
  {
    KillParticle(emitter, id, true);
  }

  public void RegisterTerrainModifier(TerrainModifier modifier)
  {
    _terrainModifiers.Add(modifier);
    // A cut queues particle data in _pendingParticlesData; those particles are emitted at the next
    // solver step begin.
    modifier.OnTerrainCut += OnTerrainCut;
    modifier.Manager = this;
    modifier.IsInitialized = true;
  }

  void OnTerrainCut(DeformableTerrain terrain, int x, int z, float distance)
  {
    terrain.Cut(_pendingParticlesData, x, z, distance, false);
  }

  public void UnregisterTerrainModifier(TerrainModifier modifier)
  {
    _terrainModifiers.Remove(modifier);
  }
}
}
