/*
 * Builds the renderers for one creature's display. SetupDetailRenderers finds the skinned mesh
 * under the animation object and marks it as the high-detail renderer. It copies that mesh and
 * material onto a static LowDetail object and adds a Wounds decal renderer and a sprint particle
 * renderer. It returns all four in a fixed order: skinned, low detail, wounds, sprint, and also
 * stores the wounds and sprint renderers on the entity. Each DetailRenderer records its Renderer
 * and starting material in Awake.
 */
using System;
using Assets.Code.Libaries;
using Edelweiss.DecalSystem;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class DetailRenderer : MonoBehaviour
    {
        /// <summary>
        /// Marks renderers used at high detail; of the four built below, only the LowDetail copy is
        /// set to false.
        /// </summary>
        public bool HD;

        public Renderer Renderer;
        public Material BaseMaterial;
        protected virtual void Awake()
        {
            Renderer = GetComponent<Renderer>();
            if (Renderer != null)
            {
                // BaseMaterial keeps the shared material found at wake-up and stays unset when the
                // object has no Renderer, as with the Wounds object.
                BaseMaterial = Renderer.sharedMaterial;
            }
        }

        public static DetailRenderer[] SetupDetailRenderers(LivingEntity e, Animation a)
        {
            var detailRenderers = new DetailRenderer[4];
            SkinnedMeshRenderer smr = null;
            // With five or fewer direct children, only those are searched and the first match
            // wins; with more, the whole hierarchy is searched.
            if (a.transform.childCount <= 5)
            {
                for (int i = 0; i < a.transform.childCount; i++)
                {
                    smr = a.transform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                    if (smr != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                smr = a.GetComponentInChildren<SkinnedMeshRenderer>();
            }
            if (smr == null)
            {
                // Without a skinned mesh none of the four renderers can be built, so setup stops
                // with an exception.
                throw new Exception("Unable to find skinned mesh renderer");
            }
            detailRenderers[0] = smr.gameObject.AddComponent<DetailRenderer>();
            detailRenderers[0].HD = true;

            // LowDetail draws the same mesh without skinning through a MeshFilter and
            // MeshRenderer, placed at the skinned mesh's local position and scale and turned -90
            // degrees about x.
            var low = new GameObject("LowDetail");
            var mf = low.AddComponent<MeshFilter>();
            mf.sharedMesh = smr.sharedMesh;
            var mr = low.AddComponent<MeshRenderer>();
            mr.sharedMaterial = smr.sharedMaterial;
            detailRenderers[1] = low.AddComponent<DetailRenderer>();
            detailRenderers[1].HD = false;
            detailRenderers[1].transform.parent = a.transform;
            detailRenderers[1].transform.localPosition = smr.transform.localPosition;
            detailRenderers[1].transform.localScale = smr.transform.localScale;
            detailRenderers[1].transform.localEulerAngles = new Vector3(-90f, 0f, 0f);

            var wounds = new GameObject("Wounds").AddComponent<DecalRenderer>();
            wounds.l_SkinnedMeshRenderer = smr;
            wounds.transform.parent = a.transform;
            wounds.transform.localScale = Vector3.one;
            wounds.transform.localRotation = Quaternion.identity;
            wounds.transform.localPosition = Vector3.zero;
            wounds.HD = true;
            detailRenderers[2] = wounds;
            e.WoundDecals = wounds;

            // The sprint effect is parented to the animation object's parent rather than to the
            // animation object, and is turned -90 degrees about y.
            SprintBoostRenderer sbr =
                Instantiate(SprintBoostPrefab.gameObject)
                    .GetComponent<SprintBoostRenderer>();
            sbr.transform.parent = a.transform.parent;
            sbr.transform.localScale = Vector3.one;
            sbr.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            sbr.transform.localPosition = Vector3.zero;
            sbr.HD = true;
            detailRenderers[3] = sbr;
            e.SprintRender = sbr;
            return detailRenderers;
        }

        private static SprintBoostRenderer _sprintBoostPrefab;

        public static SprintBoostRenderer SprintBoostPrefab
        {
            get
            {
                // Loaded from Resources on first access and cached in the static field for every
                // later call.
                if (_sprintBoostPrefab == null)
                {
                    _sprintBoostPrefab = Resources.Load<SprintBoostRenderer>("RandomPrefabs/Blue Bubble Burst");
                }
                return _sprintBoostPrefab;
            }
        }
    }
}
