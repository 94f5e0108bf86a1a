/*
 * Drives a living creature, whether the local player or an AI. Update ticks its stats each frame:
 * speed easing, energy, hunger, healing, experience and eye expression. FixedUpdate runs an AI
 * state machine that switches between seeking food, hunting, escaping, grouping, nesting, mating
 * and following paths. Attacks and eating go through Cast, which reuses pooled action objects, and
 * through AttemptToBite, AttepmtToEat and DealDamage; in a network session, damage travels to the
 * server as a Command and back to clients as a ClientRpc. ProcessLOD switches animation, sounds,
 * tails, eyes and renderers by camera distance, and on clients, distant creatures run their AI
 * every other physics step with doubled time steps and chances.
 */
#pragma warning disable CS0436 // Type conflicts with imported type
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Code.Things;
using Assets.Code.Things.Extensions;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Maps;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.SpecialFishes;
using System.Collections.ObjectModel;
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.GameLogic.Things.Abilities;
using UnityEngine.SceneManagement;
using Assets.Code.GameLogic.UI.Dialogues.Chat;
using UnityEngine.Networking;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.UI;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;
namespace Assets.Code
{
	public class LivingEntity : ActiveThing
	{
		/// <summary>
		/// Multiplier that DealDamage applies to every outgoing damage value before it is applied
		/// or sent over the network.
		/// </summary>
		[Range(0f, 10f)]
		public float DamageStat = 0.1f;
		[Range(0.1f, 5f)]
		public float AttackSpeed = 1f;
		/// <summary>
		/// Sets the floor of CurrentSpeed at MovemSpeed × Tenacity, and delays the low-health nerf
		/// in TakeDamage by 3 + 3 × Tenacity seconds (3.3 s at the default 0.1).
		/// </summary>
		[Range(0f, 1f)]
		public float Tenacity = 0.1f;
		/// <summary>
		/// Scales the escape-steering chances and the attack chance in EatTarget. Start multiplies
		/// it by 0.3 on Easy and by 2 on Hard for creatures that are not controlled externally.
		/// </summary>
		[Range(0.5f, 3f)]
		public float Skill = 1f;
		[Range(0.1f, 2f)]
		public float Activity = 1f;
		public float MovemSpeed = 1.5f;
		public float MinDepth = -1f;
		public float MaxDepth = 1000f;
		public float MinTemp = -30f;
		public float MaxTemp = 30f;
		public float GroupRange = 7f;
		/// <summary>
		/// Layer 8, the ground and rocks, which the obstacle and ground rays of the creatures hit.
		/// </summary>
		protected const int layerMask = 1 << 8;
		/// <summary>
		/// Added to the per-frame random-call chance in Update: a call plays when a roll in 0–100
		/// exceeds 99.8 − Noisiness, so 0.5 gives about 0.7% per frame instead of 0.2%.
		/// </summary>
		[Range(0f, 0.5f)]
		public float Noisiness;
		[Range(0f, 0.3f)]
		public float RoamStrenght = 0.05f;
		/// <summary>
		/// Spawn weight that GetMaxCount uses outside network sessions; the value 1 pins the count
		/// to exactly one.
		/// </summary>
		[Range(0f, 100f)]
		public int rarity = 50;
		public List<LivingEntity> Skins;
		/// <summary>
		/// Compared only by runtime type, so any object of the same class as this reference counts
		/// as preferred in FindTargetToEat and FindFoodDM.
		/// </summary>
		public ActiveThing PreferedFood;
		public ActiveThing SpecialBaby;
		public SurvivalSpawnType SpawnType;
		public enum SurvivalSpawnType
		{
			NONE, Egg, LiveBirth
		}
		public enum DamageType
		{
			Normal, Poison
		}
		public ActiveThing.MouthType Mouth;
		public List<AudioClip> ScaredSound;
		public List<AudioClip> RandomSound;
		public List<AudioClip> WarningSound;
		[HideInInspector]
		public Vector3 GoVector = Vector3.forward;
		public Quaternion TargetRotation = Quaternion.identity;
		/// <summary>
		/// Starts at 100, but Update clamps Energy into 0–1 every frame, so all energy thresholds
		/// in this class work on that range.
		/// </summary>
		private float _energy = 100;
		public Animation Animation;
		/// <summary>
		/// Shared by all instances: Awake increments the count for the instance's name and
		/// OnDestroy decrements it.
		/// </summary>
		public static Dictionary<string, int> FishAmountList = new Dictionary<string, int>();
		/// <summary>
		/// A target is swallowed whole only when its Scale is below this fraction of the eater's
		/// Scale × EatModifier; at 0.25, an eater of scale 2 swallows things under 0.5.
		/// </summary>
		public static float EAT_SCALE = 0.25f;
		private float _distanceRecalcTime = 0;
		[HideInInspector]
		public float MaxSwimVolume = 1f;
		public ThingAction.Type ConsumeAction = ThingAction.Type.Eat;
		private Rigidbody bittenRigidbody;
		private bool _stunned;
		public System.Collections.IEnumerator bittenCoroutine;
		 /// <summary>
		 /// Bite joint made by ActionUtils.CreateBiteJoint in AttemptToBite. While it exists no new
		 /// bite joint is created; DestroyJoint, DestroyBite and EatAnimation remove it.
		 /// </summary>
		 public Joint _joint;
		public ActiveThing BittenInto;
		public System.Action<bool> OnRigidControllChange;
		private bool _rigidControll;
		public System.Action<float> OnStun;
		[Range(0.0f, 10f)]
		public float GrowthBonus;
		[HideInInspector]
		public float Slow;
		private int _level=1;
		public bool MakeGroups;
		public bool FindNests;
		protected int _currentPathNextID;
		protected List<Vector3> _currentPath;
		[Range(0, 5000)]
		public int Cost;
		[Range(0, 5000)]
		public int SurivivalCost;
		/// <summary>
		/// Counted down by Update. FindPath runs only once this is negative and then adds 0.5,
		/// which limits path searches to about two per second.
		/// </summary>
		protected float ExpensiveOperationDelay = 1f;
		public float EatModifier = 1f;
		private bool _halloweenEyes;
		protected System.Action OnSprintMediumDetail;
		[HideInInspector]
		public float MouthStrenght;
		[HideInInspector]
		public Eater _eater;
		[System.Serializable]
		public enum State
		{
			Escaping, SeekingFood, Killing, Idle, FindingNest, Nesting, LeavingNest, FollowingPath, Grouping, Mating, None, Resting, Eating, Dead
		}
		private bool _openMouth;
		/// <summary>
		/// Pool of one action object per action type, filled on first use by GetAction and reused
		/// by every later Cast.
		/// </summary>
		private Dictionary<ThingAction.Type, ThingAction> _actions = new Dictionary<ThingAction.Type, ThingAction>();
		public System.Action<float> OnExperience;
		public System.Action<int> OnLevel;
		public System.Action<int> OnCurrencyChanged;
		[HideInInspector]
		public ThingAction Action;
		/// <summary>
		/// Fullness in 0–1, kept in range by the Stomach setter; IsHungry is true below 0.8.
		/// </summary>
		private float _stomach = 0.5f;
		public ActiveThing TargetToEat;
		[HideInInspector]
		public LivingEntity TargetToEscape;
		[HideInInspector]
		public AudioSource Swim;
		[HideInInspector]
		public float EatDelay;
		[HideInInspector]
		public Vector3 Home;
		[HideInInspector]
		public Nest Nest;
		public ThingAction.Type DamageAction;
		protected bool HasOpenMouthAnimation;
		private float _currentSpeed;
		private bool _highDetail;
		private bool _mediumDetail;
		private float _passiveValue;
		private float _activeCooldown;
		private bool _ultimateOn;
		public Passive Passive;
		public Active Active;
		public Ultimate Ultimate;
		private float _experience;
		[HideInInspector]
		public ViewRadius View;
		public bool IsMyPlayer;
		/// <summary>
		/// Time.time of the last hit from another creature; healing waits HealDelay seconds after
		/// it.
		/// </summary>
		protected float TimeTookDamage;
		protected float HealTick;
		[HideInInspector]
		public bool hasRagDoll;
		[HideInInspector]
		public float BonusBiteHold;
		public bool DoWiggle = true;

		/// <summary>
		/// Tail behaviours registered through AddTail. They are toggled with medium detail and
		/// switched off when a ragdoll is built on death.
		/// </summary>
		private List<MonoBehaviour> _tails = new List<MonoBehaviour>();
		protected List<Eye> _eyes = new List<Eye>();
		private List<DetailRenderer> _detailRenderers = new List<DetailRenderer>();

		private float _defaultAngularDrag;
		public static float MaxSpeedMultiplier = 1f;
        /// <summary>
        /// How long has the entity been following its path
        /// </summary>
        private float _timeFollowingNextPathNode = 0f;
        /// <summary>
        /// Countdown that FixedUpdate uses to skip alternate physics steps on clients while the
        /// creature is not in medium detail.
        /// </summary>
        private float _lastTimeUpdated;

		/// <summary>
		/// Keeps TakeDamage from scheduling more than one pending nerf; Update clears it once
		/// health is back above 30%.
		/// </summary>
		private Coroutine NerfCoroutine;
		public System.Action<ActiveThing> OnConfront;

		public LivingEntity _currentMate;

		public float MateCoolDown;

		public event System.Action<float> OnFixedUpdate;

		public event System.Action<float, LivingEntity> OnUpdate;

		public event System.Action<ActiveThing> OnEat;

		public event System.Action OnBreakForce;

		public System.Action OnGainEgg;
		public int AdditiveMaxEggs;

		public System.Action<ThingAction.Type, bool> OnCast;

		[SerializeField]
		private bool _isPlayable;

		public System.Action OnDestroyJoint;
		private bool _isSprinting;
		/// <summary>
		/// Target whose OnDestroyToFood event this creature is subscribed to; StartHunting and
		/// StopHunting keep this field and the subscription in step.
		/// </summary>
		private ActiveThing _hunt;
		/// <summary>
		/// Runs for the local player's own networked object and gives it a PlayerController.
		/// </summary>
		public override void OnStartLocalPlayer()
		{
			base.OnStartLocalPlayer();
			gameObject.AddComponent<PlayerController>();
		}

		/// <summary>
		/// Buckets by Scale: above 1.6 is class 3, above 0.8 is class 2, anything else is class 1,
		/// so exactly 0.8 counts as class 1.
		/// </summary>
		public string GetClass()
		{
			return Scale > 1.6f ? "Fish Class 3" : (Scale > 0.8f ? "Fish Class 2" : "Fish Class 1");
		}

		public void AddTail(MonoBehaviour t)
		{
			_tails.Add(t);
		}

		/// <summary>
		/// An eye added here follows only the current high-detail flag; the graphics-quality check
		/// applies the next time HighDetail changes or RecalculateDetail runs.
		/// </summary>
		public void AddEye(Eye e)
		{
			_eyes.Add(e);
			e.enabled = _highDetail;
		}

		/// <summary>
		/// The first visibility compares the renderer's HD flag with high detail, while
		/// RecalculateDetail later compares it with medium detail.
		/// </summary>
		public void AddDetailRenderer(DetailRenderer r)
		{
			r.gameObject.SetActive(_highDetail == r.HD);
			_detailRenderers.Add(r);
		}

		/// <summary>
		/// Camera distance already scaled by the LOD setting in ProcessLOD, not the raw distance.
		/// </summary>
		protected float DistanceToCamera
		{
			get;
			private set;
		}

		/// <summary>
		/// Only eyes react to this setter, and they also need graphics quality above 1. Sounds,
		/// tails and renderers follow MediumDetail instead.
		/// </summary>
		public bool HighDetail
		{
			get { return _highDetail; }
			private set
			{
				if (_highDetail != value)
				{
					_highDetail = value;
					for (int i = 0; i < _eyes.Count; i++)
					{
						_eyes[i].enabled = _highDetail && Graphics.Quality > 1;
					}
				}
			}
		}

		public bool MediumDetail
		{
			get { return _mediumDetail; }
			private set
			{
				if (_mediumDetail != value)
				{
					_mediumDetail = value;
					RecalculateDetail();
				}
			}
		}

