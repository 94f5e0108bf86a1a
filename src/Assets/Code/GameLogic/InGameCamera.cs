/*
 * Keeps the in-game camera's look and sound in step with whether it is above or below the water
 * level. Each frame Update derives sun colour, sun intensity and ambient light from the camera's
 * height. It also sets IsAbove by comparing the camera's y with WaterLevel, which raises
 * OnEnterWater or OnExitWater once per crossing. Start wires those events to swap surface sounds,
 * far clip, fog, bloom, particle sets and the bottom water's grid type. Start also builds a static
 * command buffer that copies resolved depth into a global _DepthBuffer texture, and a coroutine
 * started in OnEnable rebuilds it every 5 seconds. Graphics setting changes re-run
 * RefreshSettings, which toggles the image-effect components.
 */
namespace Assets.Code.GameLogic
{
    using Assets.Code.GameLogic.Audio;
    using Assets.Code.GameLogic.UI.Settings;
    using Assets.Code.GameLogic.Things.Water;
    using Assets.Code.Maps;
    using Assets.Code.Shaders;
    using Assets.Code.UI;
    using Generic;
    using PlayWay.Water;
    using UnityEngine;
    using UnityEngine.Rendering;
    using UnityStandardAssets.ImageEffects;
    using UI.Settings;
    using UI.Server;
    using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

    public class InGameCamera : Generic.Monosingleton<InGameCamera>
    {
        /// <summary>
        /// Static, so a value set before any camera exists is kept; Start applies it to the new
        /// instance.
        /// </summary>
        private static bool _enabled = true;

        /// <summary>
        /// True when the camera's y is strictly above the water level; it starts false, which is
        /// treated as underwater until Update first sets IsAbove.
        /// </summary>
        private bool _isAbove;

        /// <summary>
        /// Set by the first IsAbove, which applies the side the camera starts on.
        /// </summary>
        private bool _sideApplied;

        /// <summary>
        /// The coroutine assigns a new CommandBuffer every 5 seconds, so a reference kept from
        /// earlier points at a buffer that is no longer attached to the camera.
        /// </summary>
        public static CommandBuffer CommandBufferAfterImageEffects;

        /// <summary>
        /// Start overwrites this with the sound returned by Audiomanager.PlaySoundEffect and
        /// parents it to the camera.
        /// </summary>
        [SerializeField]
        public AudioSoundEffect OverSurface;

        [SerializeField]
        public AudioSoundEffect UnderSurface;

        /// <summary>
        /// Iterated in Start and in both water events without a null check, so the list must be
        /// assigned.
        /// </summary>
        public System.Collections.Generic.List<ParticleSystem> UnderWaterEffects;

        public System.Collections.Generic.List<ParticleSystem> AboveWaterEffects;

        /// <summary>
        /// Assigned in Start from the Camera on this GameObject; the water event handlers set its
        /// farClipPlane.
        /// </summary>
        [HideInInspector]
        public UnityEngine.Camera camera;

        /// <summary>
        /// Raised by the IsAbove setter when the value becomes false.
        /// </summary>
        public event System.Action OnEnterWater;

        public event System.Action OnExitWater;

