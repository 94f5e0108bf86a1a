/*
 * Builds a grid of realtime reflection probes over the map's root area and renders them once after
 * a delay. OnEnable destroys any earlier probes, creates one probe per Step-sized cell parented to
 * this object, lifts each above the ground found by a downward raycast, then starts the render
 * coroutine. Start and the quality-change handler keep the object active only at graphics quality
 * 3 or higher, so lowering quality disables the probes and raising it rebuilds them through
 * OnEnable. OnValidate derives Step from the wanted probe count.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things;
using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

namespace Assets.Code.GameLogic.Maps {
    public class Reflectionligting : MonoBehaviour {

        public float Step;
        [HideInInspector] public List<ReflectionProbe> Probes;
        public int Reflections = 100;
        public Map map;
        public float Intensity = 1;
        private void Start() {
            OnEnable();
            // The probes are on from quality 3, at start and on quality changes. Deactivating here
            // also stops the render coroutine started by the OnEnable call above it.
            gameObject.SetActive(Graphics.Quality >= 3);
            Graphics.OnQualityChange += QualityChange;
        }

        private void OnDestroy() {
            Graphics.OnQualityChange -= QualityChange;
        }

        private void QualityChange(int quality) {
            gameObject.SetActive(quality >= 3);
        }

        private void OnEnable() {
            foreach (var probe in Probes) {
                Destroy(probe.gameObject);
            }
            Probes.Clear();
            // Rows and columns are counted as size divided by Step, so a size of 200 with Step 20
            // gives ten cells per axis; a fractional quotient adds one more partial cell.
            for (int j = 0; j < map.Root._size.y / Step; j++) {
                for (int i = 0; i < map.Root._size.x / Step; i++) {
                    var probe = new GameObject("p " + i * Step + " " + j * Step).AddComponent<ReflectionProbe>();
                    probe.size = new Vector3(Step, 100, Step);
                    probe.clearFlags = UnityEngine.Rendering.ReflectionProbeClearFlags.SolidColor;
                    probe.mode = UnityEngine.Rendering.ReflectionProbeMode.Realtime;
                    probe.refreshMode = UnityEngine.Rendering.ReflectionProbeRefreshMode.ViaScripting;
                    probe.resolution = 64;
                    // Only objects on layers 1 and 8 are captured by the probe.
                    probe.cullingMask = (1 << 8) | (1 << 1);
                    probe.intensity = Intensity;
                    probe.transform.parent = transform;
                    RaycastHit info;
                    // The ray starts at height 50 above the cell centre and reaches 256 units
                    // down; a hit puts the probe 10 units above the ground, a miss leaves it at
                    // height 0.
                    if (Physics.Raycast(new Vector3(i * Step + Step / 2, 50, j * Step + Step / 2), Vector3.down, out info, 256)) {
                        probe.transform.position = new Vector3(i * Step + Step / 2, info.point.y + 10, j * Step + Step / 2);
                    }
                    else {
                        probe.transform.position = new Vector3(i * Step + Step / 2, 0, j * Step + Step / 2);
                    }
                    Probes.Add(probe);
                }
            }
            // With refresh mode ViaScripting the probes update only when RenderProbe is called, so
            // each enable renders them once, five seconds later.
            StartCoroutine(RenderProbes(5));
        }

        private IEnumerator RenderProbes(float delay) {
            yield return new WaitForSeconds(delay);
            foreach (var probe in Probes) {
                probe.RenderProbe();

            }
        }

        private void OnValidate() {
            // Chosen so the grid holds about Reflections cells: for a 200 by 200 root and 100
            // reflections, Step = sqrt(40000 / 100) = 20, giving a 10 by 10 grid.
            Step = Mathf.Sqrt(map.Root._size.x * map.Root._size.y / Reflections);
        }
    }
}