		/// <summary>
		/// Switches the heavier parts on medium detail: animation, the looping swim sound,
		/// rigidbody interpolation, tails and detail renderers. Tails are left untouched when dead
		/// or when a ragdoll exists, because the death handler disables them for the ragdoll. Each
		/// detail renderer moves to layer 10 and is shown only when its HD flag equals the medium
		/// flag.
		/// </summary>
		private void RecalculateDetail()
		{

			Animation.enabled = _mediumDetail;
			Swim.enabled = _mediumDetail;
			if (rigidbody != null) rigidbody.interpolation = _mediumDetail ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None;
			if (!Dead && !hasRagDoll)
				for (int i = 0; i < _tails.Count; i++)
				{
					_tails[i].enabled =_mediumDetail;
				}
			for (int i = 0; i < _detailRenderers.Count; i++)
			{
				var r = _detailRenderers[i];
				r.gameObject.layer = 10;
				r.gameObject.SetActive(_mediumDetail == r.HD);
			}
			// Entering medium detail while high detail is already set also plays a random call.
			if(_highDetail)
				DoRandomSound();
			for (int i = 0; i < _eyes.Count; i++)
			{
				_eyes[i].enabled = _highDetail && Graphics.Quality > 1;
			}
		}

		/// <summary>
		/// Never plays for the local player. Starts the consume action and releases it at once
		/// around a random clip. The clip's range grows as 5 + 10 × Scale and its volume rises with
		/// Anger, and it is parented so it follows the creature.
		/// </summary>
		protected virtual void DoRandomSound()
		{
			if (IsMyPlayer)
				return;
			if (RandomSound.Count > 0)
			{
				Cast(ConsumeAction, true);
				string sound = RandomSound[UnityEngine.Random.Range(0, RandomSound.Count)].name;
				AudioSoundEffect s = Audiomanager.Instance.PlaySoundEffect(sound, Position, UnityEngine.Random.Range(0.5f, 1f), false);
				s.Pitch = UnityEngine.Random.Range(0.75f, 1f);
				s.maxDistance = 5f + 10f * Scale;
				s.volume = UnityEngine.Random.Range(0.5f, 1f) + Anger * 0.5f;
				s.transform.parent = transform;
				s.transform.localPosition = Vector3.zero;
				Cast(ConsumeAction, false);
			}
		}

		public ReadOnlyCollection<DetailRenderer> GetDetailRenderers
		{
			get { return _detailRenderers.AsReadOnly(); }
		}

		public ReadOnlyCollection<Eye> GetEyes
		{
			get { return _eyes.AsReadOnly(); }
		}

		/// <summary>
		/// Only a real change fires OnRigidControllChange, which receives the new value before it
		/// is stored. FixedUpdate switches this on while anything is in Bitten.
		/// </summary>
		public bool RigidControll
		{
			get { return _rigidControll; }
			set
			{
				if (_rigidControll != value)
				{
					if (OnRigidControllChange != null)
						OnRigidControllChange(value);
					_rigidControll = value;
				}
			}
		}

        public bool Stunned
		{
			get { return _stunned; }
			set { _stunned = value; }
		}

		public float Energy
		{
			get { return _energy; }
			set { _energy = value; }
		}

		public bool IsContolledExternaly
		{
			get;
			set;
		}

		public float Anger
		{
			get;
			set;
		}

		public float EyeSlide
		{
			get;
			set;
		}

		public float Focus
		{
			get;
			set;
		}

		public float Pain
		{
			get;
			set;
		}

		public float DefaultFocus
		{
			get;
			set;
		}

		public float LifeSteal
		{
			get;
			set;
		}

		public virtual bool IsBoss
		{
			get { return false; }
		}

		public float Magnitude
		{
			get;
			set;
		}

		public Assets.Code.GameLogic.Things.Group.LivingEntityGroup Group
		{
			get;
			set;
		}

		public DecalRenderer WoundDecals
		{
			get;
			set;
		}

		public SprintBoostRenderer SprintRender
		{
			get;
			set;
		}

		public touchBendingPlayerListener Touch
		{
			get;
			set;
		}

		public bool StayAtHome
		{
			get;
			set;
		}

		[HideInInspector]
		public bool IsSprinting
		{
			get { return _isSprinting; }
			set
			{
				if (_isSprinting != value)
				{
					if (Energy > 0.2f)
					{
						if (value && IsSwimming && Scale < 1f && !(this is Crab))
						{
							if (HighDetail && !IsAboveWaterLevel)
							{
								SprintRender.Emit(1f * _energy);
							}
							if (MediumDetail && OnSprintMediumDetail != null)
								OnSprintMediumDetail();
						}
					}
					_isSprinting = value;
				}
			}
		}

		private bool _isSwimming;

		[HideInInspector]
		public bool IsSwimming
		{
			get { return _isSwimming; }
			set
			{
				if (hasAuthority && _isSwimming != value)
				{
					CmdSwimming(value);
				}
				_isSwimming = value;
			}
		}
		[Command(channel = 2)]
		private void CmdSwimming(bool value)
		{
			RpcSwimming(value);
		}
		[ClientRpc(channel = 2)]
		private void RpcSwimming(bool value)
		{
			_isSwimming = value;
		}

		public float Stomach
		{
			get { return _stomach; }
			set { _stomach = Mathf.Clamp01(value); }
		}

		[HideInInspector]
		public float CurrentSpeed
		{
			get { return Mathf.Max(_currentSpeed, MovemSpeed * Tenacity); }
			set { _currentSpeed = value; }
		}

		private bool _isNerfed;
		public bool IsNerfed
		{
			get { return _isNerfed; }
			set { _isNerfed = value; }
		}

		public LivingEntity.State state
		{
			get;
			set;
		}

		/// <summary>
		/// The checks run in order and later ones override earlier ones. Golden rush admits only
		/// goldfish. Otherwise the serialized flag must match the RequiresGameMode component's
		/// mode, or Deathmatch when there is no such component. In Survival that mode test is
		/// replaced by requiring a spawn type. RequiresMap then requires the active scene name, and
		/// Halloween finally admits only zombies regardless of the rest.
		/// </summary>
		public bool IsPlayable
		{
			get
			{
				var playable = _isPlayable;

				if (Gameplay.Instance.GameMode == Gameplay.Mode.Golden_rush)
					return this is Assets.Code.GameLogic.Things.SpecialFishes.Goldfish;

				if (GetComponent<RequiresGameMode>() != null)
				{
					playable = playable && Gameplay.Instance.GameMode == GetComponent<RequiresGameMode>().Mode;
				}
				else
				{
					playable = playable && Gameplay.Instance.GameMode == Gameplay.Mode.Deathmatch;					
				}
				if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
				{
					playable = _isPlayable && (SpawnType != SurvivalSpawnType.NONE);
				}
				
				if (GetComponent<RequiresMap>() != null)
				{
					playable = playable && SceneManager.GetActiveScene().name == GetComponent<RequiresMap>().MapName;
				}
				if (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween)
				{
					return this is Zombie;
				}

				return playable;
			}
		}

		public virtual bool IsHungry
		{
			get { return Stomach < 0.8f; }
		}

		public float PassiveValue
		{
			get { return _passiveValue; }
			set { _passiveValue = Mathf.Clamp01(value); }
		}

		public float ActiveCooldown
		{
			get { return _activeCooldown; }
			set { _activeCooldown = Mathf.Clamp(value, 0, 99999); }
		}

		public bool UlimateOn
		{
			get { return _ultimateOn; }
			set { _ultimateOn = value; }
		}

		/// <summary>
		/// OnLevel fires on every assignment, even an unchanged one. Each level of difference calls
		/// Grow with ±0.066 × clamp(scale / 2, 0.5, 1.2): at scale 1 that is 0.033 per level, at
		/// scale 3 it is 0.0792.
		/// </summary>
		public int Level
		{
			get { return _level; }
			set
			{
				if (OnLevel != null)
				{
					OnLevel(value);
				}
				if (_level != value)
				{
					for (int i = 0; i < Mathf.Abs(value - _level); i++)
					{
						Grow((value <= _level ? 0 - 0.066f : 0.066f) * Mathf.Clamp(_scale / 2f, 0.5f, 1.2f));
					}
					_level = value;
				}
			}
		}

		/// <summary>
		/// OnExperience receives the gain, not the new total. At most five level-ups are handled
		/// per assignment. Each one subtracts the requirement at the current scale, which rises as
		/// Level's setter calls Grow; any surplus beyond five levels waits for the next gain.
		/// </summary>
		public float Experience
		{
			get { return _experience; }
			set
			{
				if (OnExperience != null)
				{
					OnExperience(value - _experience);
				}
				_experience = value;
				for (int i = 0; i < 5; i++)
				{
					if (_experience > GetRequiredExp() && CanLevelUp())
					{
						_experience = _experience - GetRequiredExp();
						Level++;
					}
				}
			}
		}

		/// <summary>
		/// In a network session the server setting caps Level, and a cap above 99 means no cap;
		/// offline, the Gameplay MaxLevel value caps it.
		/// </summary>
		private bool CanLevelUp()
		{

			if (CustomNetworkManager.IsServer || CustomNetworkManager.IsClient)
			{
				return Level < CustomNetworkManager.Instance.LoadedServerSettings.MaxLevel ||
				CustomNetworkManager.Instance.LoadedServerSettings.MaxLevel > 99;
			}
			else
			{
				return Level < Gameplay.Instance[Gameplay.I.MaxLevel];
			}
		}

		/// <summary>
		/// Requirements rise with Scale, so growing makes each level cost more. Outside Survival
		/// the requirement is Scale × clamp(Scale, 0.5, 5.5) / 5: 0.2 at scale 1 and 0.8 at scale
		/// 2. In Survival an AI needs (0.1 + Scale) × clamp(Scale, 0.5, 1.5) / 12, about 0.092 at
		/// scale 1. The local player's amount is divided by 8 instead and multiplied by
		/// clamp(MinSize, 1, 5).
		/// </summary>
		public virtual float GetRequiredExp()
		{
			if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
			{
				if (IsMyPlayer)
					return (0.1f + Scale) * Mathf.Clamp(Scale, 0.5f, 1.5f) * Mathf.Clamp(MinSize, 1, 5) / 8f;
				return (0.1f + Scale) * Mathf.Clamp(Scale, 0.5f, 1.5f) / 12f;
			}
			else
			{
				return Scale * Mathf.Clamp(Scale, 0.5f, 5.5f) / 5f;
			}
		}

		public bool OpenMouth
		{
			get { return _openMouth; }
			set
			{
				if (_openMouth != value)
				{
					_openMouth = value;
				}
			}
		}

		/// <summary>
		/// Records the default drags and finds the animation. OpenMouth is put on layer 1 so it
		/// plays over lower layers. Detail renderers are registered, and then LOD and detail are
		/// forced once so the first frame starts in a consistent state. Fish with MinSize above 0.8
		/// get a ragdoll component of size 0.1.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			_defaultDrag = GetComponent<Rigidbody>().drag;
			_defaultAngularDrag = GetComponent<Rigidbody>().angularDrag;
			Animation = GetComponentInChildren<Animation>(true);
			if (Animation["OpenMouth"] != null)
			{
				HasOpenMouthAnimation = true;
				Animation["OpenMouth"].layer = 1;
			}
			foreach (var detailRenderer in Assets.Code.GameLogic.Things.Extensions.DetailRenderer.SetupDetailRenderers(this, Animation))
			{
				AddDetailRenderer(detailRenderer);
			}
			ProcessLOD(true);
			RecalculateDetail();
			AutoGenerateRagdoll ragDoll = GetComponent<AutoGenerateRagdoll>();

			if (this is Fish && MinSize > 0.8f)
			{
				ragDoll = gameObject.AddComponent<AutoGenerateRagdoll>();
				ragDoll.Size = 0.1f;
			}

			if (ragDoll)
				hasRagDoll = true;

			// On death: EyeSlide goes to −1, predators are baited on Normal and harder, and the
			// ragdoll is built when the ragdoll setting is above 0.5, with the tails switched off.
			OnDeath += delegate
			{
				EyeSlide = -1f;
				if (Gameplay.Instance.Difficulty >= Gameplay.Difficult.Normal)
					BaitNearbyPredators();

				ragDoll = GetComponent<AutoGenerateRagdoll>();
				if (Graphics.Get(Graphics.Setting.RAGDOLLS) > 0.5f && ragDoll && rigidbody)
				{
					ragDoll.ForceBuild(Scale, rigidbody.mass, GetComponent<Collider>());
					for (int i = 0; i < _tails.Count; i++)
					{
						_tails[i].enabled = false;
					}
				}
			};
			Touch = gameObject.AddComponent<touchBendingPlayerListener>();