        public static bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                _enabled = value;
                // With no instance yet, only the flag is stored.
                if (InGameCamera.Exists)
                {
                    InGameCamera.Instance.gameObject.SetActive(value);
                }
            }
        }

        public float FogReduce { get; set; }

        public bool IsAbove
        {
            get
            {
                return this._isAbove;
            }

            set
            {
                // Events fire on a real change and on the first setting, which applies the side
                // the camera starts on; setting the same value every frame is cheap and never
                // retriggers the switch.
                if (this._isAbove != value || !this._sideApplied)
                {
                    this._sideApplied = true;
                    this._isAbove = value;
                    // On the very first setting, true raises OnExitWater and false raises
                    // OnEnterWater, so the start side gets its full setup.
                    if (!this._isAbove && this.OnEnterWater != null)
                    {
                        this.OnEnterWater();
                    }
                    else if (this._isAbove && this.OnExitWater != null)
                    {
                        this.OnExitWater();
                    }
                }
            }
        }

        private void Start()
        {
            // Applies an Enabled value that was stored while no instance existed.
            this.gameObject.SetActive(InGameCamera.Enabled);
            this.RefreshSettings();

            if (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween)
                RenderSettings.skybox = AutoSerializedAsset<MaterialManager>.Instance.NightSkybox;

            this.camera = GetComponent<UnityEngine.Camera>();
            // The same property id is used by the coroutine, so both builds write to the same
            // named temporary texture.
            int depthRT = Shader.PropertyToID("_CameraDepthTexture2");
            InGameCamera.CommandBufferAfterImageEffects = new CommandBuffer();
            InGameCamera.CommandBufferAfterImageEffects.name = "After image effects";
            // The texture is sized to the camera's current pixel size and uses point filtering; it
            // uses the Depth format where the platform supports it, otherwise RFloat.
            InGameCamera.CommandBufferAfterImageEffects.GetTemporaryRT(depthRT, this.camera.pixelWidth, this.camera.pixelHeight, 0, FilterMode.Point, SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth) ? RenderTextureFormat.Depth : RenderTextureFormat.RFloat, RenderTextureReadWrite.Linear);
            InGameCamera.CommandBufferAfterImageEffects.Blit(BuiltinRenderTextureType.ResolvedDepth, depthRT);
            // Exposed globally so any shader reading _DepthBuffer receives this copy.
            InGameCamera.CommandBufferAfterImageEffects.SetGlobalTexture("_DepthBuffer", depthRT);
            // AfterEverything makes the copy run after image effects.
            this.camera.AddCommandBuffer(CameraEvent.AfterEverything, InGameCamera.CommandBufferAfterImageEffects);

            // Kept parented to the camera; Update moves it to the water surface straight below, so
            // its 40-unit maxDistance is measured from the surface.
            this.OverSurface = Audiomanager.Instance.PlaySoundEffect("Over_Surface", transform.position, 1, true);
            this.OverSurface.maxDistance = 40f;
            this.OverSurface.transform.parent = this.transform;

            // Base volume 0.8 here matches Update, which keeps it at 0.8 times SoundVolume.
            this.UnderSurface = Audiomanager.Instance.PlaySoundEffect("Under_Surface", transform.position, 0.8f, true);
            this.UnderSurface.minDistance = 10f;
            this.UnderSurface.maxDistance = 100f;
            this.UnderSurface.rolloffMode = AudioRolloffMode.Logarithmic;
            this.UnderSurface.transform.parent = this.transform;

            // The camera starts with _isAbove false, which counts as underwater, so only the
            // under-surface sound is left playing and the above-water particles are not stopped
            // here; the first Update raises the event of the side the camera is on.
            this.OverSurface.Stop();

            // The events turn these back on: OnEnterWater starts them and OnExitWater stops them
            // again.
            foreach (ParticleSystem effect in this.UnderWaterEffects)
                effect.Stop(true);

            // Creating events for ocean surface and underwater
            this.OnEnterWater += () =>
                {
                    // Sound
                    this.UnderSurface.gameObject.SetActive(true);
                    this.UnderSurface.Play(true);
                    this.OverSurface.Stop();
                    this.OverSurface.gameObject.SetActive(false);

                    // Underwater view distance is 250 against 2099 above water.
                    camera.farClipPlane = 250;
                    GetComponent<GlobalFog>().enabled = false;
                    // Bloom follows the graphics setting underwater but is forced off above water.
                    GetComponent<Bloom>().enabled = Graphics.Get(Graphics.Setting.BLOOM) > 0.5f;

                    foreach (ParticleSystem effect in this.UnderWaterEffects)
                        effect.Play(true);

                    foreach (ParticleSystem effect in this.AboveWaterEffects)
                        effect.Stop(true);

                    // Underwater the bottom water switches to a UniformGrid, and above water to a
                    // RadialGrid; OnValidate applies the new type.
                    var bottomWater = WaterLevel.Instance.Bottom.GetComponent<Water>();
                    bottomWater.Geometry.GeometryType = WaterGeometry.Type.UniformGrid;
                    bottomWater.Geometry.OnValidate(bottomWater);
                };
            this.OnExitWater += () =>
                {
                    // Sound
                    this.OverSurface.gameObject.SetActive(true);
                    this.OverSurface.Play(true);
                    this.UnderSurface.Stop();
                    this.UnderSurface.gameObject.SetActive(false);

                    camera.farClipPlane = 2099;
                    GetComponent<GlobalFog>().enabled = true;
                    GetComponent<Bloom>().enabled = false;

                    foreach (ParticleSystem effect in this.UnderWaterEffects)
                        effect.Stop(true);

                    foreach (ParticleSystem effect in this.AboveWaterEffects)
                        effect.Play(true);

                    var bottomWater = WaterLevel.Instance.Bottom.GetComponent<Water>();
                    bottomWater.Geometry.GeometryType = WaterGeometry.Type.RadialGrid;
                    bottomWater.Geometry.OnValidate(bottomWater);
                };
        }

        private void Update()
        {
            // Guards against running outside play mode.
            if (Application.isPlaying)
            {
                // Without a map nothing below runs, including the IsAbove update, so no water
                // event fires.
                if (Map.Instance == null)
                    return;

                // Light color and intensity
                float t = 1.15f + (5 + transform.position.y) / Map.Instance.MaxDepth;
                Map.Instance.Sun.color = Color.Lerp(Map.Instance.FogColor, Map.Instance.SunColor, t);

                // With global illumination on, the SEGI sky colour and sun are also refreshed each
                // frame.
                if (Graphics.Get(Graphics.Setting.GLOBAL_ILLUMINATION) > 0.5f)
                {
                    GetComponent<SEGI>().skyColor = Color32.Lerp(Color32.Lerp(Color.black, Map.Instance.FogColor, 0.25f), Map.Instance.FogColor, t);
                    RenderSettings.ambientLight = Map.Instance.FogColor * 0.25f * (1f + Graphics.FogDistance * 2f);
                    // The Lightness clamp floor is 1.1 above water (0.5 without GI) and 0
                    // underwater; the ceiling is 9 in both cases.
                    Map.Instance.Sun.intensity = Mathf.Lerp(0.25f, 0.9f, t) * Mathf.Clamp(Map.Instance.Lightness, _isAbove ? 1.1f : 0f, 9f);
                    GetComponent<SEGI>().sun = Map.Instance.Sun;
                }
                else
                {
                    Map.Instance.Sun.intensity = Mathf.Lerp(0.25f, 1f, t) * Mathf.Clamp(Map.Instance.Lightness, _isAbove ? 0.5f : 0f, 9f);
                    RenderSettings.ambientLight = Color32.Lerp(Color32.Lerp(Color.black, Map.Instance.FogColor, 0.15f * (1f + Graphics.FogDistance * 2f)), Map.Instance.FogColor * (1f + Graphics.FogDistance), t);
                }

                // While the PowerHosting server setting is on, the rendering camera is switched
                // off every frame.
                GetComponent<Camera>().enabled = !ServerSettings.Instance[ServerSettings.B.PowerHosting];

                // Event invokers
                if (WaterLevel.Instance != null)
                {
                    // A camera exactly at water height counts as underwater; the setter fires
                    // events only on an actual change.
                    this.IsAbove = this.transform.position.y > WaterLevel.Instance.transform.position.y;

                    // Move the sounds
                    this.OverSurface.transform.position = new Vector3(transform.position.x, WaterLevel.Instance.transform.position.y, transform.position.z);
                    this.UnderSurface.transform.position = this.OverSurface.transform.position;
                }

                // F12 toggles the UI camera on and off.
                if (Input.GetKeyDown(KeyCode.F12))
                    UICamera.Instance.GetComponent<Camera>().enabled = !UICamera.Instance.GetComponent<Camera>().enabled;

                // Volumes are re-read every frame, so changes to Audiomanager.SoundVolume apply at
                // once.
                this.OverSurface.volume = Audiomanager.SoundVolume;
                this.UnderSurface.volume = 0.8f * Audiomanager.SoundVolume;
            }
        }

        /// <summary>
        /// Loops while the coroutine lives, waiting first, so the first rebuild comes after Start
        /// has built the buffer. Each rebuild picks up the camera's current pixel size, then calls
        /// DoIt on each RenderAfterImageEffects entry once the new buffer is attached.
        /// </summary>
        private System.Collections.IEnumerator RefreshAfterImageEffects(float time)
        {
            while (true)
            {
                yield return new WaitForSeconds(time);

                Camera camera = GetComponent<Camera>();
                int depthRT = Shader.PropertyToID("_CameraDepthTexture2");
                // Removing the old buffer first keeps the camera from running two depth copies.
                camera.RemoveCommandBuffer(CameraEvent.AfterEverything, InGameCamera.CommandBufferAfterImageEffects);
                InGameCamera.CommandBufferAfterImageEffects = new CommandBuffer();
                InGameCamera.CommandBufferAfterImageEffects.name = "After image effects";
                InGameCamera.CommandBufferAfterImageEffects.GetTemporaryRT(depthRT, camera.pixelWidth, camera.pixelHeight, 0, FilterMode.Point, SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth) ? RenderTextureFormat.Depth : RenderTextureFormat.RFloat, RenderTextureReadWrite.Linear);
                InGameCamera.CommandBufferAfterImageEffects.Blit(BuiltinRenderTextureType.ResolvedDepth, depthRT);
                InGameCamera.CommandBufferAfterImageEffects.SetGlobalTexture("_DepthBuffer", depthRT);
                camera.AddCommandBuffer(CameraEvent.AfterEverything, InGameCamera.CommandBufferAfterImageEffects);

                foreach (var kv in RenderAfterImageEffects.Alls)
                    kv.Value.DoIt();
            }
        }

        /// <summary>
        /// Each effect is on when its setting exceeds 0.5. Occlusion is also forced off in the
        /// "Beta map" scene, DEPTH_BLUR drives both depth of field and motion blur, and the
        /// vignette needs Quality above 2. Every listed component must be on this GameObject.
        /// </summary>
        private void RefreshSettings()
        {
            GetComponent<Bloom>().enabled = Graphics.Get(Graphics.Setting.BLOOM) > 0.5f;
            GetComponent<SEGI>().enabled = Graphics.Get(Graphics.Setting.GLOBAL_ILLUMINATION) > 0.5f;
            if (Graphics.Get(Graphics.Setting.GLOBAL_ILLUMINATION) > 0.5f && Map.Instance != null)
                GetComponent<SEGI>().sun = Map.Instance.Sun;
            GetComponent<ScreenSpaceAmbientOcclusion>().enabled = Graphics.Get(Graphics.Setting.OCCULUSION) > 0.5f && LoadingScreen.SceneName != "Beta map";
            GetComponent<DepthOfField>().enabled = Graphics.Get(Graphics.Setting.DEPTH_BLUR) > 0.5f;
            GetComponent<Kino.Motion>().enabled = Graphics.Get(Graphics.Setting.DEPTH_BLUR) > 0.5f;
            GetComponent<VignetteAndChromaticAberration>().enabled = Graphics.Quality > 2;
        }

        /// <summary>
        /// Matches the signature of Graphics.OnChange; any change refreshes everything.
        /// </summary>
        private void RefreshSettings(Graphics.Setting setting, float value)
        {
            RefreshSettings();
        }

        /// <summary>
        /// Matches the signature of Graphics.OnQualityChange.
        /// </summary>
        private void RefreshSettings(int quality)
        {
            RefreshSettings();
        }

        private void OnEnable()
        {
            RefreshSettings();
            // Rebuild the depth buffer every 5 seconds; started here because a deactivated camera's
            // coroutine stops, and its first wait outlasts Start, which makes the buffer.
            this.StartCoroutine(this.RefreshAfterImageEffects(5));
            Graphics.OnChange += RefreshSettings;
            Graphics.OnQualityChange += RefreshSettings;
        }

        /// <summary>
        /// Unsubscribes so setting changes do not reach a disabled camera.
        /// </summary>
        private void OnDisable()
        {
            Graphics.OnChange -= RefreshSettings;
            Graphics.OnQualityChange -= RefreshSettings;
        }

        /// <summary>
        /// Snaps the camera to the map's StartCameraRoot with zero local offset and rotation; does
        /// nothing when no map exists.
        /// </summary>
        public void PositionToMap()
        {
            if (Map.Instance != null)
            {
                this.transform.parent = Map.Instance.StartCameraRoot;
                this.transform.localPosition = Vector3.zero;
                this.transform.localRotation = Quaternion.identity;
            }
        }
    }
}
