/*
 * Turns local input into control of the player's creature or egg, and drives a third-person camera
 * around it. Awake makes this component the static Instance. Start hooks the creature's damage,
 * growth, experience, level, stun, death and water events to on-screen feedback, music and gamepad
 * vibration, and OnDestroy unhooks them. Update places the camera each frame and turns look input
 * into the creature's TargetRotation. It also runs the survival loop of laying eggs, leading
 * babies and finding a mate. FixedUpdate turns held keys or controller axes into actions,
 * abilities and GoVector movement, and in some game modes makes visible creatures hunt the player.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Babies;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Dialogues.Chat;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Generic;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.UI;
using Assets.Code.UI.Settings;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Gameplay = Assets.Code.GameLogic.UI.Settings.Gameplay;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;
using Controls = Assets.Code.UI.Settings.Controls;
using Random = UnityEngine.Random;

namespace Assets.Code
{
    /// <summary>
    /// Awake reads CurrentLivingEntity and CurrentEgg with GetComponent from this game object, so
    /// one of them is expected next to this component. Scroll, customLookAroundRotation, upVector
    /// and CameraLookAtPoint carry the camera's state from one frame to the next.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        public Camera Camera;
        /// <summary>
        /// Eased toward a new target each frame with a factor of deltaTime*5 instead of being set
        /// outright, so the camera's aim follows turns smoothly. Start seeds it one unit in front
        /// of the player.
        /// </summary>
        private Vector3 CameraLookAtPoint;
        public LivingEntity CurrentLivingEntity;
        public EggSphere CurrentEgg;

        /// <summary>
        /// Zoom multiplier for the camera offsets. Start sets it to 2 and Update keeps it within a
        /// range that depends on the creature's size.
        /// </summary>
        private float _scroll = 1f;

        private Vector3 targetRot = Vector3.zero;
        /// <summary>
        /// Set in Start to (0, 1, -1): behind and above the creature, before rotation and zoom are
        /// applied.
        /// </summary>
        private Vector3 defaultBackCamera;
        /// <summary>
        /// Set in Start to (0, 0, 2.25): in front of the creature. It is used in look-around mode
        /// and for eggs.
        /// </summary>
        private Vector3 defaultFrontCamera;
        /// <summary>
        /// Up direction passed to LookAt. It is reset to world up in look-around mode and otherwise
        /// eased toward the creature's own up.
        /// </summary>
        private Vector3 upVector = Vector3.up;
        /// <summary>
        /// Orbit rotation used while the middle mouse button is held or an egg is shown. Otherwise
        /// it is copied from the player's rotation each frame, so orbiting starts from the current
        /// heading.
        /// </summary>
        private Quaternion customLookAroundRotation = Quaternion.identity;
        private float timeLastPressedSprint;

        /// <summary>
        /// Grows by one each time a Halloween hunter is set on the player and drains by one per
        /// second of fixed time. It widens the range at which hunters notice the player.
        /// </summary>
        private float _halloweenEpicness;

        private float Scroll
        {
            get { return _scroll; }
            set { _scroll = value; }
        }

        /// <summary>
        /// Holds the running gamepad fade so a new hit can stop it before starting another. After a
        /// fade ends the field still holds that coroutine.
        /// </summary>
        private Coroutine VibrationCoroutine;

        /// <summary>
        /// Last PlayerController to run Awake. Other code reaches the camera and creature through
        /// it.
        /// </summary>
        public static PlayerController Instance { get; set; }

        /// <summary>
        /// Counts down in unscaled seconds. It starts at zero, so the first Update with a creature
        /// plays the explore track.
        /// </summary>
        private float ExploreDelay;

        /// <summary>
        /// Runs before Start, so Instance and the creature or egg references are ready before any
        /// other Start on the scene reads them.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                // Only the old controller component is destroyed, not its game object. Its
                // OnDestroy then unhooks its own creature's events.
                Destroy(Instance);    
            }
            Instance = this;

            // Either reference may be null. The player is an egg or a living creature, depending
            // on which component this object carries.
            CurrentEgg = gameObject.GetComponent<EggSphere>();
            CurrentLivingEntity = gameObject.GetComponent<LivingEntity>();
            if (CurrentLivingEntity != null)
            {
                MyPassive.Instance.gameObject.SetActive(CurrentLivingEntity.Passive != null);
                // Hidden first, so a shown widget fills its icon and key again for this creature.
                MyActive.Instance.gameObject.SetActive(false);
                MyActive.Instance.gameObject.SetActive(CurrentLivingEntity.Active != null);
            }
        }

        /// <summary>
        /// Schedules the creature to be moved under the map root one second later, and only if it
        /// is still alive by then. The delay is started as a coroutine on the map, and only while
        /// the map's game object is active.
        /// </summary>
        void OnDisable()
        {
            if (Map.Instance != null && Map.Instance.gameObject.activeSelf)
            {
                Map.Instance.StartCoroutine(ChristmasGift.DelayAction(1f, 
                    () =>
                        {
                            if (CurrentLivingEntity != null && !CurrentLivingEntity.Dead)
                            {
                                CurrentLivingEntity.transform.parent = Map.Instance.Root.transform;
                            }
                        }));                
            }
        }

        /// <summary>
        /// Resets per-session state (survival difficulty, spectating, energy counters) and
        /// subscribes to the creature's events. Subscriptions made here are removed again in
        /// OnDestroy, except the lambdas.
        /// </summary>
        protected void Start()
        {
            Camera = Camera.main;
            Scroll = 2f;
            // With the starting Scroll of 2, the back offset scales to (0, 2, -2) before Update
            // rotates it by TargetRotation.
            defaultBackCamera = Vector3.back + Vector3.up;
            defaultFrontCamera = Vector3.forward * 2.25f;

            CameraLookAtPoint = transform.position + transform.forward;

            // The depth-of-field effect on the main camera focuses on the player. Start expects
            // that component on the main camera.
            Camera.GetComponent<DepthOfField>().focalTransform = transform;

            AutoSerializedAsset<GameConfig>.Asset.SurvivalDifficulty = 0;
            SpectateButton.IsSpectating = false;

            PlaytimeMenu.Instance.Turn(true);

            Map.Instance.GetComponentInChildren<MapQuadTree>().ForceRefresh();

            if (CurrentLivingEntity != null)
            {
                // On death the controller stops reacting to hits and switches the UI to
                // spectating. It resets the survival quest and plays menu music, then the death
                // sound and camera animation.
                CurrentLivingEntity.OnDeath += () =>
                {
                    // Unsubscribed first, so damage that arrives during death no longer triggers
                    // blood, numbers or vibration.
                    CurrentLivingEntity.OnTakeDamage -= TakeDamage;
                    if (CurrentLivingEntity.Health < 0)
                    {
                        // The controller is destroyed only when health went below zero. Unity
                        // carries out the destroy at the end of the frame.
                        Destroy(this);    
                    }
                    SpectateButton.IsSpectating = true;
                    PlaytimeMenu.Instance.Turn(true);

                    if (GameLogic.UI.MyQuest.Instance != null)
                    {
                        GameLogic.UI.MyQuest.Instance.SetState(GameLogic.UI.MyQuest.SurvivalQuestState.None);
                    }

                    Audiomanager.Instance.Music.Play("Menu", 4, true);
                    // Unity's overloaded == treats a destroyed component as null. In that case the
                    // death sound and the camera animation, which read this component's transform
                    // and Camera, are skipped.
                    if (this == null)
                    {
                        return;
                    }
                    Audiomanager.Instance.PlaySoundEffect("Dead", transform.position, 1, false);
                    Camera.GetComponent<Animation>().Play("CameraDeathAnimation");
                };
                CurrentLivingEntity.OnGrow += Grow;
                CurrentLivingEntity.OnDealDamage += DealDamage;
                CurrentLivingEntity.OnTakeDamage += TakeDamage;
                CurrentLivingEntity.OnExperience += Experience;
                CurrentLivingEntity.OnLevel += LevelUp;
                CurrentLivingEntity.OnStun += Stun;

                // These flags hand the creature over to this controller. Its AI yields to player
                // input and other code can recognise the player's creature.
                CurrentLivingEntity.IsContolledExternaly = true;
                CurrentLivingEntity.IsMyPlayer = true;
                CurrentLivingEntity.Position = transform.position;
                CurrentLivingEntity.MaxSwimVolume = 0.7f;

                MyEnergy.Instance.Eggs =  0;
                MyEnergy.Instance.Babies =  0;

                // Only survival mode shows the egg count whenever the creature gains an egg.
                if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
                {
                    CurrentLivingEntity.OnGainEgg += () =>
                        {
                             NotifyDialogue.ShowNotify(CurrentLivingEntity.EggsInside + " eggs", 1.5f);                           
                        };
                }

                // Splash sounds play only for fast crossings. A Magnitude of 3 or less enters and
                // leaves the water silently.
                CurrentLivingEntity.OnEnterWater += () =>
                {
                    if (CurrentLivingEntity.Magnitude > 3)
                    {
                        Audiomanager.Instance.PlaySoundEffect("Water_In", 1, false);
                    }
                };
                CurrentLivingEntity.OnExitWater += () =>
                {
                    if (CurrentLivingEntity.Magnitude > 3)
                    {
                        Audiomanager.Instance.PlaySoundEffect("Water_Out", 1, false);
                    }
                };
            }
        }

        protected void Update()
        {
            // While the menu state is off or chat is open, nothing runs: no camera work, no look
            // input, no survival keys.
            if (!PlaytimeMenu.STATE || ChatInterfaces.Active)
            {
                return;
            }

            if (CurrentLivingEntity != null)
            {
                // A creature can't zoom closer than its own Scale. An egg has a floor of 0.5. The
                // upper bound of 10 is shared.
                Scroll = Mathf.Clamp(Scroll, CurrentLivingEntity.Scale, 10f); 
            }
            else
            {
                Scroll = Mathf.Clamp(Scroll, 0.5f, 10f);       
            }

            if (CurrentLivingEntity != null)
            {
                // Every frame, the survival hot spot is moved to the player's position.
                AutoSerializedAsset<GameConfig>.Asset.SurvivalHotSpot = CurrentLivingEntity.Position;
                // Works only offline, with L held and U pressed in the same frame. It adds one
                // level's worth of experience and marks the currency state as cheated.
                if (!CustomNetworkManager.IsServer && !CustomNetworkManager.IsClient && Input.GetKey(KeyCode.L) &&
                    Input.GetKeyDown(KeyCode.U))
                {
                    PlayerCurrency.UsedCheat = true;
                    CurrentLivingEntity.Experience += CurrentLivingEntity.GetRequiredExp();
                }

                ExploreDelay -= Time.unscaledDeltaTime;
                if (ExploreDelay < 0)
                {
                    // After the first play, the next explore track comes only after 20000 unscaled
                    // seconds.
                    ExploreDelay = 20000;
                    Audiomanager.Instance.Music.Play(CurrentLivingEntity.GetClass() + " - Explore", 4, true);
                }

                // Pirate crabs blend in a fisheye effect once PassiveValue passes 0.6. The target
                // strength is (PassiveValue-0.6)*2.5, clamped by Lerp to 0..1. So 0.8 gives 0.5
                // and 1.0 gives 1. Each frame the current strength moves toward that target by
                // fixedDeltaTime.
                if (CurrentLivingEntity is PirateCrab)
                {
                    Instance.Camera.GetComponent<Fisheye>().enabled = (CurrentLivingEntity.PassiveValue > 0.6);
                    Instance.Camera.GetComponent<Fisheye>().strengthX =
                        Mathf.Lerp(Instance.Camera.GetComponent<Fisheye>().strengthX,
                            Mathf.Lerp(0,
                                1,
                                (CurrentLivingEntity.PassiveValue - 0.6f) * 2.5f),
                            Time.fixedDeltaTime);
                    Instance.Camera.GetComponent<Fisheye>().strengthY =
                        Mathf.Lerp(Instance.Camera.GetComponent<Fisheye>().strengthY,
                            Mathf.Lerp(0,
                                1,
                                (CurrentLivingEntity.PassiveValue - 0.6f) * 2.5f),
                            Time.fixedDeltaTime);
                }
                else
                {
                    Camera.main.GetComponent<Fisheye>().enabled = false;
                }
            }

            if (CurrentEgg != null)
            {
                if (Input.GetKey(KeyCode.Space))
                {
                    CurrentEgg.DoHatchTick();
                }
            }

            // Penguins get their camera pivot raised by one Scale above the transform. The camera,
            // aim point and obstacle rays all use this offset.
            var wrongRotationHeight = Vector3.zero;
            if (CurrentLivingEntity is Penguin || CurrentLivingEntity is BabyPenguin)
            {
                wrongRotationHeight = Vector3.up*CurrentLivingEntity.Scale;
            }

            Vector3 newCameraPosition = new Vector3();
            // Look-around mode (middle mouse, or any egg): the camera sits in front of the player
            // along the orbit rotation and looks back at it. A Scroll below 0.3 flips the
            // multiplier to -0.1, which puts the camera just behind the pivot.
            if (Input.GetMouseButton(2) || CurrentEgg != null)
            {
                newCameraPosition =
                    transform.position
                    + wrongRotationHeight
                    + customLookAroundRotation
                    * defaultFrontCamera
                    * (Scroll >= 0.3f ? Scroll : -0.1f);
                // The aim point is the pivot plus 0.1 up, eased so that switching modes doesn't
                // jump.
                CameraLookAtPoint = Vector3.Lerp(CameraLookAtPoint, transform.position + wrongRotationHeight + Vector3.up*0.1f, Time.deltaTime*5f);
                upVector = Vector3.up;
            }
            else
            {
                // Follow mode aims ahead of the creature, between its TargetRotation and its
                // actual rotation. The blend factor is 0.25+CameraDynamics*0.5, so a
                // CameraDynamics of 0 leans 75% toward the target rotation. This branch reads
                // CurrentLivingEntity, so it expects a creature whenever there is no egg.
                CameraLookAtPoint = Vector3.Lerp(CameraLookAtPoint, 
                    transform.position + wrongRotationHeight +
                    Quaternion.Lerp(CurrentLivingEntity.TargetRotation, transform.localRotation,
                        0.25f + (Controls.Instance.CameraDynamics * 0.5f)) *
                        Vector3.forward,
                    Time.deltaTime*5f);
                // Behind-and-above offset rotated by TargetRotation, so the camera swings as soon
                // as input turns the creature. Example: Scroll 2 and an unrotated target give an
                // offset of (0, 2, -2).
                newCameraPosition =
                    transform.position 
                    + wrongRotationHeight
                    + CurrentLivingEntity.TargetRotation
                    *
                   defaultBackCamera
                   * (Scroll >= 0.3f ? Scroll : -0.1f);
                // Keeps the orbit rotation in step with the player, so pressing the middle button
                // starts orbiting from the current heading.
                customLookAroundRotation = transform.rotation;
            }

            // The camera stays on the same side of the surface as the player. It stays at least
            // 0.7 above the water level when the player is above it, and at least 0.2 below when
            // the player is under it.
            if (transform.position.y > ActiveThing.WaterLevel && newCameraPosition.y < ActiveThing.WaterLevel + 0.7f)
            {
                newCameraPosition.y = ActiveThing.WaterLevel + 0.7f;
            }
            if (transform.position.y < ActiveThing.WaterLevel && newCameraPosition.y > ActiveThing.WaterLevel - 0.2f)
            {
                newCameraPosition.y = ActiveThing.WaterLevel - 0.2f;
            }

            // A ray from the pivot toward the desired camera position, limited to that distance
            // and to layer mask 256, pulls the camera in front of blocking geometry. On a hit the
            // camera is set 0.3 units from the hit point, back toward the player.
            RaycastHit hitInfo;
            if (CurrentLivingEntity is MarineLizardWalkable)
            {
                // The walkable marine lizard casts from one transform.up higher, and the ray
                // length is measured from that raised point.
                var hit = Physics.Raycast(transform.position + transform.up + wrongRotationHeight,
                    (newCameraPosition - transform.position) + wrongRotationHeight + transform.up,
                    out hitInfo,
                    Vector3.Distance(newCameraPosition, (transform.position + wrongRotationHeight) + transform.up), 256);

                if (hit)
                {
                    newCameraPosition = hitInfo.point +
                                        (transform.position - hitInfo.point).normalized * 0.3f;
                }
            }
            else if (Physics.Raycast(transform.position + wrongRotationHeight,
                (newCameraPosition - transform.position) + wrongRotationHeight,
                out hitInfo,
                Vector3.Distance(newCameraPosition, (transform.position + wrongRotationHeight)), 256))
            {
                newCameraPosition = hitInfo.point + (transform.position - hitInfo.point).normalized * 0.3f;
            }
            // The camera eases toward its target by deltaTime*5 and then aims with the current
            // upVector. That upVector is eased at the end of this frame, so the aim uses last
            // frame's value.
            Camera.transform.position = Vector3.Lerp(Camera.transform.position, newCameraPosition, Time.deltaTime * 5);
            Camera.transform.LookAt(CameraLookAtPoint, upVector);

            // Zoom input is added after the camera is placed and clamped at the top of the next
            // frame. A wheel notch of 1 adds 0.1 and each keypad +/- press moves 0.5.
            Scroll += Input.mouseScrollDelta.y/10;
            Scroll += Input.GetKeyDown(KeyCode.KeypadPlus) ? 0.5f : 0;
            Scroll += Input.GetKeyDown(KeyCode.KeypadMinus) ? -0.5f : 0;

            Quaternion diff = Quaternion.identity;

            // Survival quest loop. The branches are checked in order: baby, carrying eggs during
            // cooldown, having babies, then looking for a mate once the cooldown is negative. Only
            // the first branch that matches runs each frame.
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival && CurrentLivingEntity != null)
            {
                // The cooldown runs down every frame. It is positive right after mating, and only
                // below zero can a new mate be sought.
                CurrentLivingEntity.MateCoolDown -= Time.deltaTime;
                // A baby player has no survival quest, so any quest state shown is cleared.
                if (CurrentLivingEntity is Baby)
                {
                    if (MyQuest.Instance._currentState != MyQuest.SurvivalQuestState.None)
                    {
                        MyQuest.Instance.SetState(MyQuest.SurvivalQuestState.None);
                    }
                }
                else if (CurrentLivingEntity.EggsInside > 0 && CurrentLivingEntity.MateCoolDown > 0)
                {
                    // While eggs are pending, the mate reference is dropped, which ends any mate
                    // prompt.
                    CurrentLivingEntity._currentMate = null;

                    if (MyQuest.Instance._currentState != MyQuest.SurvivalQuestState.LayEggs)
                    {
                        MyQuest.Instance.SetState(MyQuest.SurvivalQuestState.LayEggs);
                    }
                    // Q lays one egg or baby per press. The quest's own _layEggsDelay must be
                    // under 1 first.
                    if (MyQuest.Instance._layEggsDelay < 1 && Input.GetKeyDown(KeyCode.Q))
                    {
                        // Sea turtles must be above the water level. The return ends the whole
                        // Update, so the look input after this point is skipped for that frame.
                        if (CurrentLivingEntity is SeaTurtle && !CurrentLivingEntity.IsAboveWaterLevel)
                        {
                            NotifyDialogue.ShowNotify("You need to be on land to lay eggs.", 1.5f);
                            return;
                        }
                        CurrentLivingEntity.EggsInside -= 1;
                        Baby baby = null;
                        // Egg-laying species spawn their own prefab as an EggSphere and mark the
                        // baby inside as the player's. Live-bearing species spawn a Baby directly.
                        // Each path bumps its own MyEnergy counter.
                        if (CurrentLivingEntity.SpawnType == LivingEntity.SurvivalSpawnType.Egg)
                        {
                            MyEnergy.Instance.Eggs += 1;
                            var egg =
                                Assets.Code.Maps.NpcGenerator.Instance.Spawn(
                                    CurrentLivingEntity.Refe.Prefab.GetComponent<LivingEntity>(),
                                    CurrentLivingEntity.transform.position, false) as EggSphere;
                            baby = egg.ToHatch as Baby;
                            baby.IsPlayersBaby = CurrentLivingEntity;
                            egg.IsPlayersEgg = true;
                        }

                        if (CurrentLivingEntity.SpawnType == LivingEntity.SurvivalSpawnType.LiveBirth)
                        {
                            MyEnergy.Instance.Babies += 1;
                            baby =
                                Assets.Code.Maps.NpcGenerator.Instance.Spawn(
                                    CurrentLivingEntity.Refe.Prefab.GetComponent<LivingEntity>(),
                                    CurrentLivingEntity.transform.position, false) as Baby;
                            baby.IsPlayersBaby = CurrentLivingEntity;
                        }
                        

                        // The first offspring creates a group led by the player. Later ones join
                        // it. Either way the group is pinned to the player as a permanent leader
                        // that never leaves members behind.
                        if (CurrentLivingEntity.Group == null)
                        {
                            LivingEntityGroup.CreateGroup(CurrentLivingEntity, baby);
                            CurrentLivingEntity.Group.PermanentLeader = true;
                            CurrentLivingEntity.Group.DontLeaveBehind = true;
                            CurrentLivingEntity.Group.DensityIntensity = 0.1f;
                            CurrentLivingEntity.Group.Leader = CurrentLivingEntity;
                        }
                        else
                        {
                            CurrentLivingEntity.Group.AddLivingEntity(baby);
                            // Density grows with group size, 0.1 per member. For example, 3
                            // members give 0.3.
                            CurrentLivingEntity.Group.Density = CurrentLivingEntity.Group.LivingEntityes.Count*0.1f;
                            CurrentLivingEntity.Group.PermanentLeader = true;
                            CurrentLivingEntity.Group.DontLeaveBehind = true;
                            CurrentLivingEntity.Group.DensityIntensity = 0.1f;
                            CurrentLivingEntity.Group.Leader = CurrentLivingEntity;
                        }
                    }
                }
                else if (MyEnergy.Instance.Babies > 0)
                {
                    // With babies, Q flips every group member between staying put and following.
                    // The home is set to the player's current position.
                    if (MyQuest.Instance._currentState != MyQuest.SurvivalQuestState.Babies)
                    {
                        MyQuest.Instance.SetState(MyQuest.SurvivalQuestState.Babies);
                    }

                    if (Input.GetKeyDown(KeyCode.Q) && CurrentLivingEntity != null &&
                        CurrentLivingEntity.Group != null)
                    {
                        // The new value is the opposite of the player's own flag. The notice says
                        // "Stay here." when members now stay and "Follow me." when they follow.
                        bool stayAtHome = !CurrentLivingEntity.StayAtHome;
                        for (int i = 0; i < CurrentLivingEntity.Group.LivingEntityes.Count; i++)
                        {
                            LivingEntity member = CurrentLivingEntity.Group.LivingEntityes[i];
                            member.StayAtHome = stayAtHome;
                            member.Home = CurrentLivingEntity.Position;
                        }
                        NotifyDialogue.ShowNotify(!stayAtHome ? "Follow me." : "Stay here.", 1.5f);
                    }
                }
                else if (CurrentLivingEntity.MateCoolDown < 0)
                {
                    // Random.Range(0, 100) on integers yields 0..99, so the scan runs on about 4%
                    // of frames. The first visible thing of exactly the player's type becomes the
                    // mate. hasMateAround keeps its result between scans.
                    if (Random.Range(0, 100) > 95)
                    {
                        hasMateAround = false;
                        for (int index = 0; index < CurrentLivingEntity.View.thingsIn.Count; index++)
                        {
                            ActiveThing activeThing = CurrentLivingEntity.View.thingsIn[index];
                            if (activeThing != null && activeThing.GetType() == CurrentLivingEntity.GetType())
                            {
                                CurrentLivingEntity._currentMate = activeThing as LivingEntity;
                                hasMateAround = true;
                                break;
                            }
                        }
                    }

                    // With a mate in range, holding Q attempts to mate and sets the Mating state,
                    // which FixedUpdate also reads. Releasing Q returns the creature to Idle.
                    if (hasMateAround && CurrentLivingEntity._currentMate != null)
                    {
                        if (MyQuest.Instance._currentState != MyQuest.SurvivalQuestState.Love)
                        {
                            MyQuest.Instance.SetState(MyQuest.SurvivalQuestState.Love);
                        }

                        if (Input.GetKey(KeyCode.Q))
                        {
                            CurrentLivingEntity.AttemptToMate(CurrentLivingEntity._currentMate);
                            CurrentLivingEntity.state = LivingEntity.State.Mating;
                        }
                        else
                        {
                            CurrentLivingEntity.state = LivingEntity.State.Idle;
                        }

                        // A mate more than 15 units away is dropped. The next scan can pick one
                        // again.
                        if (Vector3.Distance(CurrentLivingEntity.Position, CurrentLivingEntity._currentMate.Position) >
                            15)
                        {
                            CurrentLivingEntity._currentMate = null;
                        }
                    }
                    else
                    {
                        if (MyQuest.Instance._currentState != MyQuest.SurvivalQuestState.None)
                        {
                            MyQuest.Instance.SetState(MyQuest.SurvivalQuestState.None);
                        }
                        CurrentLivingEntity.state = LivingEntity.State.Idle;
                    }
                }
            }

            // Builds this frame's look rotation. A controller uses its axes with pitch scaled by 2
            // and yaw by 3. Pitch is negated when the INVERT_Y setting is 0.5 or below.
            if (Gameplay.Instance.ControllerOn)
            {
                diff = Quaternion.Euler(new Vector3(
                                             (Graphics.Get(Graphics.Setting.INVERT_Y) <= 0.5f ? -2f : 2f) 
                                             * Input.GetAxis("Vertical"),
                                             Input.GetAxis("Horizontal") * 3));
                if (CurrentLivingEntity != null)
                {
                    if (Input.GetKeyDown(KeyCode.Joystick1Button8))
                    {
                        CurrentLivingEntity.IsSprinting = true;
                    }
                    if (Input.GetKeyUp(KeyCode.Joystick1Button8))
                    {
                        CurrentLivingEntity.IsSprinting = false;
                    }
                }
            }
            else
            {
                // A mouse scales both axes by 0.5+MouseIntensity. For example, an intensity of 0.5
                // and a Mouse Y of 2 give a pitch of -2 when Y is not inverted.
                diff = Quaternion.Euler(
                    new Vector3(
                        (Graphics.Get(Graphics.Setting.INVERT_Y) <= 0.5f ? -1f : 1f)
                        * Input.GetAxis("Mouse Y") * (0.5f + Controls.Instance.MouseIntensity),
                        Input.GetAxis("Mouse X") * (0.5f + Controls.Instance.MouseIntensity)));
                if (CurrentLivingEntity != null)
                {
                    // Sprint follows the press and release events of the configured key, not
                    // whether it is held. A release missed while Update returned early leaves
                    // sprint on.
                    if (Input.GetKeyDown((KeyCode)Controls.Instance.Get(Controls.Setting.Sprint)))
                    {
                        CurrentLivingEntity.IsSprinting = true;
                    }
                    if (Input.GetKeyUp((KeyCode)Controls.Instance.Get(Controls.Setting.Sprint)))
                    {
                        CurrentLivingEntity.IsSprinting = false;
                    }
                }
            }

            if (Input.GetMouseButton(2)
                || CurrentEgg != null)
            {
                // The orbit turns toward orbit*diff at up to deltaTime*(0.5+MouseIntensity)*1000
                // degrees this frame.
                customLookAroundRotation =
                    Quaternion.RotateTowards(
                        customLookAroundRotation,
                        customLookAroundRotation * diff,
                        Time.deltaTime * (0.5f + Controls.Instance.MouseIntensity) *
                        1000);

                if (CurrentEgg == null)
                {
                    // Roll is dropped so the orbit camera never tilts sideways.
                    customLookAroundRotation = Quaternion.Euler(new Vector3(customLookAroundRotation.eulerAngles.x, customLookAroundRotation.eulerAngles.y, 0));
                }
                else
                {
                    // For eggs, the pitch is held between 300 and 330 degrees, that is 30 to 60
                    // degrees upward, so the egg view keeps a narrow angle.
                    customLookAroundRotation = Quaternion.Euler(new Vector3(
                        Mathf.Clamp(customLookAroundRotation.eulerAngles.x, 300, 330), customLookAroundRotation.eulerAngles.y, 0));
                }
            }

            if (CurrentLivingEntity != null)
            {
                if (!Input.GetMouseButton(2))
                {
                    // Look input steers the creature only when not orbiting. diff is applied in
                    // the creature's local frame.
                    CurrentLivingEntity.TargetRotation = CurrentLivingEntity.TargetRotation
                                                         * diff;
                    var angle = Quaternion.Angle(CurrentLivingEntity.transform.rotation,
                        CurrentLivingEntity.TargetRotation);
                    // The target may lead the body by at most 150 degrees. Past that it is pulled
                    // back to exactly 100. Example: an angle of 170 rotates back by 70, leaving
                    // 100.
                    if (angle > 150)
                    {
                        CurrentLivingEntity.TargetRotation = Quaternion.RotateTowards(
                            CurrentLivingEntity.TargetRotation,
                            CurrentLivingEntity.transform.rotation,
                            angle - 100);
                    }
                }

                // Field of view widens with speed as 60+Magnitude*3, held to 60..80. A Magnitude
                // of 4 aims for 72, and any Magnitude of about 6.7 or more reaches 80.
                Camera.fieldOfView = Mathf.Lerp(
                    Camera.fieldOfView,
                    Mathf.Clamp(60 + CurrentLivingEntity.Magnitude * 3, 60, 80),
                    Time.deltaTime);

                upVector = Vector3.Lerp(upVector, CurrentLivingEntity.transform.up,
                    Time.deltaTime);
            }
        }

        /// <summary>
        /// Input that acts on the physics side runs once per fixed step. This covers held actions,
        /// the active ability, movement and the mode-specific hunting. It is skipped while the menu
        /// state is off.
        /// </summary>
        protected void FixedUpdate()
        {
            if (!PlaytimeMenu.STATE)
            {
                return;
            }

            if (Gameplay.Instance.ControllerOn)
            {
                if (CurrentLivingEntity != null)
                {
                    // Cast receives the held state every step, for both the consume action and the
                    // damage action. Controller triggers count as held above 0.5.
                    CurrentLivingEntity.Cast(CurrentLivingEntity.ConsumeAction, Input.GetAxis("Eat") > 0.5f);
                    CurrentLivingEntity.Cast(CurrentLivingEntity.DamageAction, Input.GetAxis("Bite") > 0.5f);

                    // The active ability fires while its key is held and its cooldown is at or
                    // below 0.1.
                    if (CurrentLivingEntity.Active != null && CurrentLivingEntity.ActiveCooldown <= 0.1f &&
                        Input.GetKey(KeyCode.Joystick1Button3))
                    {
                        CurrentLivingEntity.Active.Activate(CurrentLivingEntity);
                    }
                }
            }
            else
            {
                if (CurrentLivingEntity != null)
                {
                    CurrentLivingEntity.Cast(CurrentLivingEntity.ConsumeAction,
                        Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Action0)));
                    CurrentLivingEntity.Cast(CurrentLivingEntity.DamageAction,
                        Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Action1)));

                    if (CurrentLivingEntity.Active != null && CurrentLivingEntity.ActiveCooldown <= 0.1f &&
                        Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Action2)))
                    {
                        CurrentLivingEntity.Active.Activate(CurrentLivingEntity);
                    }
                }
            }

            if (CurrentLivingEntity != null)
            {
                if (Gameplay.Instance.ControllerOn)
                {
                    if (Mathf.Abs(Input.GetAxis("Forward")) > 0.1f)
                    {
                        CurrentLivingEntity.IsSwimming = true;
                        // The Forward axis is negated, so a negative stick reading drives forward.
                        // Below a deadzone of 0.1 the creature stops swimming but keeps its last
                        // GoVector.
                        CurrentLivingEntity.GoVector = Vector3.forward * -Input.GetAxis("Forward");
                    }
                    else
                    {
                        CurrentLivingEntity.IsSwimming = false;
                    }
                }
                else
                {
                    if (Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Forward)))
                    {
                        CurrentLivingEntity.IsSwimming = true;
                        CurrentLivingEntity.GoVector = Vector3.forward;
                    }
                    else
                    {
                        CurrentLivingEntity.IsSwimming = false;
                    }

                    // Backward is checked after Forward and overrides it, so holding both moves
                    // back.
                    if (Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Backward)))
                    {
                        CurrentLivingEntity.IsSwimming = true;
                        CurrentLivingEntity.GoVector = Vector3.back;
                    }

                    // Crabs strafe with the fixed A and D keys. The current GoVector is weighted
                    // by half and added to the side vector, then normalised. With forward held, A
                    // gives about (-0.89, 0, 0.45). D is applied after A, so holding both blends
                    // again.
                    if (CurrentLivingEntity is Crab)
                    {
                        if (Input.GetKey(KeyCode.A))
                        {
                            CurrentLivingEntity.IsSwimming = true;
                            CurrentLivingEntity.GoVector = (CurrentLivingEntity.GoVector*0.5f + Vector3.left).normalized;
                        }
                        if (Input.GetKey(KeyCode.D))
                        {
                            CurrentLivingEntity.IsSwimming = true;
                            CurrentLivingEntity.GoVector = (CurrentLivingEntity.GoVector*0.5f + Vector3.right).normalized;
                        }
                    }
                }
            }

            if (CurrentLivingEntity != null)
            {
                if (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween)
                {
                    // Epicness drains by one per second and is clamped to 0..3 at the start of
                    // each step. Hunts started later in the same step can push it above 3 until
                    // the next clamp.
                    _halloweenEpicness = Mathf.Clamp(_halloweenEpicness - Time.fixedDeltaTime, 0, 3);
                    if (CurrentLivingEntity != null && !CurrentLivingEntity.Invisible)
                    {
                        if (CurrentLivingEntity.Branch != null)
                        {
                            var list = CurrentLivingEntity.Branch.ObjectsVisible;
                            for (int i = 0; i < list.Count; i++)
                            {
                                // Each visible object gets a 50% chance per step. A qualifying
                                // hunter must be another creature that isn't already killing,
                                // within (Magnitude+2)*(1+epicness*0.1). Example: Magnitude 3 and
                                // epicness 2 give a range of 5*1.2 = 6.
                                if (Random.Range(0f, 100f) > 50)
                                {
                                    var hunter = list[i] as LivingEntity;
                                    if (hunter != null && hunter != CurrentLivingEntity &&
                                        hunter.state != LivingEntity.State.Killing &&
                                        Vector3.Distance(hunter.Position, CurrentLivingEntity.Position) <
                                        (CurrentLivingEntity.Magnitude + 2)*
                                        (1 + (_halloweenEpicness)*0.1f))
                                    {
                                        hunter.StartHunting(CurrentLivingEntity);
                                        _halloweenEpicness += 1;
                                    }
                                }
                            }
                        }
                    }
                }

                // In Deathmatch on Normal, about 2% of steps roll for hunters. Each visible
                // predator then has about a 2.5% chance. It must be able to eat the player and be
                // of a different type.
                if (Gameplay.Instance.GameMode == Gameplay.Mode.Deathmatch)
                {
                    if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Normal)
                    {
                        if (Random.Range(0f, 100f) > 98)
                        {
                            if (CurrentLivingEntity != null && !CurrentLivingEntity.Invisible)
                            {
                                if (CurrentLivingEntity.Branch != null)
                                {
                                    var list = CurrentLivingEntity.Branch.ObjectsVisible;
                                    for (int i = 0; i < list.Count; i++)
                                    {
                                        if (Random.Range(0f, 100f) > 97.5f)
                                        {
                                            var predator = list[i] as Predator;
                                            if (predator != null && predator.CanEatThisTing(CurrentLivingEntity) &&
                                                predator.GetType() != CurrentLivingEntity.GetType())
                                            {
                                                predator.StartHunting(CurrentLivingEntity);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Hard uses the same checks with higher odds: about 10% of steps, then about
                    // 5% per visible predator.
                    if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard)
                    {
                        if (Random.Range(0f, 100f) > 90)
                        {
                            if (CurrentLivingEntity != null && !CurrentLivingEntity.Invisible)
                            {
                                if (CurrentLivingEntity.Branch != null)
                                {
                                    var list = CurrentLivingEntity.Branch.ObjectsVisible;
                                    for (int i = 0; i < list.Count; i++)
                                    {
                                        if (Random.Range(0f, 100f) > 95)
                                        {
                                            var predator = list[i] as Predator;
                                            if (predator != null && predator.CanEatThisTing(CurrentLivingEntity) &&
                                                predator.GetType() != CurrentLivingEntity.GetType())
                                            {
                                                predator.StartHunting(CurrentLivingEntity);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // In Golden rush, about 10% of steps roll. Each visible creature then has about a
                // 20% chance and needs no appetite check. Bosses and the player's own type are
                // excluded.
                if (Gameplay.Instance.GameMode == Gameplay.Mode.Golden_rush)
                {
                    if (Random.Range(0f, 100f) > 90)
                    {
                        if (CurrentLivingEntity != null && !CurrentLivingEntity.Invisible)
                        {
                            if (CurrentLivingEntity.Branch != null)
                            {
                                var list = CurrentLivingEntity.Branch.ObjectsVisible;
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (Random.Range(0f, 100f) > 80)
                                    {
                                        var hunter = list[i] as LivingEntity;
                                        if (hunter != null && !hunter.IsBoss &&
                                            hunter.GetType() != CurrentLivingEntity.GetType())
                                        {
                                            hunter.StartHunting(CurrentLivingEntity);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // While mating with Q held, the creature is kept swimming, which overrides the
                // movement checks above for this step.
                if (CurrentLivingEntity.state == LivingEntity.State.Mating && Input.GetKey(KeyCode.Q))
                {
                    CurrentLivingEntity.IsSwimming = true;
                }
            }
        }

        public void Grow(float amount)
        {
            // Shows growth with one truncated decimal, scaled by 100. Example: 0.01234 becomes 12
            // after *1000 and the int cast, so "+1.2" is shown.
            BonusROOT.Instance.Show(Color.green, "+" + ((int)(amount*1000))/10f);
        }

        /// <summary>
        /// Shows the result of the player's hit on a thing and sets it as the target. In survival,
        /// babies in the group join in on food. A controller rumble sized by the damage relative to
        /// the thing's health is started.
        /// </summary>
        public void DealDamage(ActiveThing thing, float damage, LivingEntity.DamageType type)
        {
            var color = Color.red;
            if (type == LivingEntity.DamageType.Poison)
            {
                color = Color.green;
            }
            if (Target.Instance != null)
            {
                Target.Instance.Thing = thing;
            }
            // Negative damage, food that can be sucked in under the current mode, and pirate coins
            // or rum all show a plain grey "-" instead of a number.
            if (damage < 0)
            {
                BonusROOT.Instance.Show((Color.gray/2f), "-", thing, true, 1);
            }
            else
            {
                if (thing is Food &&
                    (Gameplay.Instance.GameMode == Gameplay.Mode.Survival ? (thing as Food).CanBeSuckedInSurvival : (thing as Food).CanBeSuckedIn))
                {
                    BonusROOT.Instance.Show((Color.gray/2f), "-", thing, true, 1);
                }
                else
                {
                    if (thing is PirateCoin || thing is Rum)
                    {
                        BonusROOT.Instance.Show((Color.gray/2f), "-", thing, true, 1);
                    }
                    else
                    {
                        // Damage is shown as whole hundredths, with one decimal below 0.04.
                        // Example: 0.5 shows "50" and 0.025 shows "2.5".
                        var damageText = string.Empty + (int)(damage * 100);
                        if (damage < 0.04)
                        {
                            damageText = (damage*100f).ToString("F1");
                        }
                        // Teeth on leather and beak on plate count as effective: the colour is
                        // brightened by a quarter of white and the text is scaled by 1.5. Teeth on
                        // plate count as ineffective: the colour is halved and the text is scaled
                        // by 0.75. The base colour is the average of red or green with yellow.
                        var effective = CurrentLivingEntity.Mouth == ActiveThing.MouthType.Teeth && thing.Skin == ActiveThing.SkinType.Leather ||
                                        (CurrentLivingEntity.Mouth == ActiveThing.MouthType.Beak && thing.Skin == ActiveThing.SkinType.Plate);
                        var unEffective = CurrentLivingEntity.Mouth == ActiveThing.MouthType.Teeth && thing.Skin == ActiveThing.SkinType.Plate;
                        BonusROOT.Instance.Show(((color + Color.yellow) / 2f + (!effective ? Color.black : (Color.white / 4f))) * (!unEffective ? 1 : 0.5f), damageText, thing, true,
                            (!effective ? 1 : 1.5f) * (!unEffective ? 1 : 0.75f));
                    }
                }
            }

            // In survival, an adult's food hit makes every baby in its group that is neither idle
            // nor killing hunt the same food.
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival && thing is Food && CurrentLivingEntity != null &&
                CurrentLivingEntity.Group != null && !(CurrentLivingEntity is Baby))
            {
                var list = CurrentLivingEntity.Group.LivingEntityes;
                for (int i = 0; i < list.Count; i++)
                {
                    var livingEntity = list[i] as Baby;
                    if (livingEntity != null && livingEntity.state != LivingEntity.State.Idle && livingEntity.state != LivingEntity.State.Killing)
                    {
                        livingEntity.StartHunting(thing);
                    }
                }
            }
            if (VibrationCoroutine != null)
            {
                StopCoroutine(VibrationCoroutine);
            }
            // Strength and duration both use damage*3/thing.Health, clamped later to 0.2..1 and
            // 0.1..1. Example: damage 0.1 on health 1 gives 0.3 and 0.3 s. Zero health with
            // positive damage gives infinity, which clamps to 1.
            VibrationCoroutine = StartCoroutine(FallOffVibration(
                damage*3f / thing.Health,
                damage*3f / thing.Health));
        }

        /// <summary>
        /// Mirrors DealDamage for hits on the player. It shows blood and the damage number, colours
        /// by the attacker's mouth against the player's skin when the attacker is a creature, and
        /// rumbles relative to the player's health.
        /// </summary>
        public void TakeDamage(float damage, ActiveThing attacker, LivingEntity.DamageType type)
        {
            var color = Color.red;
            if (type == LivingEntity.DamageType.Poison)
            {
                color = Color.green;
            }
            BonusROOT.Instance.ShowBlood();
            var damageText = "-" + (int)(damage * 100);
            // The one-decimal threshold here is 0.02. For example, 0.015 shows "-1.5" and 0.3
            // shows "-30".
            if (damage < 0.02)
            {
                damageText = "-" + (damage*100f).ToString("F1");
            }
            if (attacker is LivingEntity)
            {
                var livingEntity = attacker as LivingEntity;
                // The colour is not blended with yellow here, and the number appears without the
                // thing-targeting flag that DealDamage passes.
                var strongerAction = (livingEntity.Mouth == ActiveThing.MouthType.Teeth && CurrentLivingEntity.Skin == ActiveThing.SkinType.Leather) ||
                                     (livingEntity.Mouth == ActiveThing.MouthType.Beak && CurrentLivingEntity.Skin == ActiveThing.SkinType.Plate);
                var unEffective = (livingEntity.Mouth == ActiveThing.MouthType.Teeth && CurrentLivingEntity.Skin == ActiveThing.SkinType.Plate);
                BonusROOT.Instance.Show((color + (!strongerAction ? Color.black : (Color.white / 4f))) * (!unEffective ? 1 : 0.5f), damageText, attacker,
                    false, (!strongerAction ? 1 : 1.5f)*(!unEffective ? 1 : 0.75f));
            }
            else
            {
                BonusROOT.Instance.Show(
                    color,
                    damageText,
                    attacker, false, 1);
            }

            if (VibrationCoroutine != null)
            {
                StopCoroutine(VibrationCoroutine);
            }
            VibrationCoroutine = StartCoroutine(FallOffVibration(
                damage*3f/CurrentLivingEntity.Health,
                damage*3f/CurrentLivingEntity.Health));
        }

        /// <summary>
        /// Seconds are truncated, so a stun of 2.7 shows "stunned: 2s".
        /// </summary>
        public void Stun(float t)
        {
            BonusROOT.Instance.Show(Color.yellow, "stunned: " + (int)t + "s");
        }

        public void Experience(float val)
        {
            // Experience is shown at 2000 times its value, truncated. Example: 0.0123 gives 24.6,
            // shown as "+24 xp.". Negative values show their own minus sign with no plus.
            val = (int)(val*2000);
            // The integer Random.Range(-4, 4) gives -4..3 units of sideways offset, so repeated
            // gains don't overlap.
            BonusROOT.Instance.Show(Color.white, ((val>0)?"+":string.Empty)+val+" xp.", MyExperience.Instance.transform.position+Vector3.forward+Vector3.up+Vector3.right*Random.Range(-4, 4), .5f,1.1f);
        }

        public void LevelUp(int newLevel)
        {
            // newLevel is the new level and Level is still the old one. A higher newLevel means the
            // player went up a level.
            if (CurrentLivingEntity.Level < newLevel)
            {
                BonusROOT.Instance.Show((Color) Color32.Lerp(Color.white, Color.blue, 0.25f),
                    "Level UP!",
                    MyExperience.Instance.transform.position + Vector3.forward, 1.5f, 2f);    
            }
            else
            {
                BonusROOT.Instance.Show((Color) Color32.Lerp(Color.white, Color.blue, 0.25f),
                    "Level DOWN!",
                    MyExperience.Instance.transform.position + Vector3.forward, 1.5f, 2f); 
            }
            // In survival, the difficulty follows the creature's Scale after every level change,
            // up or down.
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
            {
                AutoSerializedAsset<GameConfig>.Asset.SurvivalDifficulty = CurrentLivingEntity.Scale;
            }
        }

        /// <summary>
        /// Runs on death or when another controller replaces this one. It starts the respawn timer
        /// and stops the rumble. It also releases the camera from any parent and returns to menu
        /// music.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("Death");
            MyFishState.RespawnTimer = 5f;
            // The creature may live on, so it no longer calls this controller; a vibration fade
            // cut short here is stopped.
            if (CurrentLivingEntity != null)
            {
                CurrentLivingEntity.OnGrow -= Grow;
                CurrentLivingEntity.OnDealDamage -= DealDamage;
                CurrentLivingEntity.OnTakeDamage -= TakeDamage;
                CurrentLivingEntity.OnExperience -= Experience;
                CurrentLivingEntity.OnLevel -= LevelUp;
                CurrentLivingEntity.OnStun -= Stun;
            }
            // The motors are zeroed whenever a fade was ever started, since the field is not
            // cleared when a fade ends.
            if (VibrationCoroutine != null)
                XInputDotNetPure.GamePad.SetVibration(XInputDotNetPure.PlayerIndex.One, 0, 0);
            if (Camera != null)
            {
                Camera.transform.parent = null;
            }
            if (Monosingleton<Audiomanager>.Exists)
            {
                Audiomanager.Instance.Music.Play("Menu", 1, true);
            }
        }

        /// <summary>
        /// Fades both gamepad motors linearly from strength to zero over time, using unscaled time
        /// so it runs the same when the game is slowed or paused. Example: strength 0.6 over 0.5 s
        /// is 0.3 at 0.25 s.
        /// </summary>
        IEnumerator FallOffVibration(float strength, float time)
        {
            strength = Mathf.Clamp(strength, 0.2f, 1);
            time = Mathf.Clamp(time, 0.1f, 1);

            var t = 0f;
            while (t < time)
            {
                t += Time.unscaledDeltaTime;
                // Mathf.Lerp clamps t/time to 1, so the last frame, which may overshoot time,
                // always sets the motors to exactly zero.
                var vibration = Mathf.Lerp(strength, 0, t / time);
                XInputDotNetPure.GamePad.SetVibration(XInputDotNetPure.PlayerIndex.One, vibration, vibration);
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Set only on the scan frames of the mate search. Between scans it keeps the last result,
        /// so the mate prompt doesn't flicker.
        /// </summary>
        private bool hasMateAround;
    }
}
