/*
 * A debug component that sits beside a DeformableTerrain and exposes inspector switches for
 * testing it at runtime. OnEnable finds the Manager and the terrain, then waits for the terrain's
 * initialized event, and nothing runs until that event has set _isTerrainInitialized.
 * ExecuteSelectedAction only raises a flag, and the next FixedUpdate consumes it to run the one
 * chosen ActionType against the terrain, the particle merger or MeshUtils tests. Update moves and
 * clamps the selected sample and logs the total volume. OnDrawGizmos and OnGUI draw sample boxes,
 * target-height lines, bounds and readouts of the selected sample.
 */
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
	[RequireComponent(typeof(DeformableTerrain))]
	public class DebugUtils : MonoBehaviour
	{
		/// <summary>
		/// Returns the terrain cached in OnEnable, so it is null before the component is first
		/// enabled.
		/// </summary>
		public DeformableTerrain Terrain { get { return _terrain; } }

		[Header("GLOBAL")]
		[Tooltip("Writes on the console the sum of all masses from terrain height 0")]
		public bool PrintTerrainTotalVolume;
		[Tooltip("How often it prints stuff on the console")]
		public float PrintUpdateTime = 1.0f;
		[Tooltip("When the terrain needs to grow, it will display lines towards the target position")]
		public bool drawTargetHeights;

		[Header("BOUNDING BOX OPTIONS")]
		[Tooltip("Show the biggest bounding box of the terrain")]
		public bool drawMaximumBoundingBox;
		[Tooltip("Show the bounding box of the terrain")]
		public bool drawBoundingBox;
		[Tooltip("Which color to use for the bounding box")]
		public Color maximumBoundingBoxColor = Color.red;
		[Tooltip("Which color to use for the bounding box")]
		public Color boundingBoxColor = Color.black;

		[Header("DISCRETE SHADING OPTIONS")]
		[Tooltip("Draw a mesh made out of boxes that represent the samples of the terrain. Disable the Terrain Renderer to see it better.")]
		public bool drawDiscreteMesh;
		public bool drawSampleStatus;
		[Tooltip("Special samples will have a different color")]
		public DeformableTerrain.SampleStatus sampleStatusType;
		[Tooltip("Draw the gradient depending on the colors the level of compaction. Choose color using the gradient")]
		public bool drawCompactionLevel;
		[Tooltip("Draw the gradient depending on how much a particle is likely to appear when cutting, it is accumulated.")]
		public bool drawAccumulatedCut;

		[Tooltip("the separation between boxes")]
		public float representationWidthOffset = 0.2f;
		[Tooltip("The height of the boxes")]
		public float representationHeight = 0.1f;
		[Tooltip("Which color to use for samples")]
		public Color sampleBaseColor = Color.white;
		[Tooltip("highlighted samples of the chosen type will be this color")]
		public Color drawSampleStatusColor = Color.green;
		[Tooltip("Color for the compaction values from 0 to 1")]
		public Gradient compactionColorGradient = new Gradient();
		[Tooltip("Color for the accumulation cut color values from 0 to 1")]
		public Gradient accumulatedCutColorGradient = new Gradient();

		[Header("ACTIONS")]
		[Tooltip("The type of effects to test. Read the script to see the list of actions")]
		public ActionType actionToPerform;
		/// <summary>
		/// Update clamps these to [0, NumSamples - 1] each frame, and they select the sample that
		/// most actions and the readouts use.
		/// </summary>
		public int CurrentSampleX; // current indices for editor purposes
		public int CurrentSampleZ;
		[Tooltip("If you press the keyboard arrows on the Game window the selected sample will change")]
		public bool SelectSampleWithArrows;
		[Tooltip("The current sample will be highlighted as a little box on the terrain")]
		public bool DrawCurrentSample;
		[Tooltip("Display the height, compaction of the current sample in the Game view")]
		public bool DisplayCurrentSampleData;
		[Tooltip("The height offset from the ground to start creating the column of particles")]
		public float startHeightOffset;
		/// <summary>
		/// The column size passed to CreateParticleColumn is ParticleDiameter times this count,
		/// e.g. 3 × 0.1 = 0.3.
		/// </summary>
		public int NumberOfParticlesToGenerate = 1;
		[Tooltip("Height is given from 0 to 1 (maximum height on terrain settings) or in world space units")]
		public bool IsHeightNormalized;
		/// <summary>
		/// Read by the four SET_* actions and SET_HEIGHT_AND_ERODE, and taken as normalized or as
		/// world units according to IsHeightNormalized.
		/// </summary>
		public float Height; // height to apply to the current sample
		[Range(-0.5f, 0.5f)]
		[Tooltip("Where it is around the center of the sample (-0.5 on the left, 0.5 on the right)")]
		public float xPercentage;
		[Range(-0.5f, 0.5f)]
		[Tooltip("Where it is around the center of the sample (-0.5 on the bottom, 0.5 on the top)")]
		public float zPercentage;
		[Tooltip("The offset between pairs of vertices for the double mesh. Has to be more than 0")]
		public float doubleMeshOffset;
		[Tooltip("This transform will be moving the fake particle after executing Create Fake Particle action")]
		public Transform fakeParticleTransform;
		[Tooltip("The volume assigned to the fake particle, if present. It will be calculated at first, then you can modify it")]
		public float FakeParticleVolume;
		/// <summary>
		/// Seconds between arrow-key steps, so holding a key moves the selection about once every
		/// 0.1 s.
		/// </summary>
		private float arrowSelectCounterMax = 0.1f;

		public enum ActionType
		{
			CREATE_RANDOM_PARTICLE,
			CREATE_PARTICLES,
			CREATE_FAKE_PARTICLE,
			SET_HEIGHT,
			SET_HEIGHT_OFFSET,
			SET_TARGET_HEIGHT,
			SET_TARGET_HEIGHT_OFFSET,
			SET_HEIGHT_AND_ERODE,
			MERGE_PARTICLE,
			CUT,
			CUT_ALL,
			MOVE_FAKE_PARTICLE_TO_LOWEST_POSITION_ON_SAMPLE,
			RUN_UNIT_TESTS
		}

		/// <summary>
		/// Holds the 20-point font used by the OnGUI labels.
		/// </summary>
		GUIStyle style;
		DeformableTerrain _terrain;
		Manager _manager;
		Color[] sampleCompactionColors;
		/// <summary>
		/// ExecuteSelectedAction sets this and FixedUpdate clears it, so each press runs its action
		/// once, in a physics step.
		/// </summary>
		bool _actionPressed;
		float arrowSelectCounter;
		/// <summary>
		/// CreateFakeParticle sets this to true, and nothing here sets it back, so pinning
		/// continues for the component's lifetime.
		/// </summary>
		bool drawFakeParticle;
		bool _isTerrainInitialized;
		float printTimeCounter;

		/// <summary>
		/// The handler is subscribed before IsInitialized is checked, so a terrain that initializes
		/// later still triggers it. If the terrain is already initialized, the direct call runs the
		/// handler, which also unsubscribes itself.
		/// </summary>
		private void OnEnable()
		{
			_manager = FindObjectOfType<Manager>();
			_terrain = GetComponent<DeformableTerrain>();

			style = new GUIStyle();
			style.fontSize = 20;

			_terrain.InitializedEvent += OnTerrainInitialized;
			
			if (_terrain.IsInitialized)
				OnTerrainInitialized();
		}

		/// <summary>
		/// Runs once per subscription because it removes itself. The colour buffer gets one entry
		/// per sample, e.g. 64 × 64 samples give 4096 entries. The fake particle volume defaults to
		/// one sample's area times a particle diameter, e.g. 0.5 × 0.5 × 0.1 = 0.025.
		/// </summary>
		void OnTerrainInitialized()
		{
			FakeParticleVolume = _terrain.SampleSizeX * _terrain.SampleSizeZ * _terrain.ParticleDiameter; 
			_isTerrainInitialized = true;
			sampleCompactionColors = new Color[_terrain.NumSamplesX * _terrain.NumSamplesZ];
			_terrain.InitializedEvent -= OnTerrainInitialized;
		}

		private void FixedUpdate()
		{
			if (!_isTerrainInitialized)
				return;

			if (_actionPressed)
			{
				// The flag is cleared before the switch, so one press executes once even if the
				// action is slow.
				_actionPressed = false;
				// Used only by CREATE_RANDOM_PARTICLE. Next has an exclusive upper bound, so the
				// random indices stay within [0, NumSamples - 1].
				System.Random r = new System.Random();
				
				switch (actionToPerform)
				{
					case ActionType.CREATE_RANDOM_PARTICLE:
						_terrain.CreateParticleColumn(_manager._pendingParticlesData,
							r.Next(0, _terrain.NumSamplesX),
							r.Next(0, _terrain.NumSamplesZ),
							_terrain.ParticleDiameter, false, 0f);
						break;
					case ActionType.CREATE_PARTICLES:
						_terrain.CreateParticleColumn(_manager._pendingParticlesData,
							CurrentSampleX,
							CurrentSampleZ,
							_terrain.ParticleDiameter * NumberOfParticlesToGenerate, false, startHeightOffset);
						break;
					case ActionType.CREATE_FAKE_PARTICLE:
						CreateFakeParticle();
						break;
					// Both height-changing actions follow with ResetTargetHeight, whereas the
					// SET_TARGET_* actions change only the target.
					case ActionType.SET_HEIGHT:
						_terrain.SetHeight(CurrentSampleX, CurrentSampleZ, Height, IsHeightNormalized);
						_terrain.ResetTargetHeight(CurrentSampleX, CurrentSampleZ);
						break;
					case ActionType.SET_HEIGHT_OFFSET:
						_terrain.SetHeightOffset(CurrentSampleX, CurrentSampleZ, Height, IsHeightNormalized);
						_terrain.ResetTargetHeight(CurrentSampleX, CurrentSampleZ);
						break;
					case ActionType.SET_TARGET_HEIGHT:
						_terrain.SetTargetHeight(CurrentSampleX, CurrentSampleZ, Height, IsHeightNormalized);
						break;
					case ActionType.SET_TARGET_HEIGHT_OFFSET:
						_terrain.SetTargetHeightOffset(CurrentSampleX, CurrentSampleZ, Height, IsHeightNormalized);
						break;
					case ActionType.SET_HEIGHT_AND_ERODE:
						// set the height, only the next step will have to check for erosion
						_terrain.SetHeight(CurrentSampleX, CurrentSampleZ, Height, IsHeightNormalized);
						_terrain.SetSampleStatus(CurrentSampleX, CurrentSampleZ, DeformableTerrain.SampleStatus.NeedsErosionCheck, true);
						break;
					case ActionType.MERGE_PARTICLE:
						_terrain._particleMerger.MergeParticleTest(CurrentSampleX, CurrentSampleZ, xPercentage, zPercentage);
						break;
					case ActionType.CUT:
						_terrain.Cut(_manager._pendingParticlesData, CurrentSampleX, CurrentSampleZ, 0, true);
						break;
					case ActionType.CUT_ALL:
						// Calls Cut once for every sample within a single physics step,
						// NumSamplesX × NumSamplesZ calls in total.
						for (int i = 0; i < _terrain.NumSamplesX; i++)
						{
							for (int j = 0; j < _terrain.NumSamplesZ; j++)
							{
								_terrain.Cut(_manager._pendingParticlesData, i, j, 0, true);
							}
						}
						break;
					case ActionType.MOVE_FAKE_PARTICLE_TO_LOWEST_POSITION_ON_SAMPLE:
						// The returned offset is added to the y of the sample's position, which
						// places the fake particle's transform that far above the sample.
						float heightOffset = MeshUtils.FindMinParticleHeightWithNoCollision(_terrain, _terrain.ParticleRadius,
																CurrentSampleX, CurrentSampleZ,
																_terrain.NumSamplesX, _terrain.NumSamplesZ);
						Vector3 pos = _terrain.GetPositionFromSample(CurrentSampleX, CurrentSampleZ, true, true);
						pos.y += heightOffset;
						fakeParticleTransform.position = pos;
						break;
					case ActionType.RUN_UNIT_TESTS:
						Debug.Log(">>>>> RUNNING UNIT TESTS FOR DEFORMABLE TERRAINS <<<<<");
						Debug.Log("If any unit test fails, an error will be shown afterwards");
						MeshUtils.Test_GetPerpendicularVector();
						MeshUtils.Test_GetHeightOnVector();
						MeshUtils.Test_FindMinParticleHeightWithNoCollision();
						break;
				}
			}

			// Every physics step, the emitter's first particle gets zero velocity and zero inverse
			// mass and is moved to the transform. This makes the solver treat it as immovable
			// while it follows the transform.
			if (drawFakeParticle)
			{
				int fakeParticleIndex = _terrain._obiEmitter.particleIndices[0];
				_terrain._obiSolver.velocities[fakeParticleIndex] = Vector3.zero;
				_terrain._obiSolver.invMasses[fakeParticleIndex] = 0;
				_terrain._obiSolver.positions[fakeParticleIndex] = fakeParticleTransform.position;
			}
		}

		private void Update()
		{
			if (!_isTerrainInitialized)
				return;

			// Clamping happens before the arrow handling and before OnGUI reads the indices, so
			// both use in-range samples even after an out-of-range inspector edit.
			CurrentSampleX = Mathf.Clamp(CurrentSampleX, 0, _terrain.NumSamplesX - 1);
			CurrentSampleZ = Mathf.Clamp(CurrentSampleZ, 0, _terrain.NumSamplesZ - 1);

			if (SelectSampleWithArrows)
			{
				// The timer runs while SelectSampleWithArrows is on, even when no key is held.
				arrowSelectCounter += Time.deltaTime;
				if (arrowSelectCounter > arrowSelectCounterMax)
				{
					arrowSelectCounter = 0;

					// Only one arrow is applied per step, checked in the order left, right, down,
					// up. The ternaries add 0 at an edge, so the index never leaves the grid.
					if (Input.GetKey(KeyCode.LeftArrow))
						CurrentSampleX -= CurrentSampleX > 0 ? 1 : 0;
					else if (Input.GetKey(KeyCode.RightArrow))
						CurrentSampleX += CurrentSampleX < _terrain.NumSamplesX - 1	? 1 : 0;
					else if (Input.GetKey(KeyCode.DownArrow))
						CurrentSampleZ -= CurrentSampleZ > 0 ? 1 : 0;
					else if (Input.GetKey(KeyCode.UpArrow))
						CurrentSampleZ += CurrentSampleZ < _terrain.NumSamplesZ - 1	? 1 : 0;
				}
			}

			if (PrintTerrainTotalVolume)
			{
				printTimeCounter += Time.deltaTime;
				if (printTimeCounter > PrintUpdateTime)
				{
					printTimeCounter = 0;
					// Volume is the sum of each sample's height times the sample area, e.g. an
					// area of 0.25 with heights 1 and 2 gives 0.75.
					float sampleArea = _terrain.SampleSizeX * _terrain.SampleSizeZ;
					float totalVolume = 0;
					for (int x = 0; x < _terrain.NumSamplesX; x++)
					{
						for (int z = 0; z < _terrain.NumSamplesZ; z++)
						{
							totalVolume += _terrain.GetHeight(x, z, false, false) * sampleArea;
						}
					}
					Debug.Log(totalVolume);
				}
			}
		}

		private void OnDrawGizmos()
		{
			// Gizmos are also drawn in edit mode, before the terrain exists or is initialized, so
			// drawing is limited to play mode with a ready terrain.
			if (!enabled || !Application.isPlaying || _terrain == null || !_terrain.IsInitialized)
				return;

			if (drawTargetHeights)
			{
				
				for (int x = 0; x < _terrain.NumSamplesX; x++)
				{
					for (int z = 0; z < _terrain.NumSamplesZ; z++)
					{
						float targetHeight = _terrain.GetTargetHeight(x, z, false);
						Vector3 pos = _terrain.GetPositionFromSample(x, z, true, false);
						// Only samples whose height differs from the target get a yellow line,
						// running from the current height to the target. Both points are offset by
						// the object's position.
						if (!Mathf.Approximately(pos.y, targetHeight))
						{
							Vector3 upwards = new Vector3(0,targetHeight - pos.y,0);
							Debug.DrawLine(transform.position + pos, transform.position + pos + upwards, Color.yellow);
						}
					}
				}
			}

			// When the discrete mesh is drawn, the current sample is coloured red inside
			// DrawDiscreteMesh instead, so this box would only overlap it.
			if (DrawCurrentSample && !drawDiscreteMesh)
			{
				Vector3 currentSamplePos = _terrain.GetPositionFromSample(CurrentSampleX, CurrentSampleZ, true, true);
				Gizmos.color = Color.red;
				Gizmos.DrawCube(currentSamplePos, new Vector3(_terrain.SampleSizeX - representationWidthOffset, 
					representationHeight, _terrain.SampleSizeZ - representationWidthOffset));
			}

			if (drawDiscreteMesh)
			{
				DrawDiscreteMesh();
			}

			if (drawBoundingBox)
			{
				DrawBoundingBox();
			}

			if(drawMaximumBoundingBox)
			{
				DrawMaximumBoundingBox();
			}
		}

		void OnGUI()
		{
			// This checks the terrain directly rather than _isTerrainInitialized, so _terrain must
			// already have been assigned by OnEnable.
			if (!_terrain.IsInitialized)
				return;

			if (DisplayCurrentSampleData)
			{
				float height = _terrain.GetHeight(CurrentSampleX, CurrentSampleZ, false, false);
				float normalizedHeight = _terrain.GetHeight(CurrentSampleX, CurrentSampleZ, true, false);
				GUI.Label(new Rect(10, 10, 150, 20), "Height: " + CurrentSampleX + "," + CurrentSampleZ + " -> " + height + " / Normalized -> " + normalizedHeight, style);
				GUI.Label(new Rect(10, 35, 150, 20), "Compaction: " + CurrentSampleX + "," + CurrentSampleZ + " -> " + _terrain._compactor.GetCompactionRatio(CurrentSampleX, CurrentSampleZ), style);
			}
		}

		/// <summary>
		/// Execution is deferred to FixedUpdate, so several calls before the next physics step run
		/// the action only once.
		/// </summary>
		public void ExecuteSelectedAction()
		{
			_actionPressed = true;
		}

		/// <summary>
		/// Each box's colour is chosen by priority: the current sample first, then compaction,
		/// accumulated cut, sample status, and finally the base colour.
		/// </summary>
		void DrawDiscreteMesh()
		{
			Vector3 boxSize = new Vector3(_terrain.SampleSizeX - representationWidthOffset, representationHeight, _terrain.SampleSizeZ - representationWidthOffset);
			for (int i = 0; i < _terrain.NumSamplesX; i++)
			{
				for (int j = 0; j < _terrain.NumSamplesZ; j++)
				{
					if (DrawCurrentSample && CurrentSampleX == i && CurrentSampleZ == j)
					{
						Gizmos.color = Color.red;
					}
					else if (drawCompactionLevel)
					{
						float compaction = _terrain._compactor.GetCompactionRatio(i, j);
						// A compaction ratio outside [0, 1] is drawn red instead of being
						// evaluated on the gradient.
						if (compaction >= 0 && compaction <= 1)
							Gizmos.color = compactionColorGradient.Evaluate(compaction);
						else
							Gizmos.color = Color.red;
					}
					else if (drawAccumulatedCut)
					{
						float c = _terrain.GetAccumulatedCutPercentage(i, j);
						Gizmos.color = accumulatedCutColorGradient.Evaluate(c);
					}
					else if (drawSampleStatus)
					{
						Gizmos.color = _terrain.GetSampleStatus(i, j, sampleStatusType)
							? drawSampleStatusColor
							: sampleBaseColor;
					}
					else
					{
						Gizmos.color = sampleBaseColor;
					}

					Vector3 pos = _terrain.GetPositionFromSample(i, j, true, true);
					// Lowering the centre by half the box height puts the top face at the sample
					// height, e.g. a 0.1 box is centred 0.05 below it.
					pos.y -= representationHeight / 2;
					Gizmos.DrawCube(pos, boxSize);
				}
			}
		}

		void DrawBoundingBox()
		{
			Gizmos.color = boundingBoxColor;
			Gizmos.DrawWireCube(_terrain.Bounds.center, _terrain.Bounds.size);
		}

		void DrawMaximumBoundingBox()
		{
			Gizmos.color = maximumBoundingBoxColor;
			Gizmos.DrawWireCube(_terrain.MaximumBounds.center, _terrain.MaximumBounds.size);
		}

		/// <summary>
		/// Enabling the fake particle requires an empty emitter and an assigned transform, and each
		/// failure logs an error. The caller ignores the returned result.
		/// </summary>
		bool CreateFakeParticle()
		{
			if (_terrain._obiEmitter.ActiveParticles > 0)
			{
				Debug.LogError("Can only be used if there is no particle on the scene");
				return false;
			}

			if (fakeParticleTransform == null)
			{
				Debug.LogError("Assign a transform to the fake particle transform field");
				return false;
			}

			drawFakeParticle = true;
			return true;
		}
	}
}
