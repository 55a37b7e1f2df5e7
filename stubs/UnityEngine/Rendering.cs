// Stand-in for Unity's art, camera, audio, animation and physics components: inert, state kept and nothing drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D() : this(64, 64) { }
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// SetPixel and Apply have empty bodies in this stub, so no pixel is stored, unlike Unity's
		/// Texture2D.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : "" };
		}
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void SetColor(string name, Color color) { values[name] = color; }
		public void SetTexture(string name, Texture texture) { values[name] = texture; }
		public void SetTextureOffset(string name, Vector2 offset) { values[name + "_ST_offset"] = offset; }
		/// <summary>
		/// Unity answers from the shader's declared properties, while this stub is true only for a
		/// name that has been set through SetColor or SetTexture.
		/// </summary>
		public bool HasProperty(string name) { return values.ContainsKey(name); }
		public Color GetColor(string name) { object v; return values.TryGetValue(name, out v) && v is Color ? (Color)v : default(Color); }
		public Texture GetTexture(string name) { object v; return values.TryGetValue(name, out v) ? v as Texture : null; }
	}

	public class Font : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = { new Material() };

		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		float playEnd = -1f;
		float oneShotEnd = -1f;

		public bool isPlaying
		{
			get
			{
				if (playEnd >= 0f && (loop || Time.time < playEnd)) return true;
				return Time.time < oneShotEnd;
			}
		}

		public void Play()
		{
			playEnd = clip != null ? Time.time + clip.length : -1f;
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// The volumeScale argument is ignored, and a one-shot only pushes out the time until which
		/// isPlaying stays true.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) oneShotEnd = System.Math.Max(oneShotEnd, Time.time + clip.length);
		}
		public void Stop()
		{
			playEnd = -1f;
			oneShotEnd = -1f;
		}

		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() { Stop(); }
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	[System.Serializable]
	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;

		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) states.Add(s = new AnimationState { name = newName, wrapMode = clip.wrapMode });
			s.clip = clip;
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState other in states)
				if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer)) { other.enabled = false; other.weight = 0f; }
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		/// <summary>
		/// The fadeLength is ignored: the clip switches at once through Play, unlike Unity, which
		/// blends the weights over that time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; } }

		/// <summary>Runs the playing clips on the simulated clock; a clip that does not loop stops at its end.</summary>
		internal void Advance(float deltaTime)
		{
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += deltaTime * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				if (s.time < s.length || mode == WrapMode.Loop || mode == WrapMode.PingPong) continue;
				if (mode == WrapMode.ClampForever) s.time = s.length;
				else { s.enabled = false; s.time = 0f; }
			}
		}
	}

	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }

	public struct MatchTargetWeightMask
	{
		public Vector3 positionXYZWeight;
		public float rotationWeight;

		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			this.positionXYZWeight = positionXYZWeight;
			this.rotationWeight = rotationWeight;
		}
	}

	public class Animator : Behaviour
	{
		public int state;
		public bool playing;
		public float[] ikPositionWeights = new float[4];
		public bool isMatchingTarget;
		public Vector3 matchPosition;

		public void Play(int stateNameHash) { state = stateNameHash; playing = true; }
		public void Stop() { playing = false; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikPositionWeights[(int)goal] = value; }
		/// <summary>
		/// Only the flag and the target position are recorded; rotation, body part, weight mask and
		/// start time are ignored, and nothing moves, unlike Unity's Animator.
		/// </summary>
		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime)
		{
			isMatchingTarget = true;
			this.matchPosition = matchPosition;
		}
	}

	public class Rigidbody : Component
	{
		public bool freezeRotation;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