			// AI difficulty scaling of Skill; externally controlled creatures keep their value.
			if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Easy && !IsContolledExternaly) { Skill *= .3f; }
			if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard && !IsContolledExternaly) Skill *= 2f;

			// An Empty mouth raises the swallow threshold by 30%, so with EAT_SCALE 0.25 it
			// swallows targets below 0.325 × Scale.
			if (Mouth == MouthType.Empty) EatModifier *= 1.3f;
		}

		/// <summary>
		/// Makes visible predators of another type start hunting this creature. They must be within
		/// Scale × 8 (Scale × 13 on Hard), currently seeking food and able to eat it; at scale 1 on
		/// Normal the radius is 8 units. Does nothing without a branch or its visible list.
		/// </summary>
		private void BaitNearbyPredators()
		{
			var chunkSize = 8f;
			if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard)
			{
				chunkSize = 13f;
			}
			if (Branch == null || Branch.ObjectsVisible == null)
				return;
			var list = Branch.ObjectsVisible;
			for (int i = 0; i < list.Count; i++)
			{
				var predator = list[i] as Predator;
				if (predator != null && predator.GetType() != GetType() &&
						Vector3.Distance(predator.Position, Position) < Scale * chunkSize && predator.state == State.SeekingFood && predator.CanEatThisTing(this))
				{
					predator.StartHunting(this);
				}
			}
		}

		/// <summary>
		/// Clears the stun flag and sets the static speed multiplier shared by all instances: 0.5
		/// on Easy, 1.1 on Hard, 1 otherwise. Update applies it only to creatures that are not the
		/// local player.
		/// </summary>
		private void OnEnable()
		{
			Stunned = false;
			MaxSpeedMultiplier = 1f + (Gameplay.Instance.Difficulty == Gameplay.Difficult.Easy ? -0.5f : (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard ? 0.1f : 0f));
		}

		/// <summary>
		/// Each frame CurrentSpeed eases toward MovemSpeed, halved while nerfed. The lerp factor is
		/// deltaTime / 8, so at 60 fps each frame closes 1/480 of the gap.
		/// </summary>
		protected override void Update()
		{
			ProcessLOD();
            if (IsMyPlayer)
            {
                // Nerfed for only 0.5 speed
                CurrentSpeed = Mathf.Lerp(CurrentSpeed, MovemSpeed * (!_isNerfed ? 1f : 0.5f), Time.deltaTime / 8f);
            }
            else
            {
                // Nerfed for only 0.5 speed
                CurrentSpeed = Mathf.Lerp(CurrentSpeed, MovemSpeed * (!_isNerfed ? 1f : 0.5f) * MaxSpeedMultiplier, Time.deltaTime / 8f);
            }
			base.Update();
			if (OnUpdate != null) OnUpdate(Time.deltaTime, this);
			// Energy regenerates only while not sprinting, faster at high health and with a fuller
			// stomach. At full health the divisor is 5, so with Stomach 0.5 energy gains 1/5 × 0.5
			// × 3 = 0.3 per second; at zero health the divisor is 15 and the gain 0.1.
			if (!IsSprinting) Energy = Energy + Time.deltaTime / (15f - 10f * (Health / MaxHealth)) * Stomach * 3f;
			Energy = Mathf.Clamp01(Energy);
			Pain = Mathf.Lerp(Pain, 0f, Time.deltaTime * 4f);
			EatDelay -= Time.deltaTime;
			// Survival hunger. A starving local player turns 0.01 stomach into a hit of MaxHealth
			// × HungerDamage on each frame it is empty. Adults drain a full stomach over 240 ×
			// HungerSpeed × 5 × clamp(Level − 10, 5, 10) seconds: 6000 × HungerSpeed at level 1,
			// 12000 × HungerSpeed at level 20.
			if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
			{
				if (Stomach < 0.01f && IsMyPlayer)
				{
					Stomach = Stomach + 0.01f;
					Health = Health - MaxHealth * GameConfig.Instance.HungerDamage;
				}
				else if (this is Baby && IsMyPlayer)
				{
					Stomach -= Time.deltaTime / (120f * GameConfig.Instance.HungerSpeed);
				}
				else if (this is Baby && !IsMyPlayer)
				{
					Stomach -= Time.deltaTime / (120f) * GameConfig.Instance.HungerSpeed;
				}
				else
				{
					Stomach -= Time.deltaTime / (240f * GameConfig.Instance.HungerSpeed) / 5f / Mathf.Clamp(Level-10,5, 10);
				}
			}
			Stomach = Mathf.Clamp01(Stomach);
			ExpensiveOperationDelay -= Time.deltaTime;

            // Above 30% health the nerf is lifted and the pending-nerf handle is forgotten, so
            // TakeDamage can schedule a new one.
            if (Health / MaxHealth > 0.3f)
            {
                _isNerfed = false;
                NerfCoroutine = null;
            }

            if (!Dead)
			{
				// Healing starts HealDelay seconds after the last hit. Per second it adds 3
				// (resting) or 1 (swimming), divided by HealModifier and multiplied by
				// clamp01(Scale); on Normal at scale 1, resting gives 3/70 ≈ 0.043 health per
				// second. A Survival player heals only with Stomach above 0.5 and pays 0.001
				// stomach per frame for it.
				if (Time.time - TimeTookDamage > HealDelay())
				{
					if (IsMyPlayer && Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
					{
						if (Stomach > 0.5 && Health < MaxHealth)
						{
							Health = Health + (Time.deltaTime * (!_isSwimming ? 3f : 1f)) / HealModifier() * Mathf.Clamp01(Scale);
							Stomach = Stomach - 0.001f;
						}
					}
					else
					{
						Health = Health + (Time.deltaTime * (!_isSwimming ? 3f : 1f)) / HealModifier() * Mathf.Clamp01(Scale);
					}
					// Once health has reached its maximum, the oldest wound decal is removed every
					// 1.5 seconds of accumulated healing time.
					HealTick += Time.deltaTime;
					if (HealTick > 1.5f && Mathf.Abs(Health - MaxHealth) < 0.01f)
					{
						WoundDecals.RemoveOldest();
						WoundDecals.UpdateDecals();
						HealTick = 0f;
					}
				}
				if (_mediumDetail || _highDetail)
					if (UnityEngine.Random.Range(0f, 100f) > 99.8f - Noisiness)
					{
						DoRandomSound();
					}
				// These expression values use unscaled time, so time scale does not change them.
				// Anger and EyeSlide fall to 0, DefaultFocus drifts to 0 and Focus follows it;
				// random nudges on 5% and 1% of frames keep the eyes moving.
				Anger = Mathf.Lerp(Anger, 0f, Time.unscaledDeltaTime * 3f);
				EyeSlide = Mathf.Lerp(EyeSlide, 0f, Time.unscaledDeltaTime * 3f);
				DefaultFocus = Mathf.Lerp(DefaultFocus, 0, Time.unscaledDeltaTime * 0.5f);
				Focus = Mathf.Lerp(Focus, DefaultFocus, Time.unscaledDeltaTime);
				if (UnityEngine.Random.Range(0f, 100f) < 5f)
				{
					DefaultFocus = DefaultFocus + UnityEngine.Random.Range(-0.5f, 0.5f);
				}
				if (UnityEngine.Random.Range(0f, 100f) < 1f)
				{
					EyeSlide = EyeSlide + UnityEngine.Random.Range(-0.5f, 0.1f);
				}
			}
		}

		/// <summary>
		/// Divisor of the heal rate, so a larger value means slower healing: Easy 50, Hard 120,
		/// otherwise 70.
		/// </summary>
		private static int HealModifier()
		{
			switch (Gameplay.Instance.Difficulty)
			{
				case Gameplay.Difficult.Easy:
					return 50;
				case Gameplay.Difficult.Hard:
					return 120;
				default:
					return 70;
			}
		}

		/// <summary>
		/// Seconds without damage before healing begins: Easy 2, Hard 10, otherwise 5.
		/// </summary>
		private static int HealDelay()
		{
			switch (Gameplay.Instance.Difficulty)
			{
				case Gameplay.Difficult.Easy:
					return 2;
				case Gameplay.Difficult.Hard:
					return 10;
				default:
					return 5;
			}
		}

		/// <summary>
		/// Physics-rate AI step. In a network session, only the object with authority runs movement
		/// and AI past base.FixedUpdate.
		/// </summary>
		protected override void FixedUpdate()
		{
			if (rigidbody == null)
				return;
			_lastTimeUpdated -= Time.fixedDeltaTime;
			// _lastTimeUpdated is reset to one or two fixed steps, so this return skips alternate
			// steps exactly when RelativeCoeficient is 2; FixedDeltaTime and Chance double to make
			// up for it.
			if (!CustomNetworkManager.IsServer && _lastTimeUpdated > 0f) if (!_mediumDetail) return;
			_lastTimeUpdated = Time.fixedDeltaTime * RelativeCoeficient();
			// Anything in Bitten puts the body under rigid control. Destroyed entries are pruned
			// after the flag is set, so control is released one step after the last biter is gone.
			if (Bitten.Count > 0)
			{
				if (!RigidControll)
				{
					RigidControll = true;
				}
				Bitten.RemoveAll(delegate (ActiveThing thing)
				{
					return thing == null;
				});
			}
			else if (RigidControll)
			{
				RigidControll = false;
			}
			base.FixedUpdate();

			if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
			{
				if (!hasAuthority) return;
			}

			if (OnFixedUpdate != null)
			{
				OnFixedUpdate(FixedDeltaTime());
			}

			if (!IsContolledExternaly)
				RandomMovement();

			// A nerfed creature sometimes baits predators and moves only while NerfTime is false,
			// which makes its motion come in bursts.
			if (_isNerfed)
			{
				if (Chance(5f))
					BaitNearbyPredators();
				if (!NerfTime())
				{
					Movement();
				}
			}
			else
			{
				Movement();
			}

			// Dead or stunned creatures stop here, after movement has run, except zombies, which
			// keep running their AI.
			if (Dead || Stunned)
            {
				if(!(this is Zombie))
					return;
			}

			if (!IsContolledExternaly)
			{
				// In Survival, hunger interrupts path following, nesting and idling.
				if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival && IsHungry)
				{
					if (state == State.FollowingPath || state == State.Nesting || state == State.Idle)
					{
						state = State.SeekingFood;
					}
				}
				switch (state)
				{
					// Without a mate, one random visible thing is tried; anything that is not a
					// creature leaves the mate null. A missing mate, or one over 10 units away, is
					// dropped with 30% chance and the state abandoned with 10% chance per tick;
					// otherwise courting continues.
					case State.Mating:
						{
							if (_currentMate == null)
							{
								var index = UnityEngine.Random.Range(0, View.thingsIn.Count);
								while (index < View.thingsIn.Count)
								{
									_currentMate = View.thingsIn[index] as LivingEntity;
									break;
								}
							}
							if (_currentMate == null || Vector3.Distance(Position, _currentMate.Position) > 10)
							{
								if (Chance(30))
									_currentMate = null;
								if (Chance(10))
									state = State.Idle;
								break;
							}
							else
							{
								AttemptToMate(_currentMate);
								if (Energy > 0.5f && Chance(5))
								{
									IsSprinting = true;
								}
								if (Chance(10))
									_currentMate = null;
								break;
							}
						}
					// Ends when there is no group or the creature is within the group's Density of
					// Center(). Until then it swims, and on 10% of ticks it turns 15 to 89 degrees
					// toward the rotation that looks along Position − Center().
					case State.Grouping:
						{
							if (Group == null || Vector3.Distance(Position, Center()) < Group.Density)
							{
								state = State.Idle;
								break;
							}
							IsSwimming = true;
							if (Chance(10f))
							{
								TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Position - Center()), UnityEngine.Random.Range(15, 90));
							}

							if (Energy > 0.5f && Chance(5))
							{
								IsSprinting = true;
							}

							break;
						}
					// A node counts as reached within 1 + Scale units; reaching one moves to the
					// next and resets the per-node timer. More than 3 seconds spent on one node,
					// or running past the last node, returns to Idle.
					case State.FollowingPath:
						if (_currentPath == null || _currentPath.Count <= _currentPathNextID)
						{
							state = State.Idle;
						}
						else
						{
							var targetNode = _currentPath[_currentPathNextID];
							var isFarFromNode = Vector3.Distance(targetNode, Position) > 1 + Scale;
							if (isFarFromNode)
							{
								Vector3 eulerAngles = TargetRotation.eulerAngles;
								TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z))
								, Quaternion.LookRotation(targetNode - Position + Vector3.forward), 0.7f), 0.5f);
								_timeFollowingNextPathNode += FixedDeltaTime();
								/// <summary>
								/// If fish struggled to find path node - give up and remain idle
								/// </summary>
								if (_timeFollowingNextPathNode > 3f)
								{
									state = State.Idle;
								}
							}
							else
							{
								_currentPathNextID++;
								_timeFollowingNextPathNode = 0f;
							}
						}
						break;
					// Survival only. On 10% of ticks, a random nest registered for this exact type
					// is confronted if within 70 units; on another 10%, every visible nest is
					// confronted. Confront adopts the first nest when none is held.
					case State.FindingNest:
						if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
						{
							IsSwimming = true;
							if (Chance(10f) && Nest.AllNests.ContainsKey(base.GetType()))
							{
								var nests = Nest.AllNests[base.GetType()];
								var nest = nests[UnityEngine.Random.Range(0, nests.Count)];
								if (Vector3.Distance(Position, nest.Position) < 70)
								{
									Confront(nest);
								}
							}
							if (Chance(10f) && Branch != null)
							{
								foreach (var at in Branch.ObjectsVisible)
								{
									var othernest = at as Nest;
									if (othernest != null)
									{
										Confront(othernest);
									}
								}
							}
						}
						else
						{
							state = State.Idle;
						}
						break;
					// Survival only, acting on 20% of ticks. Without a group: a creature with no
					// nest that looks for nests goes back to FindingNest; otherwise one more than
					// 5 units from Home paths back to it. In a group it paths to Center() instead.
					// FindPath may be throttled, in which case the previous path is followed.
					case State.Nesting:
						if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
						{
							if (Chance(20f))
							{
								if (Group == null)
								{
									if (Nest == null && FindNests)
									{
										state = State.FindingNest;
										break;
									}
									bool farFromHome = Vector3.Distance(Home, Position) > 5f;
									IsSwimming = farFromHome;
									if (farFromHome)
									{
										FindPath(Home);
										state = State.FollowingPath;
									}
								}
								else
								{
									bool farFromCenter = Vector3.Distance(Center(), Position) > 5f;
									if (farFromCenter)
									{
										FindPath(Center());
										state = State.FollowingPath;
									}
								}
							}
						}
						else
						{
							state = State.Idle;
						}
						break;
					// Idle stops sprinting. In Survival, group-forming creatures switch to
					// Grouping; Halloween restores the normal zombie eyes; other modes defer to
					// DoIdle.
					case State.Idle:
						IsSprinting = false;
						if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
						{
							if (MakeGroups)
							{
								state = State.Grouping;
							}
						}
						else if (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween)
						{
							if (_halloweenEyes)
							{
								_halloweenEyes = false;
								foreach (var eye in _eyes)
								{
									eye.DefaultMaterial = AutoSerializedAsset<MaterialManager>.Instance.ZombieEyeMaterial;
								}
							}
						}
						else
						{
							DoIdle();
						}
						break;
					// Gives up once the threat is gone or farther than GroupRange.
					case State.Escaping:
						if (TargetToEscape == null || Vector3.Distance(TargetToEscape.Position, Position) > GroupRange)
						{
							state = State.Idle;
						}
						else
						{
							Escape();
						}
						break;
					case State.SeekingFood:
						SeekFood();
						break;
					// In Halloween, zombie eyes turn red while chasing the local player and back
					// otherwise; _halloweenEyes limits the material swaps to changes. In Crab
					// madness, fish drop the evil king crab as a target.
					case State.Killing:
						if (Gameplay.Instance.GameMode == Gameplay.Mode.Crab_madness)
						{
							if (TargetToEat is EvilKingCrab && this is Fish)
							{
								TargetToEat = null;
							}
						}
						else if (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween)
						{
							if (TargetToEat is LivingEntity && (TargetToEat as LivingEntity).IsMyPlayer)
							{
								if (!_halloweenEyes)
								{
									_halloweenEyes = true;
									foreach (var eye in _eyes)
									{
										eye.DefaultMaterial = AutoSerializedAsset<MaterialManager>.Instance.ZombieEyeMaterialRed;
									}
								}
							}
							else
							{
								if (_halloweenEyes)
								{
									_halloweenEyes = false;
									foreach (var eye in _eyes)
									{
										eye.DefaultMaterial = AutoSerializedAsset<MaterialManager>.Instance.ZombieEyeMaterial;
									}
								}
							}
						}

						LivingEntity livingTarget = TargetToEat as LivingEntity;
						if (livingTarget != null)
						{
							// Non-bosses abandon boss targets. With no target left, Survival falls
							// back to seeking food when hungry and to Idle otherwise.
							if (!IsBoss && livingTarget.IsBoss)
							{
								StopHunting(TargetToEat);
							}
						}

						if (TargetToEat != null)
						{
							EatTarget();
							break;
						}
						else
						{
							if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
							{
								state = ((!IsHungry) ? State.Idle : State.SeekingFood);
								break;
							}
							else
							{
								state = State.Idle;
							}
							break;
						}
				}
			}
			// Obstacle avoidance runs after the state logic, so it can bend whatever rotation that
			// logic chose this step.
			if (!IsContolledExternaly)
				DodgeObtacle();
		}

		/// <summary>
		/// True when cos(7 × time) exceeds the health fraction. Nerfed creatures sit below 30%
		/// health, so for a fraction f this holds for about arccos(f)/π of each 0.9-second cycle:
		/// half the time at f = 0, about 47% at f = 0.1.
		/// </summary>
		public bool NerfTime()
		{
			return Mathf.Cos(Time.time * 7f) > 1f * (Health / MaxHealth);
		}

		/// <summary>
		/// On 10% of ticks, releases both attack actions. Finds a target if there is none and
		/// starts hunting it. Near its nest (within Nest.distance / 3 of Home), it sometimes steers
		/// toward the nest entrance, or toward Home when the ray to the entrance hits layer 8,
		/// where 256 equals layerMask.
		/// </summary>
		protected virtual void SeekFood()
		{
			if (Chance(10f))
			{
				Cast(DamageAction, false);
				Cast(ConsumeAction, false);
			}
			if (TargetToEat == null)
			{
				FindTargetToEat();
			}
			if (TargetToEat != null)
			{
				StartHunting(TargetToEat);
			}
			if (Chance(10f) && Nest != null && Vector3.Distance(Home, Position) < Nest.distance / 3)
			{
				IsSwimming = true;
				RaycastHit cast;
				bool blocked = Physics.Raycast(new Ray(Position, (Nest.Entrance.transform.position - Position).normalized), out cast, (Home - Position).magnitude, 256);
				Vector3 eulerAngles = TargetRotation.eulerAngles;
				TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z))
				, Quaternion.LookRotation((blocked ? Home : Nest.Entrance.transform.position) - Position + Vector3.forward), 0.7f), 0.5f);
			}
		}

		protected Vector3 Center()
		{
			// Home when StayAtHome is set; otherwise the current group's center.
			return StayAtHome ? Home : Group.Center;
		}

		/// <summary>
		/// On Hard, idling turns straight into seeking food; on other difficulties this happens on
		/// 10% of ticks.
		/// </summary>
		protected virtual void DoIdle()
		{
			if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard)
				state = State.SeekingFood;
			if (Chance(10f))
			{
				state = State.SeekingFood;
			}
		}

		/// <summary>
		/// Non-predators release their damage action and sprint while energy is above 0.5. Steering
		/// corrections happen more often with higher Skill: with chance 2 + 25 × Skill percent per
		/// tick, plus random pitch changes of up to 30 degrees with chance 1 + 5 × Skill.
		/// </summary>
		protected virtual void Escape()
		{
			IsSwimming = true;
			if (!(this is Predator))
			{
				Cast(DamageAction, false);
			}
			if (Energy > 0.5)
			{
				IsSprinting = true;
			}

			// Distance is measured to the predator's mouth object, _eater, not to its body.
			var distanceToPredator = Vector3.Distance(Position, TargetToEscape._eater.transform.position);
			if (Chance(2f + 25f * Skill))
			{
				// Close to the mouth (within 2.5 + 2.5 × predator scale), the prey turns sideways
				// across the predator, along the cross product of its forward and up. It picks the
				// side its own heading is already closer to.
				if (distanceToPredator < 2.5 + 2.5f * TargetToEscape.Scale)
				{
					bool isClockWise = Vector3.Distance(Forward, TargetToEscape.transform.right) > Vector3.Distance(Forward, -TargetToEscape.transform.right);
					TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation((isClockWise ? 1f : -1f) * Vector3.Cross(TargetToEscape.transform.forward, TargetToEscape.transform.up)), 0.3f);
				}
				else
				{
					// Farther away, it heads away from a point one predator-scale in front of the
					// predator, biased along the predator's forward by 0.4 × its speed.
					TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Position - (TargetToEscape.Position + TargetToEscape.Forward * TargetToEscape.Scale) + TargetToEscape.Magnitude * 0.4f * TargetToEscape.Forward, Vector3.up), 0.5f);
				}
			}
			if (Chance(1f + 5f * Skill))
			{
				Vector3 eulerAngles = TargetRotation.eulerAngles;
				TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(eulerAngles.x + UnityEngine.Random.Range(-30f, 30f), eulerAngles.y, eulerAngles.z)), 0.1f);
			}
			if (Chance(10f) && ScaredSound.Count > 0)
			{
				AudioSoundEffect scaredSound = Audiomanager.Instance.PlaySoundEffect(this.ScaredSound[UnityEngine.Random.Range(0, this.ScaredSound.Count)].name, base.transform.position, this.Scale, false);
				scaredSound.maxDistance = 7f + this.Scale * 7f;
				scaredSound.Pitch = UnityEngine.Mathf.Clamp(0.5f + this.Scale / 2f, 0.7f, 1.2f);
				scaredSound.transform.parent = base.transform;
			}
		}

		/// <summary>
		/// Distance is refreshed every 1 + 1 / (1 + Scale / 2) seconds: about 1.67 s at scale 1 and
		/// 1.5 s at scale 2. Medium detail applies within 15 + 30 × Scale and high detail within 5
		/// + 5 × Scale, using the distance scaled by 1.5 − LODDistance.
		/// </summary>
		protected virtual void ProcessLOD(bool force = false)
		{
			_distanceRecalcTime += FixedDeltaTime();

			if (force || _distanceRecalcTime > (1f + 1f / (1f + Scale / 2f)))
			{
				DistanceToCamera = Vector3.Distance(InGameCamera.Instance.transform.position, Position) * (1.5f - Graphics.LODDistance);
				// MediumDetail is set before HighDetail, so RecalculateDetail still sees the old
				// high flag; the HighDetail setter corrects the eyes right after.
				MediumDetail = DistanceToCamera < (15f + 30f * Scale);
				HighDetail = DistanceToCamera < (5f + 5f * Scale);
				_distanceRecalcTime = 0;
			}

			if (_highDetail)
			{
				SetupSwimVolume();
			}
		}

		/// <summary>
		/// Volume is Magnitude / 3, capped at MaxSwimVolume × SoundVolume × 0.4. Pitch is 0.3 +
		/// Magnitude / 15 within 0.1–1.5, so a speed of 3 gives pitch 0.5.
		/// </summary>
		protected virtual void SetupSwimVolume()
		{
			Swim.volume = Mathf.Clamp(Magnitude / 3f, 0, MaxSwimVolume * Audiomanager.SoundVolume * 0.4f);
			Swim.pitch = Mathf.Clamp(0.3f + Magnitude / 15f, 0.1f, 1.5f);
		}

		/// <summary>
		/// Base chance is 10% per tick with turns of up to 30 degrees. Escaping raises this to 40%
		/// with 20 degrees; hunting lowers it to 2% with 5 degrees. While hunting, the ray stops at
		/// 90% of the distance to the target, so the target itself is not treated as an obstacle.
		/// </summary>
		protected virtual void DodgeObtacle()
		{
			float chance = 10f;
			float rotationSpeed = 30f;
			if (state == State.Escaping)
			{
				chance += 30f;
				rotationSpeed -= 10;
			}
			else if (state == State.Killing)
			{
				chance -= 8f;
				rotationSpeed -= 25;
			}
			if (Chance(chance))
			{
				RaycastHit hit;
				float distanceToView = 1.5f * Scale + 1f + Magnitude;
				if (state == State.Killing && TargetToEat != null)
				{
					distanceToView = Vector3.Distance(Position, TargetToEat.Position) * 0.9f;
				}
				if (Physics.Raycast(new Ray(Position, Forward), out hit, distanceToView, 256))
				{
					var normal = hit.normal;
					// The rotation turns toward the hit surface's normal twice, with up and then
					// down as reference, each by up to rotationSpeed degrees.
					TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up), rotationSpeed);
					TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down), rotationSpeed);
				}
			}
		}

		/// <summary>
		/// Slow is clamped to 0–1 and decays toward 0; sprinting is cut when energy is nearly
		/// empty.
		/// </summary>
		protected virtual void Movement()
		{
			Slow = Mathf.Lerp(Mathf.Clamp01(Slow), 0f, 2f * FixedDeltaTime());
			if (_energy < 0.01)
			{
				this.IsSprinting = false;
			}
		}

		/// <summary>
		/// BeforeDealDamage sees the raw damage, while OnDealDamage sees it after DamageStat.
		/// Offline, damage is applied directly. In a session, only the object with authority sends
		/// it, through CmdDealDamage.
		/// </summary>
		public virtual void DealDamage(ActiveThing thing, float damage, LivingEntity.DamageType type = LivingEntity.DamageType.Normal)
		{
			if (thing == null)
				return;
			if (BeforeDealDamage != null)
				BeforeDealDamage(thing, damage, type);
			damage *= DamageStat;
			if (!CustomNetworkManager.IsClient && !CustomNetworkManager.IsServer)
				thing.TakeDamage(damage, this, type);
			else if (hasAuthority)
				CmdDealDamage(GetComponent<NetworkIdentity>(), thing.GetComponent<NetworkIdentity>(), damage, type);
			if (OnDealDamage != null)
				OnDealDamage(thing, damage, type);
		}

		/// <summary>
		/// Runs on the server: applies the damage and sends the resulting health to every client.
		/// </summary>
		[Command(channel = 1)]
		private void CmdDealDamage(NetworkIdentity dealer, NetworkIdentity taker, float damage, DamageType type)
		{
			if (taker != null)
			{
				var target = taker.GetComponent<ActiveThing>();
				target.TakeDamage(damage, this, type);
				RpcDealDamage(GetComponent<NetworkIdentity>(), taker, damage, target.Health, type);
			}
		}

		[ClientRpc(channel = 1)]
		private void RpcDealDamage(NetworkIdentity dealer, NetworkIdentity taker, float damage, float newHp, DamageType type)
		{
			// The server already applied the damage in CmdDealDamage. Clients replay it for its
			// side effects and then overwrite Health with the server's value, so every copy
			// agrees.
			if (CustomNetworkManager.IsServer)
				return;
			if (dealer != null && taker != null)
			{
				var target = taker.GetComponent<ActiveThing>();
				target.TakeDamage(damage, dealer.GetComponent<LivingEntity>(), type);
				target.Health = newHp;
			}
		}

		public override void Grow(float amount)
		{
			// In Survival, growth is scaled by 0.6 × MinSize, so a creature with MinSize 1 grows
			// 60% of the requested amount.
			if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
			{
				base.Grow(amount * 0.3f * (MinSize * 2f));
			}
			else
			{
				base.Grow(amount);
			}
		}

		/// <summary>
		/// Stops only this component's coroutines. Stun and EatAnimation run on Map.Instance and
		/// keep going.
		/// </summary>
		protected virtual void OnDisable()
		{
			base.StopAllCoroutines();
		}

		/// <summary>
		/// True only offline; in a network session, eating never sets EatDelay here.
		/// </summary>
		public bool ApplyEatDelay
		{
			get
			{
				return !CustomNetworkManager.IsClient && !CustomNetworkManager.IsServer;
			}
		}

		/// <summary>
		/// Eats a target that is small enough, a passive floater, or food that can be sucked in in
		/// the current mode. Experience, health, energy, sound, currency and stomach are all
		/// derived from 0.005 × the target's experience value.
		/// </summary>
		public void AttepmtToEat(ActiveThing thing)
		{
			if (thing != null)
			{
				if (!thing.CanBeEaten)
				{
					Debug.LogError("Unenabled eating");
				}
				else if (EatDelay > 0f)
				{
					Debug.LogError("eat delayed eating");
				}
				else
				{
					Food food = thing as Food;
					if (thing.Scale < Scale * EAT_SCALE * EatModifier || thing is PassiveFloater ||
					(food != null && (Gameplay.Instance.GameMode != Gameplay.Mode.Survival ? food.CanBeSuckedIn : food.CanBeSuckedInSurvival)))
					{
						if (thing is PassiveFloater)
						{
							// Floaters are not consumed whole: each bite shrinks them by 0.3 and
							// costs 0.1 / Scale seconds of delay.
							if (ApplyEatDelay) EatDelay = 0.1f / Scale;
							(thing as PassiveFloater).Scale -= 0.3f;
						}
						else
						{
							// The target is marked uneatable and stops colliding, so no other
							// eater can take it while EatAnimation runs.
							thing.CanBeEaten = false;
							thing.rigidbody.detectCollisions = false;
							if (food != null && (Gameplay.Instance.GameMode != Gameplay.Mode.Survival ? food.CanBeSuckedIn : food.CanBeSuckedInSurvival))
							{
								// Suckable food delays by (BonusValue − 0.25) / Scale × 2 / 6;
								// BonusValue 1 at scale 1 gives 0.25 s.
								if (ApplyEatDelay) EatDelay = (food.BonusValue - 0.25f) / Scale * 2 / 6f;
							}
							else
							{		
								CurrentSpeed *= 0.5f;
								// Swallowing halves the stored speed and delays by 1 +
								// (thing.Scale − Scale / 3) × 2. A scale-2 eater taking a 0.4
								// target waits 1 + (0.4 − 0.667) × 2 ≈ 0.47 s.
								if (ApplyEatDelay) EatDelay = 1f + (thing.Scale - Scale / 3f) * 2;
							}
						}

						float baseVal = 0.005f * thing.GetExpValue();

						float exp = baseVal;

						// Network sessions scale experience by the server rate × 3. GrowthBonus
						// adds a proportional bonus, and offline, creatures not controlled
						// externally get double.
						if (CustomNetworkManager.IsServer || CustomNetworkManager.IsClient)
						{
							exp *= CustomNetworkManager.Instance.LoadedServerSettings.ExperienceRate * 3f;
						}
						exp *= 1f + GrowthBonus;
						
						if (!CustomNetworkManager.IsServer && !CustomNetworkManager.IsClient && !IsContolledExternaly)
						{
							exp *= 2f;
						}
						// Health and energy use the unscaled base value, so rate and bonus
						// settings affect only experience and stomach.
						Health += thing.MaxHealth / 3f * baseVal + baseVal * 2;
						Energy += thing.MaxHealth / 3f * baseVal;
						if (MediumDetail)
						{
							AudioSoundEffect eatSound = Audiomanager.Instance.PlaySoundEffect("eat0", base.transform.position, 0.1f, false);
							eatSound.maxDistance = 2f + thing.Scale / Scale * 15f;
							eatSound.Pitch = Mathf.Clamp((0.5f + AttackSpeed * 0.5f) / (thing.Scale / Scale), 0.8f, 2f);
							eatSound.transform.parent = transform;
							string skinSoundName = "Eat_";
							switch (thing.Skin)
							{
								case ActiveThing.SkinType.Leather:
									skinSoundName += "Soft";
									break;
								case ActiveThing.SkinType.Scale:
									skinSoundName += "Crisp";
									break;
								case ActiveThing.SkinType.Plate:
									skinSoundName += "VeryCrisp";
									break;
							}
							AudioSoundEffect skinSound = Audiomanager.Instance.PlaySoundEffect(skinSoundName, base.transform.position, 0.8f, false);
							skinSound.maxDistance = 2f + thing.Scale / Scale * 15f;
							skinSound.Pitch = Mathf.Clamp((0.5f + AttackSpeed * 0.5f) / (thing.Scale / Scale), 0.8f, 2f);
							skinSound.transform.parent = transform;
							AudioSoundEffect chewSound = Audiomanager.Instance.PlaySoundEffect("eat" + UnityEngine.Random.Range(1, 3), base.transform.position, 0.1f, false);
							chewSound.maxDistance = 2f + thing.Scale / Scale * 15f;
							chewSound.Pitch = Mathf.Clamp((0.5f + AttackSpeed * 0.5f) / (thing.Scale / Scale), 0.8f, 2f);
							chewSound.transform.parent = transform;
						}
						if (OnEat != null)
						{
							OnEat(thing);
						}
						Map.Instance.StartCoroutine(EatAnimation(thing, this));
						float moneyMultiplier = 0f;
						if (thing is Goldfish) moneyMultiplier += 1f;
						if (thing is Assets.Code.Things.Foods.Meat) moneyMultiplier += 0.1f;
						// Outside Survival, the local player earns baseVal × 70 coins, plus 1 for
						// a goldfish or 0.1 for meat.
						if (IsMyPlayer && Gameplay.Instance.GameMode != Gameplay.Mode.Survival) PlayerCurrency.Amount += baseVal * 70f + moneyMultiplier;
						if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
						{
							// Stomach gain is relative to the current requirement: exp × 2 /
							// GetRequiredExp(). It is applied before Experience, so any level-up
							// and growth from this meal does not change it.
							Stomach += (exp * 2f / GetRequiredExp());
						}
						Experience += exp;
					}
				}
			}
		}

		/// <summary>
		/// Damage is CalculateDamage at the current scale times CalculateDefence for the bite
		/// direction from mouth to target. Dead non-zombies and passive floaters are ignored.
		/// </summary>
		public void AttemptToBite(ActiveThing thing, Vector3 velocity)
		{
			if ((Dead && !(this is Zombie)) || thing is PassiveFloater)
				return;
			if (thing != null)
			{
				bool itchy = false;
				float baseVal = CalculateDamage(_scale);
				float damage = baseVal;
				damage *= CalculateDefence(thing.Skin, Mouth, this, thing, (thing.Position - _eater.transform.position).normalized);
				// When armour reduces the damage below 10% of the base, a fixed −0.1 is dealt and
				// no joint is made.
				if (damage < 0.1f * baseVal)
				{
					damage = -0.1f;
					itchy = true;
				}
				// Eggs that would hatch into this creature's type, or into a baby's adult type,
				// also receive −0.1, but the bite still latches on.
				if (thing is EggSphere)
				{
					var egg = thing as EggSphere;
					if (this is Baby && ((this as Baby).AdultFish.GetType() == egg.ToHatchAdultType))
					{
						damage = -0.1f;
					}
					if (egg.ToHatchAdultType == GetType())
					{
						damage = -0.1f;
					}
				}
				DealDamage(thing, damage);
				// Only one bite joint at a time: the body half-turns toward the target and is
				// joined to it, and fish wiggle by 0.3 / Scale.
				if (_joint == null && !itchy)
				{
					RigidControll = true;
					rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(thing.transform.position - transform.position, transform.up), 0.5f));
					this.BittenInto = thing;
					ActionUtils.CreateBiteJoint(this, thing, this._eater, this.Bitten, out this._joint, MediumDetail);
					if (this.DoWiggle && this is Fish && !(thing is EggSphere))
					{
						(this as Fish).Wiggle(0.3f / this.Scale);
					}
				}
			}
		}

		/// <summary>
		/// Same damage rule as a bite without the armour floor, plus a velocity change on the
		/// target. The direction is toward the target plus this body's velocity, scaled by (0.5 +
		/// Scale / thing.Scale) × (1 + PassiveValue); equal scales give 1.5, and food takes a
		/// tenth.
		/// </summary>
		public void AttemptToPunch(ActiveThing thing, Vector3 velocity)
		{
			if ((Dead && !(this is Zombie)))
				return;
			if (thing != null)
			{
				float baseVal = CalculateDamage(Scale);
				baseVal *= CalculateDefence(thing.Skin, Mouth, this, thing, (thing.Position - _eater.transform.position).normalized);
				DealDamage(thing, baseVal);
				float extraForceMultiplier = 1f;
				if (thing is Food) extraForceMultiplier *= 0.1f;
				thing.rigidbody.AddForceAtPosition(((thing.transform.position - transform.position).normalized + rigidbody.velocity) * (0.5f + Scale / thing.Scale) * (1f + PassiveValue) * extraForceMultiplier, transform.position, ForceMode.VelocityChange);

			}
		}

		/// <summary>
		/// Cubic in scale: 0.044 at scale 1, 0.275 at scale 2, 0.902 at scale 3.
		/// </summary>
		public static float CalculateDamage(float scale)
		{
			return 0.011f + scale * scale * scale * 0.033f;
		}

		/// <summary>
		/// A directional factor for placoderms, lobsters and crabs is combined with a
		/// skin-versus-mouth factor; anything not listed gets 0.85.
		/// </summary>
		public static float CalculateDefence(ActiveThing.SkinType skin, ActiveThing.MouthType mouth, LivingEntity attacker, ActiveThing defender, Vector3 attackAngle)
		{
			float multiplier = 1;
			if (defender is Placoderm)
			{
				if (mouth == ActiveThing.MouthType.Teeth)
				{
					// For placoderms the factor is (120 / (10 + angle))², clamped to 0.15–3. An
					// attack direction matching the defender's forward (angle 0) gives 144 → 3; an
					// angle of 170 gives (120 / 180)² ≈ 0.44.
					float angle = 10 + Vector3.Angle(attackAngle, defender.Forward);
					angle /= 120.0f;
					angle *= angle;
					multiplier /= angle;
					multiplier = Mathf.Clamp(multiplier, 0.15f, 3f);
				}
			}
			else if (defender is Shark)
			{
				multiplier *= 1.3f;
			}
			else if (defender is Lobster || defender is Crab)
			{
				if (mouth == ActiveThing.MouthType.Teeth)
				{
					float angle = 10 + Vector3.Angle(attackAngle, defender.transform.up);
					angle /= 120.0f;
					angle *= angle;
					multiplier /= angle;
					multiplier = Mathf.Clamp(multiplier, 0.4f, 3f);
				}
			}
			// Leather takes 0.85 from beaks and empty mouths and 1.3 from teeth. Plate takes 2.3
			// from beaks and 0.4 from teeth or empty mouths.
			switch (skin)
			{
				case ActiveThing.SkinType.Leather:
					{
						if (mouth == LivingEntity.MouthType.Beak || mouth == LivingEntity.MouthType.Empty)
						{
							return multiplier * 0.85f;
						}
						else if (mouth == LivingEntity.MouthType.Teeth)
						{
							return multiplier * 1.3f;
						}
						break;
					}
				case ActiveThing.SkinType.Plate:
					{
						if (mouth == LivingEntity.MouthType.Beak)
						{
							return multiplier * 2.3f;
						}
						else if (mouth == LivingEntity.MouthType.Teeth || mouth == LivingEntity.MouthType.Empty)
						{
							return multiplier * 0.4f;
						}
						break;
					}
			}
			return multiplier * 0.85f;
		}

		/// <summary>
		/// Runs on Map.Instance, so it outlives the eater's own coroutines. It first frees the
		/// victim physically: collider off, collisions with the eater ignored, its bite joint and
		/// the joints of creatures biting it destroyed, and its spring joint and rigidbody removed.
		/// It then waits one physics step.
		/// </summary>
		public static IEnumerator EatAnimation(ActiveThing thing, LivingEntity e)
		{
			if (thing is PassiveFloater)
				yield break;
			if (thing != null && e != null)
			{
				Collider collider = thing.GetComponent<Collider>();
				collider.enabled = false;
				if (e.gameObject.activeInHierarchy && thing.gameObject.activeInHierarchy)
				{
					Physics.IgnoreCollision(thing.GetComponent<Collider>(), e.GetComponent<Collider>());
				}
				LivingEntity le = thing as LivingEntity;
				if (le != null)
				{
					if (le._joint != null)
					{
						Destroy(le._joint);
					}
					if (le.Bitten.Count > 0)
					{
						foreach (var fish in le.Bitten)
						{
							var lefish = fish as LivingEntity;
							if (lefish != null && lefish.BittenInto == thing)
							{
								Destroy(lefish._joint);
							}
						}
					}
				}
				SpringJoint spring = thing.gameObject.GetComponent<SpringJoint>();
				if (spring != null)
				{
					Destroy(spring);
				}
				Destroy(thing.rigidbody);
				yield return new WaitForFixedUpdate();
				// For 20 frames the victim is pulled toward the eater's mouth while the eater
				// turns to face it; the victim is then parented to the mouth and the cleanup is
				// repeated.
				for (int i = 0; i < 20; i++)
				{
					if (thing == null || e == null)
					{ continue; }
					e.TargetRotation = Quaternion.RotateTowards(e.TargetRotation, Quaternion.LookRotation(thing.Position - e.Position, e.transform.up), 5f * Time.deltaTime);
					thing.transform.position = Vector3.Lerp(thing.transform.position, e._eater.transform.position, Time.deltaTime * 5f);
					thing.transform.position = Vector3.MoveTowards(thing.transform.position, e._eater.transform.position, Time.deltaTime / 2f);
					yield return new WaitForEndOfFrame();
				}
				if (thing != null && e != null)
				{
					if (e.gameObject.activeInHierarchy && thing.gameObject.activeInHierarchy)
					{
						Physics.IgnoreCollision(thing.GetComponent<Collider>(), e.GetComponent<Collider>());
					}
					thing.transform.parent = e._eater.transform;
					thing.transform.localPosition = Vector3.zero;
					if (le != null)
					{
						if (le._joint != null)
						{
							Destroy(le._joint);
						}
						if (le.Bitten.Count > 0)
						{
							foreach (var fish in le.Bitten)
							{
								var lefish = fish as LivingEntity;
								if (lefish != null && lefish.BittenInto == thing)
								{
									Destroy(lefish._joint);
								}
							}
						}
					}
					if (spring != null)
					{
						Destroy(spring);
					}
					Destroy(thing.rigidbody);
				}
				// While the eater's EatDelay stays positive, the victim shrinks and moves inward
				// every 0.3–0.4 s, at most 500 times. The mouth animation is also rewound to 35%
				// of its time on each pass.
				for (int i = 0; i < 500 && e != null && e.EatDelay > 0f; i++)
				{
					if (thing != null)
					{
						thing.transform.parent = e._eater.transform;
						thing.transform.position = Vector3.Lerp(thing.transform.position, e.transform.position, 0.01f);
						thing.transform.position = Vector3.MoveTowards(thing.transform.position, e.transform.position, 0.05f * e.Scale);
						thing.transform.localScale = Vector3.Lerp(thing.transform.localScale, Vector3.zero, 0.15f);
						if (e.HasOpenMouthAnimation)
						{
							e.Animation["OpenMouth"].time *= 0.35f;
						}
						yield return new WaitForSeconds(0.3f + UnityEngine.Random.Range(0f, 0.1f));
					}
				}
				if (thing != null)
				{
					// Clients leave removal to the server.
					if (CustomNetworkManager.IsClient)
						yield break;
					thing.Remove();
				}
			}
		}

		/// <summary>
		/// Runs the stun on Map.Instance so OnDisable does not cut it short. Non-turtles then take
		/// their current rotation as the target, so they do not snap back to the old heading.
		/// </summary>
		public void Stun(float time)
		{
			Map.Instance.StartCoroutine(_stun(time));
		}

		private IEnumerator _stun(float time)
		{
			Stunned = true;
			if (OnStun != null)
				OnStun(time);
			yield return new WaitForSeconds(time);
			if (!(this is Turtle))
				TargetRotation = base.transform.localRotation;
			Stunned = false;
		}

		/// <summary>
		/// Releases the bite after a delay if a joint still exists then, resetting the target
		/// rotation for non-turtles.
		/// </summary>
		public IEnumerator DestroyBite(float time)
		{
			yield return new WaitForSeconds(time);
			if (_joint != null)
			{
				DestroyBite();
				if (!(this is Turtle))
					TargetRotation = base.transform.rotation;
			}
		}

		/// <summary>
		/// Undoes both sides of the Bitten relation and restores collisions between the two
		/// colliders, looking up the bitten thing on the connected body or its parents.
		/// </summary>
		public void DestroyBite()
		{
			if (_joint != null && _joint.connectedBody != null)
			{
				BittenInto = null;
				ActiveThing bitten = _joint.connectedBody.GetComponent<ActiveThing>();
				if (bitten == null)
					bitten = _joint.connectedBody.GetComponentInParent<ActiveThing>();
				Bitten.Remove(bitten);
				bitten.Bitten.Remove(this);
				Physics.IgnoreCollision(GetComponent<Collider>(), bitten.GetComponent<Collider>(), false);
			}
			DestroyJoint();
		}

		/// <summary>
		/// Unity calls this when a joint on this object breaks. OnBreakForce fires once, and its
		/// subscribers are then cleared.
		/// </summary>
		private void OnJointBreak(float breakForce)
		{
			if (_joint != null)
			{
				if (OnBreakForce != null)
				{
					OnBreakForce();
				}
				OnBreakForce = null;
				DestroyJoint();
			}
			if (GetComponent<PlayerController>() != null)
			{
				Debug.Log("force : " + breakForce);
			}
		}

		/// <summary>
		/// A nest is adopted only while none is held. It becomes Home and gains this creature as an
		/// owner only if it is unowned or belongs to this type. A predator other than the current
		/// prey scares this creature when ShouldGetScared agrees.
		/// </summary>
		public virtual void Confront(ActiveThing other)
		{
			if (other is Nest && FindNests)
			{
				if (Nest == null)
				{
					Nest = other as Nest;
					if (Nest.OwnerType == GetType() || Nest.OwnerType == null)
					{
						Nest.Owners.Add(this);
						Home = Nest.transform.position;
					}
				}
				return;
			}
			if (other is Predator && _hunt != other && ShouldGetScared(other as LivingEntity))
			{
				state = State.Escaping;
				TargetToEscape = other as LivingEntity;
				OnGotScared();
			}
			if (OnConfront != null)
				OnConfront(other);
		}

		/// <summary>
		/// Faces the partner. Each tick there is a 10% chance to stop swimming, a 5% chance to give
		/// up, and a 5% chance to pull the partner into Mating with this creature; love particles
		/// appear on about 4% of ticks in medium detail.
		/// </summary>
		public virtual void AttemptToMate(LivingEntity other)
		{
			_currentMate = other;
			if (_currentMate == null)
				return;
			TargetRotation = Quaternion.LookRotation(other.Position - this.Position, transform.up);
			if (Chance(10f))
			{
				IsSwimming = false;
			}
			if (MediumDetail && UnityEngine.Random.Range(0, 100) > 95)
			{
				GameObject particle = UnityEngine.Object.Instantiate(AutoSerializedAsset<MaterialManager>.Instance.LoveParticle, base.transform.position + base.transform.up * Scale, Quaternion.identity) as GameObject;
				particle.transform.GetChild(0).localScale = Vector3.one * Scale * 0.66f;
			}
			if (Chance(5))
			{
				state = State.Idle;
			}
			if (Chance(5))
			{
				other._currentMate = this;
				other.state = State.Mating;
			}
		}



		/// <summary>
		/// Removes "(Clone)" so every instance of a prefab counts under one name in FishAmountList.
		/// Awake also hides the mouth object and applies the passive, active and ultimate
		/// abilities. On Hard it triples Activity and widens GroupRange by 30%.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			base.name = base.name.Replace("(Clone)", string.Empty);
			this._eater = base.GetComponentInChildren<Eater>();
			if (this._eater != null)
			{
				this._eater.gameObject.SetActive(false);
			}
			if (!LivingEntity.FishAmountList.ContainsKey(base.name))
			{
				LivingEntity.FishAmountList.Add(base.name, 0);
			}
			LivingEntity.FishAmountList[base.name]++;

			SetupSwimSound();
			OnScale += delegate (float f)
			{
				Swim.maxDistance = 10f * Scale;
			};
			if (Passive != null)
			{
				Passive.Apply(this);
			}
			if (Active != null)
			{
				Active.Apply(this);
			}
			if (Ultimate != null)
			{
				Ultimate.Apply(this);
			}

			if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard)
			{
				Activity *= 3f;
				GroupRange *= 1.3f;
			}
		}

		public int EggsInside { get; set; }

		/// <summary>
		/// AdditiveMaxEggs plus 5 / clamp(MinSize, 0.7, 1.5), truncated: MinSize 1 gives 5, 0.7
		/// gives 7, 1.5 gives 3. The total is kept within 1–999.
		/// </summary>
		public virtual int MaxEggs
		{
			get
			{
				return Mathf.Clamp(AdditiveMaxEggs + (int)(5f / Mathf.Clamp(MinSize, 0.7f, 1.5f)), 1, 999);
			}
		}

		/// <summary>
		/// A looping 3D swim sound that starts silent; ProcessLOD sets its volume and pitch from
		/// speed, and OnScale keeps its range at 10 × Scale.
		/// </summary>
		protected virtual void SetupSwimSound()
		{
			Swim = gameObject.AddComponent<AudioSource>();
			Swim.clip = Resources.Load<AudioClip>("Audio/Swim");
			Swim.loop = true;
			Swim.spatialBlend = 1f;
			Swim.dopplerLevel = 500f;
			Swim.minDistance = 3f;
			Swim.rolloffMode = AudioRolloffMode.Linear;
			Swim.maxDistance = 10f * Scale;
			Swim.volume = 0f;
			Swim.Play();
		}

		/// <summary>
		/// The creature first eases away from a point 3 predator-scales ahead of the predator. When
		/// it has scared sounds, it instead faces the predator and calls with volume Scale /
		/// distance. On Hard it starts escaping at once.
		/// </summary>
		public virtual void OnGotScared()
		{
			if (!IsContolledExternaly && TargetToEscape != null)
			{
				TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Position - (TargetToEscape.Position + 
				TargetToEscape.Forward * 3 * TargetToEscape.Scale), Vector3.up), Time.deltaTime * 5f * Skill);
				if (ScaredSound.Count > 0)
				{
					var dir = TargetToEscape.Position - Position;
					var mag = dir.magnitude;
					TargetRotation = Quaternion.LookRotation(dir, Vector3.up);

					AudioSoundEffect scaredSound = Audiomanager.Instance.PlaySoundEffect(this.ScaredSound[UnityEngine.Random.Range(0, this.ScaredSound.Count)].name, base.transform.position, this.Scale / mag, false);
					scaredSound.maxDistance = 7f + this.Scale * 7f;
					scaredSound.Pitch = UnityEngine.Mathf.Clamp(0.5f + this.Scale / 2f, 0.7f, 1.2f);
					scaredSound.transform.parent = base.transform;
				}
				if (Gameplay.Instance.Difficulty >= Gameplay.Difficult.Hard)
					Escape();
			}
		}

		protected virtual void DoScaredSound()
		{
			if (IsMyPlayer)
				return;
			if (RandomSound.Count > 0)
			{
				Cast(ConsumeAction, true);
				string sound = RandomSound[UnityEngine.Random.Range(0, RandomSound.Count)].name;
				AudioSoundEffect s = Audiomanager.Instance.PlaySoundEffect(sound, Position, UnityEngine.Random.Range(0.5f, 1f), false);
				s.Pitch = UnityEngine.Random.Range(0.75f, 1f);
				s.maxDistance = 10f * Scale;
				s.volume = UnityEngine.Random.Range(0.5f, 1f);
				s.transform.parent = transform;
				s.transform.localPosition = Vector3.zero;
				Cast(ConsumeAction, false);
			}
		}

		/// <summary>
		/// Starts from 0.9 and adjusts: × 0.6 if this creature is nerfed, + 2 if the other is
		/// nerfed, × 1.5 for predators, × 0.8 if the other is attacking, × 0.9 if it is sprinting,
		/// × 0.8 below half health. For example, a healthy scale-1 prey facing a sprinting
		/// scale-0.85 fish gets 0.81 and flees. Same-type creatures never scare each other.
		/// </summary>
		public virtual bool ShouldGetScared(LivingEntity other)
		{
			if (other.GetType() == GetType())
				return false;
			float multiplier = 0.9f;
			if (_isNerfed)
			{
				multiplier *= 0.6f;
			}
			if (other._isNerfed)
			{
				multiplier += 2f;
			}
			if (this is Predator)
			{
				multiplier *= 1.5f;
			}
			if (other.Action != null && other.Action.gameObject.activeSelf)
			{
				multiplier *= 0.8f;
			}
			if (other.IsSprinting)
			{
				multiplier *= 0.9f;
			}
			if (Health < MaxHealth * 0.5f)
			{
				multiplier *= 0.8f;
			}
			if (other.Scale > Scale * multiplier)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Mirror test with factors above 1: a base of 1 (0.7 for predators), × 1.2 if the other is
		/// attacking, × 1.1 if it is sprinting, × 1.2 below half health. The result is true when
		/// the other's Scale exceeds Scale × that.
		/// </summary>
		protected virtual bool ShouldScare(LivingEntity other)
		{
			float multiplier = 1f;
			if (this is Predator)
			{
				multiplier = 0.7f;
			}
			if (other.Action != null && other.Action.gameObject.activeSelf)
			{
				multiplier *= 1.2f;
			}
			if (other.IsSprinting)
			{
				multiplier *= 1.1f;
			}
			if (Health < MaxHealth * 0.5f)
			{
				multiplier *= 1.2f;
			}
			if (other.Scale > Scale * multiplier)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Called for a thing that got away: clears whichever role it had, escape threat or hunted
		/// target, and idles.
		/// </summary>
		public virtual void Miss(ActiveThing other)
		{
			if (TargetToEscape == other)
			{
				state = State.Idle;
				TargetToEscape = null;
				return;
			}
			if (TargetToEat == other)
			{
				state = State.Idle;
				StopHunting(TargetToEat);
				return;
			}
		}

		/// <summary>
		/// About 79% of collisions that start are checked for mating (integer rolls 21–99 out of
		/// 0–99).
		/// </summary>
		protected virtual void OnCollisionEnter(Collision collision)
		{
			if (UnityEngine.Random.Range(0, 100) > 20)
			{
				OnMateCollision(collision);
			}
		}

		/// <summary>
		/// Eggs are counted only when both creatures are mating with each other. Both gain one
		/// while this one is under MaxEggs; at the maximum the cooldown becomes 600000 s for the
		/// player and 10 s for AI.
		/// </summary>
		private void OnMateCollision(Collision collision)
		{
			if (this.state == LivingEntity.State.Mating && collision.collider.attachedRigidbody != null)
			{
				LivingEntity mate = collision.collider.attachedRigidbody.GetComponent<LivingEntity>();
				if (mate != null && mate == this._currentMate && mate.state == LivingEntity.State.Mating && mate._currentMate == this)
				{
					if (this.EggsInside < this.MaxEggs)
					{
						this.EggsInside++;
						mate.EggsInside++;
					}
					if (this.OnGainEgg != null)
					{
						this.OnGainEgg();
					}
					if (this.EggsInside >= this.MaxEggs)
					{
						if (IsMyPlayer)
						{
							this.MateCoolDown = 600000f;
						}
						else
						{
							this.MateCoolDown = 10f;
						}
					}
				}
			}
		}


		/// <summary>
		/// Continuing contact is checked on about 29% of physics steps (rolls 71–99).
		/// </summary>
		private void OnCollisionStay(Collision collision)
		{
			if (UnityEngine.Random.Range(0, 100) > 70)
			{
				OnMateCollision(collision);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// A name missing from the list is seeded with 1 so the decrement leaves it at 0.
			if (!FishAmountList.ContainsKey(name))
			{
				FishAmountList.Add(name, 1);
			}
			FishAmountList[name]--;
			// Unsubscribes from the hunted target's event, leaves the nest, and frees the nest for
			// any type once its last owner is gone.
			StopHunting(_hunt);
			if (Nest != null)
			{
				Nest.Owners.Remove(this);
				if (Nest.Owners.Count == 0)
				{
					Nest.OwnerType = null;
				}
			}
		}

		/// <summary>
		/// Gives up with a per-tick chance: for the player's creature 5% on Normal or easier and 3%
		/// on Hard, or at once past 10 units in Halloween. Other targets are dropped at 1%. A
		/// blocked line of sight (layer 8) also drops the target on 10% of ticks.
		/// </summary>
		protected virtual void EatTarget()
		{
			if (TargetToEat != null)
			{
				if (Chance(5))
				{
					IsSprinting = true;
				}
				if (Chance(5))
				{
					IsSprinting = false;
				}
				Vector3 toTarget = TargetToEat.Position - Position;
				float magnitude = toTarget.magnitude;
				if (PlayerController.Instance && PlayerController.Instance.CurrentLivingEntity == TargetToEat)
				{
					if (Gameplay.Instance.GameMode == Gameplay.Mode.Halloween && magnitude > 10)
					{
						StopHunting(TargetToEat);
						return;
					}
					if (Gameplay.Instance.Difficulty <= Gameplay.Difficult.Normal)
					{
						if (Chance(5))
						{
							StopHunting(TargetToEat);
							return;
						}
					}
					else
					{
						if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard && Chance(3))
						{
							StopHunting(TargetToEat);
							return;
						}
					}
				}
				else if (Chance(1))
				{
					StopHunting(TargetToEat);
					return;
				}
				Food food = TargetToEat as Food;
				RaycastHit raycastHit;
				if (Chance(10) && Physics.Raycast(new Ray(Position, toTarget.normalized), out raycastHit, magnitude, 256))
				{
					StopHunting(TargetToEat);
				}
				else
				{
					// Turns at FixedRoatationSpeed and stops swimming forward when the target is
					// more than 70 degrees off the heading.
					TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(toTarget, Vector3.up), FixedRoatationSpeed());
					float halfAngle = 35f;
					float angle = Vector3.Angle(Forward, TargetToEat.Position - Position);
					if (angle > 180f)
					{
						GoVector = Vector3.back;
						IsSwimming = true;
					}
					else
					{
						if (angle > 2f * halfAngle)
						{
							GoVector = Vector3.forward;
							IsSwimming = false;
						}
					}
					// Sprints when farther than 2 × Scale with energy above 0.9, and keeps
					// swimming when energy is below 0.2.
					if (magnitude > 2f * Scale && Energy > 0.9)
					{
						IsSwimming = true;
						IsSprinting = (magnitude > 2f * Scale);
					}
					else if (Energy < 0.2)
					{
						IsSwimming = true;
					}
					if (magnitude <= 2f * Scale)
					{
						IsSwimming = true;
						if (this.Action == null || !Action.gameObject.activeSelf)
						{
							// Within 2 × Scale and not mid-attack, strikes with chance 40 ×
							// AttackSpeed × Skill percent. It swallows by the same size and food
							// rule as AttepmtToEat and bites otherwise.
							if (Chance(40 * AttackSpeed * Skill))
							{
							   if ((double)TargetToEat.Scale < (double)Scale * EAT_SCALE * EatModifier || 
							   (TargetToEat is PassiveFloater) || (food != null && (Gameplay.Instance.GameMode != Gameplay.Mode.Survival ? food.CanBeSuckedIn : food.CanBeSuckedInSurvival)))
							   {
								   Cast(DamageAction, false);
								   Cast(ConsumeAction, true);
							   }
							   else
							   {
								   Cast(DamageAction, true);
								   Cast(ConsumeAction, false);
							   }

								return;
							}
						}

						// Releases both actions once the target is inside the mouth's trigger, or
						// on 20% of ticks.
						if (this._eater.thingsIn.Contains(this.TargetToEat) || Chance(20))
						{
							Cast(DamageAction, false);
							Cast(ConsumeAction, false);
						}		
					}
				}
			}
			else
			{
				Cast(DamageAction, false);
				RandomMovement();
			}
		}

		/// <summary>
		/// In Survival, a stomach below 0.3 accepts any food via FindFoodDM; below 0.6 only
		/// preferred food in view; otherwise nothing is sought. Other modes always use FindFoodDM.
		/// </summary>
		protected virtual void FindTargetToEat()
		{
			if (TargetToEat == null)
			{
				if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
				{
					if (this._stomach < 0.3)
					{
						FindFoodDM();
					}
					else
					{
						if (this._stomach < 0.6)
						{
							int i = 0;
							while (i < this.View.thingsIn.Count)
							{
								ActiveThing activeThing = this.View.thingsIn[i];
								if (activeThing != null)
								{
									if (this.PreferedFood != null && activeThing.GetType() == this.PreferedFood.GetType())
									{
										this.StartHunting(activeThing);
										break;
									}
									i++;
								}
								else
								{
									i++;
								}
							}
						}
					}
				}
				else
				{
					this.FindFoodDM();
				}
			}
		}

		/// <summary>
		/// In sessions the server's per-name MinCount times Map.FishAmount is used, and names not
		/// listed get 0. Offline it is rarity × FishAmount, scaled for predators (0.75 on Easy, 1.1
		/// on Hard) and for Blue on Hard (0.75). With FishAmount 0.1, rarity 50 gives 5.
		/// </summary>
		public float GetMaxCount()
		{
			float multiplier = 1f;
			if (this is Predator)
			{
				if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Easy)
				{
					multiplier *= 0.75f;
				}
				else if (Gameplay.Instance.Difficulty >= Gameplay.Difficult.Hard)
				{
					multiplier *= 1.1f;
				}
			}
			if (this is Assets.Code.Things.SpecialFishes.Blue && Gameplay.Instance.Difficulty >= Gameplay.Difficult.Hard)
			{
				multiplier *= 0.75f;
			}
			if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
			{
				if (CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled.ContainsKey(name))
					return  CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled[name].MinCount * Map.Instance.FishAmount * multiplier;
				else
					return 0f;
			}
			if (rarity == 1)
				return 1f;
			return rarity * Map.Instance.FishAmount * multiplier;
		}

		/// <summary>
		/// Skips food whose BonusValue is below Scale, food worth less than Scale / 2 experience,
		/// and plated food unless this creature has a beak. Preferred food is taken at once, before
		/// those value checks; other food needs a clear line on layer 8.
		/// </summary>
		protected virtual void FindFoodDM()
		{
			for (int i = 0; i < View.thingsIn.Count; i++)
			{
				var food = View.thingsIn[i] as Food;
				if (food == null || food.BonusValue < Scale)
					continue;
				if (PreferedFood != null && food.GetType() == PreferedFood.GetType())
				{
					StartHunting(food);
					break;
				}
				else if (food.GetExpValue() < Scale / 2f)
				{
					continue;
				}
				else if (food.Skin == SkinType.Plate && Mouth != MouthType.Beak)
				{
					continue;
				}
				else
				{
					Vector3 toFood = food.Position - Position;
					float magnitude = toFood.magnitude;
					RaycastHit raycastHit;
					if (Physics.Raycast(new Ray(Position, toFood.normalized), out raycastHit, magnitude, 256))
					{
						continue;
					}
					else
					{
						StartHunting(food);
						break;
					}
				}
			}
		}

		public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
		{
			base.TakeDamage(damage, Attacker, type);
			// Below 10% health, a nerf is scheduled after 3 + 3 × Tenacity seconds; the handle
			// stops a second one being queued.
			if (Health / MaxHealth < 0.1f && NerfCoroutine == null)
			{
				NerfCoroutine = RunOnUnity.RunDelayed(3f + 3f * Tenacity, () =>
				{
					if (this != null)
					{
						_isNerfed = true;
						BaitNearbyPredators();
					}
				});
			}
			// Hits from another creature either make this one flee or make it hunt the attacker
			// back, and they restart the heal delay.
			if (Attacker != this)
			{
				if (ShouldGetScared(Attacker))
				{
					state = State.Escaping;
					TargetToEscape = Attacker;
					OnGotScared();
				}
				else
				{
					StartHunting(Attacker);
				}
				Anger = Mathf.Clamp(Anger - 1f, -1f, 1f);
				Pain += 2f;
				EyeSlide -= 0.3f;
				TimeTookDamage = Time.time;
				if (ScaredSound.Count > 0)
				{
					AudioSoundEffect scaredSound = Audiomanager.Instance.PlaySoundEffect(this.ScaredSound[UnityEngine.Random.Range(0, this.ScaredSound.Count)].name, base.transform.position, this.Scale * 0.5f, false);
					scaredSound.maxDistance = 7f + this.Scale * 7f;
					scaredSound.Pitch = UnityEngine.Mathf.Clamp(0.5f + this.Scale / 2f, 0.7f, 1.2f) * 1.5f;
					scaredSound.transform.parent = base.transform;
				}
			}
		}

		/// <summary>
		/// Each tick: 5% chance to start swimming, 20% chance to yaw by −20 to 19 degrees, and in
		/// medium detail a 5% chance to stop swimming and sprinting.
		/// </summary>
		protected virtual void RandomMovement(float ACTION = 1f)
		{
			if (Chance(5f))
			{
				IsSwimming = true;
			}
			if (Chance(20f))
			{
				Vector3 eulerAngles = TargetRotation.eulerAngles;
				TargetRotation = Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y + UnityEngine.Random.Range(-20, 20), eulerAngles.z));
			}
			if (_isSwimming && _mediumDetail && Chance(5f))
			{
				IsSwimming = false;
				IsSprinting = false;
			}
		}
		/// <summary>
		/// Eat is remapped to Beak or FlatMouth by mouth type, both for starting and for releasing.
		/// A start is refused during EatDelay, while another action is active, or while stunned. A
		/// release calls Continue only on the active action of the same type.
		/// </summary>
		public void Cast(ThingAction.Type t, bool start = true)
		{
			if (t == ThingAction.Type.Eat && Mouth == MouthType.Beak)
			{
				t = ThingAction.Type.Beak;
			}
			if (t == ThingAction.Type.Eat && Mouth == MouthType.Empty)
			{
				t = ThingAction.Type.FlatMouth;
			}
			if (start)
			{
				if (EatDelay > 0)
					return;
				if (Action == null || !Action.gameObject.activeSelf)
				{
					if (!Stunned)
					{
						Action = GetAction(t);
						Action.transform.parent = transform;
						Action.transform.localRotation = Quaternion.identity;
						// Claws are shown at 0.85 scale, others at 0.5.
						if (t == ThingAction.Type.Claw)
						{
							Action.transform.localScale = Vector3.one * 0.85f;
						}
						else
						{
							Action.transform.localScale = Vector3.one * 0.5f;
						}
						Action.Thing = this;
						Action.transform.localPosition = Vector3.zero;
						Action.gameObject.SetActive(true);
						// With the attack indicator setting off, the local player's action moves
						// to the mouth, slightly ahead, and plays its animation with all children
						// visible.
						if (IsMyPlayer && Graphics.Get(Graphics.Setting.ATTACK_INDICATOR) < 0.5f)
						{
							Action.transform.parent = _eater.transform;
							Action.transform.position = _eater.transform.position + transform.forward * Scale * 0.075f;
							Action.GetComponent<Animation>().Play();
							for (int i = 0; i < Action.transform.childCount; i++)
							{
								Action.transform.GetChild(i).gameObject.SetActive(true);
							}
						}
						if (OnCast != null)
						{
							OnCast(t, start);
						}
					}
				}
			}
			else if (Action != null && Action.gameObject.activeSelf && Action._Type == t)
			{
				Action.Continue();
				if (OnCast != null)
				{
					OnCast(t, start);
				}
			}
		}

		/// <summary>
		/// Spawns an action only on the first request for a type; later calls reuse and reactivate
		/// the same object.
		/// </summary>
		private ThingAction GetAction(ThingAction.Type t)
		{
			if (!_actions.ContainsKey(t))
			{
				_actions.Add(t, ThingActions.Spawn(t));
			}
			var action = _actions[t];
			action.gameObject.SetActive(true);
			return action;
		}

		protected override void ApplyGravity()
		{
			base.ApplyGravity();
		}

		/// <summary>
		/// Caches speed in Magnitude for sound, escape and dodge logic; the touch listener's
		/// maxSpeed eases toward 2 × speed + 10.
		/// </summary>
		protected override void RecalculatePositionUpdate()
		{
			if (rigidbody == null)
				return;
			this.Magnitude = this.rigidbody.velocity.magnitude;
			if (this.Touch != null)
			{
				this.Touch.maxSpeed = Mathf.Lerp(this.Touch.maxSpeed, this.Magnitude * 2 + 10, 0.1f);
			}
			base.RecalculatePositionUpdate();
		}

		[Command]
		public void CmdSendChatMessage(string s)
		{
			RpcSayMessage(s);
		}
		public void CallCmdSendChatMessage(string s) { CmdSendChatMessage(s); }

		/// <summary>
		/// Adds the full string to the chat log, but the bubble shows only the text after the
		/// separator, spawned at the mouth when one exists.
		/// </summary>
		[ClientRpc]
		public void RpcSayMessage(string s)
		{
			if (ChatInterfaces.Instance != null)
			{
				ChatInterfaces.Instance.AddMessage(s);
			}
			Bubble bubble = (UnityEngine.GameObject.Instantiate(Resources.Load("Chat/Bubble")) as GameObject).GetComponent<Bubble>();
			bubble.Text = s.Split(new string[] { ":^c9999 " }, StringSplitOptions.None)[1];
			bubble.velocity = transform.forward * 5f;
			bubble.transform.localScale = Vector3.zero;
			Vector3 pos = transform.position;
			if (_eater != null)
			{
				pos = _eater.transform.position;
			}
			bubble.transform.position = pos;
		}

		/// <summary>
		/// OnDestroyJoint fires before the joint is destroyed, so listeners can still read it.
		/// </summary>
		public void DestroyJoint()
		{
			if (OnDestroyJoint != null)
			{
				OnDestroyJoint();
			}
			if (_joint != null)
			{
				Destroy(_joint);
			}
			BittenInto = null;
		}
		/// <summary>
		/// Switching targets unsubscribes from the old one first. Subscribing to OnDestroyToFood
		/// makes the hunter pick one of the food pieces when the target turns into food.
		/// </summary>
		public virtual void StartHunting(ActiveThing t)
		{
			if (_hunt != t && _hunt != null)
			{
				StopHunting(_hunt);
			}
			state = State.Killing;
			TargetToEat = t;
			if (_hunt != t)
			{
				_hunt = t;
				t.OnDestroyToFood += _eatMeatAfterDestroy;
			}
		}
		/// <summary>
		/// Acts only on the current hunt. Called with null while nothing is hunted, it still resets
		/// the state to Idle and clears TargetToEat.
		/// </summary>
		public void StopHunting(ActiveThing t)
		{
			if (_hunt == t)
			{
				if (t != null)
				{
					t.OnDestroyToFood -= _eatMeatAfterDestroy;
				}
				_hunt = null;
				state = State.Idle;
				TargetToEat = null;
			}
		}

		private void _eatMeatAfterDestroy(List<Food> list)
		{
			if (list.Count > 0)
			{
				StartHunting(list[UnityEngine.Random.Range(0, list.Count)]);
			}
		}

		/// <summary>
		/// Steers from the current position in steps of 0.5, turning at most 0.2 of a unit vector
		/// per step toward the end, for at most 25 steps (12.5 units). The end point is appended
		/// whether it was reached or not, and path index 0 is the start position.
		/// </summary>
		public void FindPath(Vector3 end)
		{
			if (ExpensiveOperationDelay < 0f)
			{
				ExpensiveOperationDelay += 0.5f;
			}
			else
			{
				return;
			}
			bool reachedEnd = false;
			int lastIndex = 0;
			int iterations = 0;
			int bounces = 0;
			Vector3 current = Position;
			Vector3 direction = Forward;
			Vector3 target = end;

			List<Vector3> path = new List<Vector3>();
			path.Add(current);
			while (!reachedEnd && iterations < 25)
			{
				direction = Vector3.MoveTowards(direction.normalized, (target - current).normalized, LivingEntity.turn);
				RaycastHit hit;
				while (Physics.Raycast(current, direction, out hit, LivingEntity.step * 2f, 256) && bounces < 10)
				{
					// hit.point cancels out, so the new direction is normalize(reflected + old
					// direction), half-way between bouncing off and going on; up to 10 bounces per
					// step.
					direction = hit.point + Vector3.Reflect(direction, hit.normal) - (hit.point - direction);
					direction = direction.normalized;
					bounces++;
				}
				current += direction * LivingEntity.step;
				if (Vector3.Distance(current, target) < LivingEntity.step)
				{
					current = target;
					reachedEnd = true;
				}
				bounces = 0;
				bool skipped = false;
				int skip;
				// Shortcutting: while an earlier node up to 4 back can see the new point over
				// layer 8, the newest node is overwritten instead of a node being added, which
				// straightens the path.
				for (skip = 1; skip < lastIndex; skip++)
				{
					if (skip >= LivingEntity.maxSkip)
					{
						break;
					}
					if (!Physics.Raycast(path[lastIndex - skip], current - path[lastIndex - skip], Vector3.Distance(current, path[lastIndex - skip]), 256))
					{
						path[lastIndex] = current;
						skipped = true;
					}
					else
					{
						break;
					}
				}
				if (!skipped)
				{
					lastIndex++;
					path.Add(current);
				}
				iterations++;
			}
			path.Add(end);

			_currentPathNextID = 0;
			this._currentPath = path;
		}

		/// <summary>
		/// Doubled on clients outside medium detail, matching FixedUpdate running only every other
		/// step there.
		/// </summary>
		public float FixedDeltaTime()
		{
			if (CustomNetworkManager.IsServer)
				return Time.fixedDeltaTime;
			else
			{
				return (_mediumDetail) ? Time.fixedDeltaTime : Time.fixedDeltaTime * 2f;
			}
		}

		/// <summary>
		/// Degrees per step: 360 / Scale per second, so a scale-2 creature turns 180 degrees per
		/// second.
		/// </summary>
		public virtual float FixedRoatationSpeed()
		{
			return 360f / Scale * FixedDeltaTime();
		}

		public float RelativeCoeficient()
		{
			if (CustomNetworkManager.IsServer)
				return 1f;
			else
			{
				return (_mediumDetail) ? 1f : 2f;
			}
		}

		/// <summary>
		/// Percent chance per tick, doubled where ticks are halved; values of 50 or more always
		/// succeed there.
		/// </summary>
		public bool Chance(float percentage)
		{
			return UnityEngine.Random.Range(0f, 100f) < percentage * RelativeCoeficient();
		}

		/// <summary>
		/// Maximum change of the unit direction per FindPath step.
		/// </summary>
		private static float turn = 0.2f;

		private static float step = 0.5f;

		/// <summary>
		/// FindPath checks earlier nodes for a shortcut only while skip stays below this, so at
		/// most 4 back.
		/// </summary>
		private static int maxSkip = 5;
	}
}
