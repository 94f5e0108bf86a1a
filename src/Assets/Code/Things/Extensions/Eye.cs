/*
 * Drives one eye of a living entity. At play start it makes a negative z scale positive, enables
 * itself only above graphics quality 1 and follows later quality changes. It registers with Main,
 * resizes with NormalScale on start and on every grow, and picks a material. In Halloween mode a
 * non-Zombie owner gets the zombie eye material; otherwise it keeps one already set or uses the
 * renderer's own. Setting DefaultMaterial copies shader defaults into a property block, and Update
 * eases rotation and scale and pushes _vieckoSlide and _duhovkaOffset to each child renderer.
 */
using System;
using System.Collections.Generic;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.UI;
using Settings = Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using UnityEngine.Rendering;

namespace Assets.Code.Things.Extensions
{
	[ExecuteInEditMode]
	public class Eye : MonoBehaviour
	{
		public EyeType Type;
		public LivingEntity Main;

		private Vector3 defaultEulers;

		private Vector3 DefaultSize;

		private float updateTime;

		private List<Renderer> _renderers;

		private Material _defaultMaterial;

		public Material DefaultMaterial
		{
			get
			{
				if (_defaultMaterial == null)
				{
					// Lazily falls back to the first child renderer's shared material when nothing
					// has been assigned.
					_defaultMaterial = GetComponentInChildren<Renderer> ().sharedMaterial;
				}
				return _defaultMaterial;
			}
			// Each set rebuilds the renderer list and the property block; the shader defaults are
			// copied only when a renderer exists and the material has _vieckoSlide, otherwise the
			// new block stays empty and the stored defaults keep their previous values.
			set
			{
				_defaultMaterial = value;
				_renderers = new List<Renderer> ();
				_currentBlock = new MaterialPropertyBlock ();
				_renderers.AddRange (GetComponentsInChildren<Renderer> ());
				if(_renderers.Count > 0 && _defaultMaterial.HasProperty("_vieckoSlide"))
				{
				_defaultSlide = _defaultMaterial.GetFloat ("_vieckoSlide");
				_defaultOffset = _defaultMaterial.GetVector ("_duhovkaOffset");
				_defaultScale = _defaultMaterial.GetFloat ("_eyeScale");

				_currentBlock.SetFloat ("_scale", 1f);

				// _flip is -1 for the left eye and 1 for the right.
				_currentBlock.SetFloat ("_flip", Type == EyeType.Left ? -1f : 1f);
				_currentBlock.SetFloat ("_vieckoSlide", _defaultSlide);
				_currentBlock.SetColor ("_bielkoColor", _defaultMaterial.GetColor ("_bielkoColor"));
				}
			}
		}

		public MaterialPropertyBlock _currentBlock;

		private float _defaultSlide;
		private float _slide;

		private float _defaultScale;

		private Vector3 _defaultOffset;
		private Vector3 _offset;

		private Quaternion rotation;
		private Vector3 scale;

		void Start()
		{
			if (Application.isPlaying)
			{
				if (transform.localScale.z < 0)
				{
					transform.localScale = new Vector3 (transform.localScale.x, transform.localScale.y, -transform.localScale.z);
				}
			}

			if (Application.isPlaying)
			{
			    // Eyes are drawn above quality 1, at start and on later quality changes.
			    enabled = Settings.Graphics.Quality > 1;
			    Settings.Graphics.OnQualityChange += QualityChange;

				defaultEulers = transform.localEulerAngles;
				Main.AddEye (this);

				if (Main != null)
				{
					DefaultSize = transform.localScale;
					transform.localScale = NormalScale ();
				    Main.OnGrow += f =>
                    {
				        transform.localScale = NormalScale ();
				    };
				}
				if (Settings.Gameplay.Instance.GameMode == Settings.Gameplay.Mode.Halloween && !(Main is Zombie))
				{
					DefaultMaterial = AutoSerializedAsset<MaterialManager>.Instance.ZombieEyeMaterial;
				}

				// A material set before here (the Halloween one above, a baby's skin) is kept;
				// otherwise the renderer's own material is used.
				Renderer r = GetComponentInChildren<Renderer> ();
				if (r == null)
				{
					Debug.LogError ("Null renderer: " + Main.name);
					return;
				}
				// The setter runs here even when a material is already held, so the renderer list
				// and the property block exist before the loop below uses them.
				DefaultMaterial = _defaultMaterial != null ? _defaultMaterial : r.sharedMaterial;

				if (_renderers == null)
				{
					_renderers = new List<Renderer> ();
					_renderers.AddRange (GetComponentsInChildren<Renderer> ());
				}

				foreach (var renderer in _renderers)
				{
				    renderer.shadowCastingMode = ShadowCastingMode.Off;
				    renderer.motionVectors = false;
				    renderer.SetPropertyBlock(_currentBlock);
				}
			}
		}

	    private void QualityChange(int quality)
	    {
	        enabled = quality > 1;
	    }

	    public enum EyeType
		{
			Left,
			Right
		}

		private void OnDestroy()
	    {
	        Settings.Graphics.OnQualityChange -= QualityChange;
	    }
	    void Update()
		{
			// In edit mode the eye only looks up Main among its parents and does no animation.
			if (!Application.isPlaying)
			{
				Main = GetComponentInParent<LivingEntity> ();
			}
			else
			{
				// Leaving high detail disables the component; within this class, QualityChange is
				// the only path that enables it again.
				if (!Main.HighDetail)
				{
					enabled = false;
					return;
				}
				// The target roll is the default angles plus 45 degrees per unit of Anger around
				// z, eased at a rate of 5 per second; an Anger of 1 aims 45 degrees past the
				// default.
				var newRotation = Quaternion.Lerp (transform.localRotation, Quaternion.Euler (defaultEulers + new Vector3 (0, 0, Main.Anger * 45f)), Time.deltaTime * 5f);
				// The rotation is written only when it differs by more than one degree from the
				// last value written, and the scale only when it changed at all.
				if (Quaternion.Angle (rotation, newRotation) > 1f)
				{
					transform.localRotation = rotation = newRotation;
				}

				var newScale = Vector3.Lerp (transform.localScale, NormalScale (), Time.deltaTime * 5f);
				if (scale != newScale)
				{
					transform.localScale = scale = newScale;
				}

				if(_currentBlock != null)
				{
					// _vieckoSlide is its default plus twice Main.EyeSlide.
					_slide = _defaultSlide + Main.EyeSlide * 2f;
					_currentBlock.SetFloat ("_vieckoSlide", _slide);
					// Focus is clamped to [-1, 1] and applied along x, divided by _defaultScale
					// and multiplied by 0.075; a Focus of 1 with _eyeScale 0.5 shifts the offset
					// by 0.15.
					_offset = _defaultOffset
					                 + Mathf.Clamp (Main.Focus, -1, 1) * Vector3.right / _defaultScale * 0.075f;
					_currentBlock.SetVector ("_duhovkaOffset", _offset);

				    foreach (var renderer in _renderers)
				    {
				        renderer.SetPropertyBlock(_currentBlock);
				    }
				}
			}
		}

		Vector3 NormalScale()
		{
			// The factor 2 - Scale/1.2 is clamped to [1, 1.75]: a Scale of 0.6 gives 1.5, a Scale
			// of 1.2 or more gives 1, and a Scale of 0 is capped at 1.75.
			return DefaultSize * Mathf.Clamp (2 - Main.Scale / 1.2f, 1f, 1.75f);
		}
	}
}
