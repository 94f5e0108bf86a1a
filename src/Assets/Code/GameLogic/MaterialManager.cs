/*
 * Holds shared materials, wound decal prefabs, a curve, particle and baby prefabs as one asset
 * reached through AutoSerializedAsset, and builds camouflage materials. GetCamoMat copies the
 * InvisibleMaterial template and fills it with a base material's textures.
 */
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic
{
    public class MaterialManager : AutoSerializedAsset<MaterialManager>
    {      
        public List<DS_SkinnedDecals> WoundPrefabs;

        public Material InvisibleMaterial;
        public Material NightSkybox;
        public Material ZombieEyeMaterial;
        public Material ZombieEyeMaterialRed;
        public AnimationCurve ExtrapolateCurve;

        public GameObject LoveParticle;
        public Baby BabyPrefab;

        public static Material GetCamoMat(Material baseMat) {
            // A null material or one without _MainTex is logged and returned unchanged, with no
            // copy made.
            if (baseMat == null || !baseMat.HasProperty("_MainTex")) {
                Debug.LogError("Get camo mat does not work for material: " + baseMat);
                return baseMat;
            }
            // Each call creates a new material instance, so neither the template nor baseMat is
            // altered; _BumpMap and _EmissionMap are carried over under the template's names
            // _NormalTex and _Emission.
            var m = Object.Instantiate(AutoSerializedAsset<MaterialManager>.Instance.InvisibleMaterial);
            m.SetTexture("_MainTex", baseMat.GetTexture("_MainTex"));
            m.SetTexture("_NormalTex", baseMat.GetTexture("_BumpMap"));
            m.SetTexture("_Emission", baseMat.GetTexture("_EmissionMap"));
            m.SetFloat("_Fade", .5f);
            m.SetTexture("_SpecGlossMap", baseMat.GetTexture("_SpecGlossMap"));
            return m;
        }
    }
}
