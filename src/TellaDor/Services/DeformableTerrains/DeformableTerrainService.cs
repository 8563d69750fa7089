/*
 * Links the scene's deformable-terrain Manager to the service flow and keeps terrain heights and
 * loose particles matched between the simulation side and the instructor side over the network.
 * InitializeInScene finds the Manager and, in simulation mode, registers vehicle colliders and the
 * cargo manager; InitNet then wires message handlers and terrain load events according to the
 * mode. On the simulation side each modification adds encoded vertex indices to a pending list,
 * which is folded into a sorted, duplicate-free history whenever a status is built. Heights are
 * read at send time and packed with the index into one int. The instructor side requests the full
 * status once, applies every received int to its terrains and feeds particle frames to the shared
 * TransformDataCompressor. FinalizeInScene removes the subscriptions and stops the particle send
 * loop.
 */
using DeformableTerrainSystem;
using TellaDor.Core;
using TellaDor.Services.Network;
using TellaDor.Services.Network.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.DeformableTerrains
{
    public class DeformableTerrainService : MonoService, IDeformableTerrainsOperationsService
    {
        [Inject] private TellaDor.SimulatorModes.ISimulatorModes _simulatorModes;
        [Inject] private VehicleDynamics.IVehicleService _vehicleService = null;

        VPPIntegration physicsVehicle;

        public event Action IsVehiclePoolReady;

        /// <summary>
        /// Event payload carrying the compressed vertex ints of one status build;
        /// CompressVertexData gives the layout of each value.
        /// </summary>
        public class TileModifiedEventArgs : EventArgs
        {
            public int[] VertexesCompressed;

            public TileModifiedEventArgs(int[] vertexesCompressed)
            {
                VertexesCompressed = vertexesCompressed;
            }

            ~TileModifiedEventArgs()
            {
                VertexesCompressed = null;
            }
        }

        /// <summary>
        /// The single scene Manager; every terrain lookup, particle query and registration below
        /// goes through it.
        /// </summary>
        private Manager _terrainManager;
        private SceneryCargoManager sceneryCargoManager;

        #region serverVariables

        [Inject] private INetworkMessageService netService = null;
        [Inject] private TellaDor.SimulatorModes.ISimulatorModes simMode = null;

        /// <summary>
        /// Ids returned by the client handler registrations, kept so NetDispose can unregister
        /// exactly those handlers.
        /// </summary>
        private NetworkMessageID initialStatusMessageId;
        private NetworkMessageID tileModifiedMessageId;
        private NetworkMessageID particlesDataMessageId;

        /// <summary>
        /// _initialrequest makes the client ask for the full status only once; _initialStatusSent
        /// holds back per-modification sends on the server until the first full status has gone
        /// out.
        /// </summary>
        private bool _initialrequest = false, _initialStatusSent = false;
        /// <summary>
        /// Both lists hold encoded values (vertex index times 10 plus terrain id). modifiedVertices
        /// is the set pending since the last status build and backUpVertices is the whole history.
        /// Both are created only in simulation mode, so building a status needs that mode.
        /// </summary>
        private List<int> modifiedVertices, backUpVertices;
        /// <summary>
        /// Terrain cache shared by GetCompressedData and DecompressAndApplyVertexData for the value
        /// being processed.
        /// </summary>
        private DeformableTerrain currentTerrain;

        #endregion

        #region IService

        public override event ServiceReady OnServiceReady;
        public override event ServiceInitializationFailed OnServiceFailed;
        #endregion

        public override string ServiceName => "DeformableTerrainService";

        public event EventHandler<TileModifiedEventArgs> TileModifiedTerrain;

        public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
        {
            // The Manager is used directly here and is looked up again in InitNet.
            _terrainManager = FindObjectOfType<Manager>();
            _terrainManager.SetFakeMultiplierToParticlesDetector();

            if (_simulatorModes.IsSimulationMode())
            {

                // In simulation mode the main vehicle's VPPIntegration supplies the colliders that
                // are registered with the Manager for particles.
                VPPIntegration vehicleIntegration = _vehicleService.MainVehicle.Dynamics.VehicleTransform.Transform.GetComponent<VPPIntegration>();
                if (vehicleIntegration.layerChanger.otherLayers == null ||
                    vehicleIntegration.layerChanger.otherLayers.Length == 0)
                {

                    Debug.LogError("Check layers on VPPIntegration component. These layers will have an ObiCollider component added.");
                }
                else
                {
                    // Only the first entry of otherLayers is used, and disabled colliders are
                    // skipped.
                    foreach (Collider c in vehicleIntegration.layerChanger.otherLayers[0].colliders)
                    {
                        if (!c.enabled)
                        {
                            continue;
                        }

                        _terrainManager.RegisterParticleCollider(c);
                    }
                }

                // The SceneryCargoManager is expected on this GameObject. Only this branch stores
                // it, so GetCargoManager returns null in the other modes.
                sceneryCargoManager = GetComponent<SceneryCargoManager>();
                sceneryCargoManager.InitializedByService(this, netService, true);
            }
            else if (_simulatorModes.IsInstructorMode())
            {
            }
            else if (_simulatorModes.IsReplayMode())
            {
            }

            // Network wiring runs in every mode, after the collider registration. Readiness is
            // signalled only after this call.
            InitNet();

            IsServiceReady = true;
            OnServiceReady?.Invoke(this);
        }

        public void FinalizeInScene()
        {
            // NetDispose relies on the _terrainManager set by InitNet to remove the load and
            // unload handlers.
            NetDispose();
            // Stopping by name matches the string-based start in InitialStatusRequested; Unity's
            // string overload does not stop a coroutine that was started from an IEnumerator.
            StopCoroutine(nameof(SendParticlesData));
            // This field is null in instructor and replay modes, because only the simulation
            // branch assigns it.
            if (sceneryCargoManager.IsNotNull())
                this.sceneryCargoManager.Dispose();
        }

        public void OnExerciseEndInScene()
        {
        }

        public ISceneryCargoManager GetCargoManager()
        {
            return sceneryCargoManager;
        }

        public TSTrafficAI SpawnCargoDumper(int laneindex)
        {
            throw new NotSupportedException();
        }

        public void DisableDumper(object sender)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disabled terrains are ignored here; UnregisterTerrain makes no such check.
        /// </summary>
        public void RegisterTerrain(DeformableTerrain terrain)
        {
            if (!terrain.enabled)
            {
                return;
            }

            _terrainManager.RegisterTerrain(terrain);
        }

        /// <summary>
        /// Disabled modifiers are ignored, as with terrains.
        /// </summary>
        public void RegisterTerrainModifier(TerrainModifier modifier)
        {
            if (!modifier.enabled)
            {
                return;
            }

            _terrainManager.RegisterTerrainModifier(modifier);
        }

        public void UnregisterTerrain(DeformableTerrain terrain)
        {
            _terrainManager.UnregisterTerrain(terrain);
        }

        public void UnregisterTerrainModifier(TerrainModifier modifier)
        {
            _terrainManager.UnregisterTerrainModifier(modifier);
        }

        #region NetworkImplementation

        /// <summary>
        /// Particle frames per second. The send loop waits 1/stepsPerSecond between frames, and the
        /// compressor is built with the same rate.
        /// </summary>
        private float stepsPerSecond = 10.0f;
        /// <summary>
        /// Scale for packing heights: a height h in [0, 1) becomes floor(h times 1000), so heights
        /// travel in steps of 0.001. Both ends must use the same value or decoding mismatches.
        /// </summary>
        public int heightPrecisionOnNet = 1000;
        /// <summary>
        /// Multiplier that puts the terrain id in the lowest decimal digit of an encoded vertex, so
        /// terrain ids must be 0 to 9.
        /// </summary>
        const int terrainIdDataSize = 10;

        private void InitNet()
        {
            // If no Manager is found, the error is logged and no handlers or lists are set up.
            _terrainManager = FindObjectOfType<Manager>();
            if (_terrainManager == null)
            {
                Debug.LogError("Impossible to initialize network service for DeformableTerrains. Manager component not found. There must be one, and only one, on the scene.");
                return;
            }

            // Subscribed first in every mode. When terrain 0 loads, the compressor is therefore
            // built before the client handler added below runs, because multicast delegates run in
            // subscription order.
            _terrainManager.OnTerrainLoaded += OnTerrainRegistered;

            // On the simulation side, initial-status requests are answered, tile changes and
            // particle frames are relayed to the other connections, and modifications are tracked
            // for each loaded terrain.
            if (simMode.IsSimulationMode())
            {
                netService.RegisterServerMessageHandler(NetMessageType.DEFORMABLEMESH_INITIALSTATUS, InitialStatusRequested);
                netService.RegisterServerBroadcastOthers<DeformableTerrainStatusNetMessage>(NetMessageType.DEFORMABLEMESH_TILEMODIFIED);
                netService.RegisterServerBroadcastOthers<ParticlesDataNetMessage>(NetMessageType.PARTICLES_DATA_RESPONSE);

                modifiedVertices = new List<int>();
                backUpVertices = new List<int>();

                _terrainManager.OnTerrainLoaded += OnTerrainRegisteredServer;
                _terrainManager.OnTerrainUnloaded += OnTerrainUnregisteredServer;
                // The ParticleDataRenderer is removed on this side; only the instructor branch
                // initialises one, in OnTerrainRegisteredClient.
                Destroy(GameObject.FindObjectOfType<ParticleDataRenderer>());
            }

            // On the instructor side, received heights and particle frames are applied, and the
            // initial status is requested once a terrain loads.
            if (simMode.IsInstructorMode())
            {
                GetComponent<SceneryCargoManager>().InitializedByService(this, netService, false);

                initialStatusMessageId = netService.RegisterClientMessageHandler<DeformableTerrainStatusNetMessage>(NetMessageType.DEFORMABLEMESH_INITIALSTATUS, InitialStatusReceived);
                tileModifiedMessageId = netService.RegisterClientMessageHandler<DeformableTerrainStatusNetMessage>(NetMessageType.DEFORMABLEMESH_TILEMODIFIED, TileModifiedReceived);
                particlesDataMessageId = netService.RegisterClientMessageHandler<ParticlesDataNetMessage>(NetMessageType.PARTICLES_DATA_RESPONSE, ParticlesDataReceived);

                _terrainManager.OnTerrainLoaded += OnTerrainRegisteredClient;
            }

            if (simMode.IsReplayMode())
            {
            }
        }

        private void NetDispose()
        {
            // Removing a handler that was never added does nothing for a C# event, so all three
            // terrain handlers are removed whatever the mode.
            _terrainManager.OnTerrainLoaded -= OnTerrainRegistered;

            if (simMode.IsInstructorMode())
            {
                netService.UnRegisterClientMessageHandler(initialStatusMessageId);
                netService.UnRegisterClientMessageHandler(tileModifiedMessageId);
                netService.UnRegisterClientMessageHandler(particlesDataMessageId);
            }
            else if (simMode.IsSimulationMode())
            {
                netService.UnRegisterServerMessageHandler(NetMessageType.DEFORMABLEMESH_INITIALSTATUS);
            }

            _terrainManager.OnTerrainLoaded -= OnTerrainRegisteredServer;
            _terrainManager.OnTerrainUnloaded -= OnTerrainUnregisteredServer;
            _terrainManager.OnTerrainLoaded -= OnTerrainRegisteredClient;
        }

        private TransformDataCompressor dataCompressor;

        private void OnTerrainRegistered(int terrainId)
        {
            // Only the load of terrain id 0 builds the compressor, sized from the Manager's
            // maximum particle count and particle size. Sending and receiving particle frames both
            // depend on it.
            if (terrainId == 0)
            {
                dataCompressor = new TransformDataCompressor(30.0f, _terrainManager.GetMaxParticles(), stepsPerSecond, _terrainManager.GetParticleSize());
            }
        }
        /// <summary>
        /// Routes each loaded terrain's modifications to OnTerrainModified; the unload handler
        /// removes that subscription.
        /// </summary>
        private void OnTerrainRegisteredServer(int terrainId)
        {
            _terrainManager.GetTerrain(terrainId).OnTerrainModified += OnTerrainModified;
        }
        private void OnTerrainUnregisteredServer(int terrainId)
        {
            _terrainManager.GetTerrain(terrainId).OnTerrainModified -= OnTerrainModified;
        }
        private void InitialStatusRequested(UnityEngine.Networking.NetworkMessage netmsg)
        {
            // Each initial-status request restarts the one endless particle-sending loop.
            StartCoroutine(SendMeshesStatus(netmsg));
            // Unity's StopCoroutine(string) only stops coroutines started with the string
            // overload, which is why the loop is started by name below.
            StopCoroutine(nameof(SendParticlesData));
            StartCoroutine(nameof(SendParticlesData));
        }

        /// <summary>
        /// The full accumulated history (backUpVertices) goes only to the requesting connection.
        /// Incremental tile updates are held back for 0.5 s afterwards so they don't arrive before
        /// it; the changes of those 0.5 s then go out folded into the history.
        /// </summary>
        private IEnumerator SendMeshesStatus(UnityEngine.Networking.NetworkMessage netmsg)
        {
            DeformableTerrainStatusNetMessage networkMessage = new DeformableTerrainStatusNetMessage();
            // Passing true also folds the pending vertices into the history and empties the
            // pending list before the message is sent.
            DeformableTerrainStatusData d = GetDeformableTerrainStatus(true);
            if (d != null)
            {
                networkMessage.Data = d;
                netService.ServerSendMessageToClient(netmsg.conn, NetMessageType.DEFORMABLEMESH_INITIALSTATUS, networkMessage);
            }
            yield return new WaitForSeconds(0.5f);
            InitialStatusSent();
        }
        private void InitialStatusSent()
        {
            // From here on, NetNotifyMeshTileModified sends each modification as it happens.
            _initialStatusSent = true;
            netService.ClientSendMessageToServer(NetMessageType.DEFORMABLEMESH_TILEMODIFIED, new DeformableTerrainStatusNetMessage { Data = GetDeformableTerrainStatus(true) });
        }
        /// <summary>
        /// Vertices must be added to the pending list before either notification. The net
        /// notification only reads that list; the tile-modified one then folds it into the history
        /// and clears it, so both carry the new vertices.
        /// </summary>
        private void OnTerrainModified(DeformableTerrain.ModifiedTerrainData data)
        {
            AddModifiedVerticesToList(data);
            NetNotifyMeshTileModified(data.id);
            NotifyTileModified(data.id, 0);

        }
        private void NotifyTileStatus(int terrainId)
        {
            DeformableTerrainStatusNetMessage networkMessage = new DeformableTerrainStatusNetMessage();
            DeformableTerrainStatusData d = new DeformableTerrainStatusData();
            d.VertexesCompressed = GetCompressedData(modifiedVertices);
            if (d != null)
            {
                networkMessage.Data = d;
                netService.ClientSendMessageToServer(NetMessageType.DEFORMABLEMESH_TILEMODIFIED, networkMessage);
            }
        }
        public void NetNotifyMeshTileModified(int terrainId, int tileindex = 0)
        {
            if (_initialStatusSent)
            {
                NotifyTileStatus(terrainId);
            }
        }
        /// <summary>
        /// Each sample index is encoded together with the terrain id. The list is then deduplicated
        /// and sorted, so a vertex touched repeatedly is sent only once. Example: samples 5 and 12
        /// on terrain 3 add 53 and 123.
        /// </summary>
        private void AddModifiedVerticesToList(DeformableTerrain.ModifiedTerrainData data)
        {
            foreach (int index in data.modifiedSamples)
            {
                int compressedVertexIndex = MergeVertexIndexAndTerrainId(index, data.id);
                modifiedVertices.Add(compressedVertexIndex);
            }
            MathUtils.RemoveDuplicatesAndSortList(modifiedVertices);
        }
        /// <summary>
        /// Merges pending into history, then compresses the history when initialStatus is true and
        /// the pending list otherwise. The pending list is cleared in both cases, but only after
        /// compression, so the returned data still holds it.
        /// </summary>
        public DeformableTerrainStatusData GetDeformableTerrainStatus(bool initialStatus = false)
        {
            DeformableTerrainStatusData status = new DeformableTerrainStatusData();
            MergeVerticesLists();
            status.VertexesCompressed = initialStatus ? GetCompressedData(backUpVertices) : GetCompressedData(modifiedVertices);
            modifiedVertices.Clear();
            return status;
        }
        /// <summary>
        /// Relies on dataCompressor, which exists only after terrain 0 has loaded. The three
        /// outputs of the compressor are gathered into one ParticlesData.
        /// </summary>
        public ParticlesData GetParticlesData(TransformDataCompressor.RawTransformData[] rawData)
        {
            TransformDataCompressor.CompressedTransformsData[] compressedData;
            TransformDataCompressor.PositionTransformDataCorrector[] corrector;
            float floatTimestamp;
            dataCompressor.GetCompressedData(rawData, out compressedData, out corrector, out floatTimestamp);

            return new ParticlesData
            {
                transformsData = compressedData,
                positionCorrector = corrector,
                timeStamp = floatTimestamp
            };
        }
        private TransformDataCompressor.RawTransformData[] GetRawData()
        {
            // Samples only the active particles, in the Manager's active-slot order.
            int nParticles = _terrainManager.GetNActiveParticles();
            TransformDataCompressor.RawTransformData[] rawData = new TransformDataCompressor.RawTransformData[nParticles];
            for (int i = 0; i < nParticles; i++)
            {
                int index = _terrainManager.GetActiveParticle(i);
                // The particle index is narrowed to short, so indices above 32767 do not come
                // through the cast unchanged.
                rawData[i].Id = (short)index;
                rawData[i].position = _terrainManager.GetParticlePosition(index);
                rawData[i].rotation = _terrainManager.GetParticleOrientation(index);
                rawData[i].scale = _terrainManager.GetParticleSize(index);
            }
            return rawData;
        }

        /// <summary>
        /// Sends every 1/stepsPerSecond seconds, which is 0.1 s with the default of 10. Frames with
        /// no corrector entries are skipped.
        /// </summary>
        IEnumerator SendParticlesData()
        {
            while (true)
            {
                ParticlesDataNetMessage networkMessage = new ParticlesDataNetMessage();
                ParticlesData d = GetParticlesData(GetRawData());
                if (d != null &&
                    d.positionCorrector.Length > 0)
                {
                    networkMessage.Data = d;
                    netService.ClientSendMessageToServer(NetMessageType.PARTICLES_DATA_RESPONSE, networkMessage);
                }

                yield return new WaitForSeconds(1.0f / stepsPerSecond);
            }
        }

        private void OnTerrainRegisteredClient(int terrainId)
        {
            // Erosion is switched off on each terrain loaded on this side.
            _terrainManager.GetTerrain(terrainId).enableErosion = false;
            // Requests the full status on the first terrain load only; later loads are stopped by
            // the _initialrequest guard.
            SendInitialRequest();

            ParticleDataRenderer renderer = GameObject.FindObjectOfType<ParticleDataRenderer>();

            if (renderer != null)
            {
                // The renderer gets the same dataCompressor that SetParticlesData feeds, so
                // received frames and rendering share its state.
                renderer.Init(dataCompressor, _terrainManager.GetParticleMesh(), _terrainManager.GetParticleMaterial(), _terrainManager.GetMaxParticles(), _terrainManager.GetParticleSize());
            }
        }
        private void SendInitialRequest()
        {
            if (!_initialrequest)
            {
                netService.ClientSendMessageToServer(NetMessageType.DEFORMABLEMESH_INITIALSTATUS, new EmptyNetMessage());
                _initialrequest = true;
            }
        }
        /// <summary>
        /// The initial and the incremental status messages are applied the same way: each int is
        /// decoded and its height is written.
        /// </summary>
        private void InitialStatusReceived(BaseNetMessage message)
        {
            DeformableTerrainStatusNetMessage m = message as DeformableTerrainStatusNetMessage;
            SetDeformableTerrainStatus(m);
        }
        private void TileModifiedReceived(BaseNetMessage message)
        {
            DeformableTerrainStatusNetMessage m = message as DeformableTerrainStatusNetMessage;
            SetDeformableTerrainStatus(m);
        }
        private void ParticlesDataReceived(BaseNetMessage message)
        {
            ParticlesDataNetMessage m = message as ParticlesDataNetMessage;
            SetParticlesData(m);
        }
        private void SetParticlesData(ParticlesDataNetMessage particleMessage)
        {
            TransformDataCompressor.CompressedTransformsData[] compressedData = particleMessage.Data.transformsData;
            TransformDataCompressor.PositionTransformDataCorrector[] corrector = particleMessage.Data.positionCorrector;

            // Received frames go into the shared compressor that the renderer was given in
            // OnTerrainRegisteredClient.
            dataCompressor.ProcessTransformsData(compressedData, corrector, particleMessage.Data.timeStamp);
        }

        private void SetDeformableTerrainStatus(DeformableTerrainStatusNetMessage deformableTerrainStatus)
        {
            foreach (int data in deformableTerrainStatus.Data.VertexesCompressed)
            {
                DecompressAndApplyVertexData(data);
            }
        }

        /// <summary>
        /// Resets every terrain through the Manager. The vertex lists held here are left as they
        /// are.
        /// </summary>
        public void RestoreTerrainInitialStatus()
        {
            _terrainManager.ResetAllTerrains();
        }

        /// <summary>
        /// Each value carries its own terrain id, so the target terrain comes from the decoded
        /// data.
        /// </summary>
        public void ApplyNetMessageDataToTerrain(int terrainId, int[] compressedData)
        {
            foreach (int insertData in compressedData)
            {
                DecompressAndApplyVertexData(insertData);
            }
        }

        private void OnTileModifiedCompressed(TileModifiedEventArgs e)
        {
            TileModifiedTerrain?.Invoke(this, e);
        }
        /// <summary>
        /// Builds a non-initial status, so only the pending vertices are compressed and the pending
        /// list is emptied. Subscribers to TileModifiedTerrain receive that compressed array.
        /// </summary>
        public void NotifyTileModified(int terrainId, int tileindex)
        {
            DeformableTerrainStatusData status = GetDeformableTerrainStatus();
            OnTileModifiedCompressed(new TileModifiedEventArgs(status.VertexesCompressed));
        }
        /// <summary>
        /// Packs the terrain id into the lowest decimal digit. Example: vertex 123 on terrain 2
        /// gives 123 times 10 plus 2 = 1232. Ids of 10 and up log an error and return -1 instead.
        /// </summary>
        private int MergeVertexIndexAndTerrainId(int vertexIndex, int terrainId)
        {
            if (terrainId >= terrainIdDataSize)
            {
                Debug.LogError("The terrain Id is bigger than " + terrainIdDataSize);
                return -1;
            }
            else
            {
                return (vertexIndex * terrainIdDataSize) + terrainId;
            }
        }
        /// <summary>
        /// Reverses the packing with integer division and remainder: 1232 gives vertex 123 and
        /// terrain 2.
        /// </summary>
        private void SplitVertexIndexAndTerrainId(int vertexPlusId, out int vertexId, out int zoneId)
        {
            vertexId = Mathf.FloorToInt(vertexPlusId / terrainIdDataSize);
            zoneId = vertexPlusId % terrainIdDataSize;
        }

        /// <summary>
        /// Heights are read at compression time, so the lists record only which vertices changed
        /// and the current height is what gets sent. The terrain is looked up again only when the
        /// terrain id differs from the previous entry's.
        /// </summary>
        private int[] GetCompressedData(List<int> verticesIndex)
        {
            int[] compressed = new int[verticesIndex.Count];

            int lastZoneId = -1;
            for (int i = 0; i < verticesIndex.Count; i++)
            {
                SplitVertexIndexAndTerrainId(verticesIndex[i], out int vertexId, out int zoneId);
                if (lastZoneId != zoneId)
                {
                    currentTerrain = _terrainManager.GetTerrain(zoneId);
                    lastZoneId = zoneId;
                }
                // The terrain turns the flat vertex index into grid coordinates before the height
                // is read.
                currentTerrain.FromOneToTwoDimensionIndex(vertexId, out int x, out int y);
                float newHeight = currentTerrain.GetHeight(x, y, true, false);
                compressed[i] = CompressVertexData(verticesIndex[i], newHeight);
            }

            return compressed;
        }
        /// <summary>
        /// The result is the encoded index times 1000 plus the height step. Example: 1232 with
        /// height 0.4567 gives 1232000 plus 456 = 1232456. Heights below 0 become 0, and heights of
        /// 1 or more become 999. The result must fit in an int, so with the default precision an
        /// encoded index up to 2147482 always fits.
        /// </summary>
        private int CompressVertexData(int vertexIndex, float newHeight)
        {
            vertexIndex *= heightPrecisionOnNet; // sacrificing spatial precision to win vertical precision
            int sqzHeigth = Mathf.FloorToInt(Mathf.Clamp(newHeight * heightPrecisionOnNet, 0, heightPrecisionOnNet - 1));

            return vertexIndex + sqzHeigth;
        }

        /// <summary>
        /// Reverses CompressVertexData. For 1232456, dividing by 1000 gives 1232, which is vertex
        /// 123 on terrain 2, and the remainder 456 is written as height 0.456. The decoded terrain
        /// becomes currentTerrain.
        /// </summary>
        public void DecompressAndApplyVertexData(int compressedData)
        {
            int extracIndex = Mathf.FloorToInt(compressedData / heightPrecisionOnNet);
            SplitVertexIndexAndTerrainId(extracIndex, out int compressedVertexId, out int compresedZoneId);
            currentTerrain = _terrainManager.GetTerrain(compresedZoneId);

            currentTerrain.FromOneToTwoDimensionIndex(compressedVertexId, out int x, out int y);

            int heightExtract = compressedData % heightPrecisionOnNet;
            float newHeight = (float)heightExtract / (float)heightPrecisionOnNet;
            currentTerrain.SetHeight(x, y, newHeight, true);
        }

        /// <summary>
        /// The history keeps each encoded vertex once and in ascending order, however often it is
        /// modified.
        /// </summary>
        private void MergeVerticesLists()
        {
            backUpVertices.AddRange(modifiedVertices);

            MathUtils.RemoveDuplicatesAndSortList(backUpVertices);
        }

        #endregion
    }
}
