/*
 * Keeps a rolling set of projected wound decals on a skinned mesh. Start instantiates the first
 * wound prefab as a child and builds the decal mesh and cutter from it. AddProjector adds a
 * projector, projects it onto the mesh of l_SkinnedMeshRenderer, cuts and offsets the result, and
 * calls UpdateDecals. UpdateDecals pushes the mesh to the decals instance only when the projector
 * count differs from last_decals. At the m_MaximumNumberOfProjectors cap, each new projector first
 * drops the oldest, and RemoveOldest sets last_decals to -1 so the next update runs.
 * l_SkinnedMeshRenderer must be assigned before AddProjector, as SetupDetailRenderers does.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Libaries;
using Edelweiss.DecalSystem;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class DecalRenderer : DetailRenderer
    {
        private DS_SkinnedDecals m_DecalsInstance;

        /// <summary>
        /// Projector count at the last mesh push; UpdateDecals compares it with
        /// m_DecalProjectors.Count to decide whether to rebuild, and -1 forces a rebuild on the
        /// next call.
        /// </summary>
        private int last_decals;
        private SkinnedDecalsMesh m_DecalsMesh;
        private SkinnedDecalsMeshCutter m_DecalsMeshCutter;
        /// <summary>
        /// Active projectors in insertion order, so index 0 is always the oldest, which is the one
        /// RemoveOldest takes.
        /// </summary>
        private List<SkinnedDecalProjector> m_DecalProjectors = new List<SkinnedDecalProjector>();
        [SerializeField]
        private int m_MaximumNumberOfProjectors = 10;
        [SerializeField]
        private float m_DecalProjectorOffset = 1f;
        [SerializeField]
        private Vector3 m_DecalProjectorScale = new Vector3(1f, 1f, 3f);
        [SerializeField]
        private float m_CullingAngle = 100f;
        [SerializeField]
        private float m_MeshOffset = 0.01f;
        public SkinnedMeshRenderer l_SkinnedMeshRenderer { get; set; }
        // Use this for initialization
        void Start()
        {
            // The decals object comes from the first entry of the wound prefab list and is
            // parented with zero local offset and rotation, so it follows this object.
            m_DecalsInstance = Instantiate(MaterialManager.Asset.WoundPrefabs[0]);
            m_DecalsInstance.transform.parent = transform;
            m_DecalsInstance.transform.localPosition = Vector3.zero;
            m_DecalsInstance.transform.localRotation = Quaternion.identity;
            m_DecalsInstance.UseVertexColors = false;

            // Abort if decals object does not exist.
            if (m_DecalsInstance == null)
            {
                Debug.LogError("The decals prefab does not contain a DS_SkinnedDecals instance!");
                return;
            }

            // Instantiate decals related objects.
            m_DecalsMesh = new SkinnedDecalsMesh(m_DecalsInstance);
            m_DecalsMeshCutter = new SkinnedDecalsMeshCutter();
        }

        /// <summary>
        /// Updates the decals meshes when the number of projectors has changed
        /// since the last update.
        /// </summary>
        public void UpdateDecals()
        {
            if (m_DecalsInstance == null || m_DecalsInstance.uvRectangles == null)
            {
                return;
            }

            try
            {
                if (m_DecalProjectors.Count != last_decals)
                {
                    // With no normals in the mesh the push is skipped, but last_decals is still
                    // set below, so the same count does not trigger another attempt.
                    if (m_DecalsMesh.Normals.Count > 0)
                    {
                        m_DecalsInstance.UpdateDecalsMeshes(
                            m_DecalsMesh);
                    }

                    last_decals = m_DecalProjectors.Count;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        private void Clear()
        {
            // The body empties the projector list, so the loop runs at most once; it resets the
            // decal mesh from the decals instance.
            while (m_DecalProjectors.Count > 0)
            {
                m_DecalsMesh.ClearAll();
                m_DecalProjectors.Clear();
                m_DecalsMesh.Initialize(m_DecalsInstance);
            }

            // Both the skinned and the plain decal meshes are pushed after the reset, so the
            // emptied mesh reaches the decals instance.
            m_DecalsInstance.UpdateSkinnedDecalsMeshes(m_DecalsMesh);
            m_DecalsInstance.UpdateDecalsMeshes(m_DecalsMesh);
        }
        public void AddProjector(Vector3 direction, Vector3 worldPoint, Vector3 scale, Vector3 Up, int uvID = -1)
        {
            // Eviction happens before the null guard below, so an add that aborts there has still
            // dropped the oldest projector.
            if (m_DecalProjectors.Count >= m_MaximumNumberOfProjectors)
            {
                RemoveOldest();
            }

            Vector3 offsetPosition = worldPoint;
            Quaternion rotation = ProjectorRotationUtility.ProjectorRotation(direction, Up);
            Mesh mesh = l_SkinnedMeshRenderer.sharedMesh;
            // Always abort if the added decals were already deleted.
            if (m_DecalsInstance == null || m_DecalsInstance.uvRectangles == null)
            {
                return;
            }
            try
            {
                if (uvID == -1)
                {
                    // Without a uvID a random rectangle index in [0, Length) is chosen, e.g. 0 to
                    // 3 for four rectangles; the same index is passed twice to the projector.
                    uvID = Random.Range(0, m_DecalsInstance.uvRectangles.Length);
                }
                // The projector's y size is the requested y plus 20, e.g. a scale of (1, 1, 3)
                // becomes (1, 21, 3); the tint is white.
                SkinnedDecalProjector projector = new SkinnedDecalProjector(offsetPosition, rotation,
                    new Vector3(scale.x, scale.y + 20f, scale.z),
                    m_CullingAngle, m_MeshOffset, uvID, uvID, Color.white, 0f);
                // Update the decals.
                m_DecalProjectors.Add(projector);
                // Update meshes.
                m_DecalsMesh.AddProjector(projector);
                var worldToLocal = l_SkinnedMeshRenderer.transform.worldToLocalMatrix;
                var localToWorld = l_SkinnedMeshRenderer.transform.localToWorldMatrix;
                // Projects onto the renderer's shared mesh with its bones and quality, using the
                // renderer's transform matrices to convert between world and mesh space.
                m_DecalsMesh.Add(mesh, l_SkinnedMeshRenderer.bones,
                    l_SkinnedMeshRenderer.quality, worldToLocal, localToWorld);
                m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
                // Make decals visible regardless of the overlap distance value.
                m_DecalsMesh.OffsetActiveProjectorVertices();
                UpdateDecals();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void RemoveOldest()
        {
            if (m_DecalProjectors.Count == 0)
            {
                return;
            }
            // The oldest projector is removed from both the list and the decal mesh, keeping the
            // two in step.
            SkinnedDecalProjector projector = m_DecalProjectors[0];
            m_DecalProjectors.RemoveAt(0);
            m_DecalsMesh.RemoveProjector(projector);
            // The meshes are stale now even if a new wound brings the count back, so the next
            // UpdateDecals rebuilds them.
            last_decals = -1;
        }
    }
}
