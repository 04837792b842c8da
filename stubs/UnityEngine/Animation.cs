// Stand-in of the Unity engine: Animation and its clips, and the SmoothMoves bone animation plug-in.
// Nothing moves on screen: Play marks a clip playing for its length (a blank clip has length 0, so it
// ends on the next step), backwards from its time when its speed is negative, and the events of a clip
// that plays are sent to its object as its time passes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2
	}

	public struct Keyframe
	{
		private float keyTime;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			keyTime = time;
		}

		internal float time { get { return keyTime; } }
	}

	public sealed class AnimationCurve
	{
		internal readonly List<Keyframe> keys = new List<Keyframe>();

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			AnimationCurve curve = new AnimationCurve();
			curve.AddKey(new Keyframe(timeStart, valueStart));
			curve.AddKey(new Keyframe(timeEnd, valueEnd));
			return curve;
		}

		public int AddKey(Keyframe key)
		{
			keys.Add(key);
			return keys.Count - 1;
		}
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		internal float length;

		public WrapMode wrapMode { get; set; }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			foreach (Keyframe key in curve.keys) {
				length = Math.Max(length, key.time);
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
		}
	}

	public sealed class AnimationState
	{
		internal AnimationClip clip;
		internal bool playing;
		internal float elapsed;
		internal int playFrame;

		public float speed { get; set; }

		public float normalizedTime {
			get { return clip.length > 0f ? elapsed / clip.length : 0f; }
			set { elapsed = value * clip.length; }
		}

		/** Moves the clip on (back when its speed is negative); fires the events passed; a clip that does not loop stops and rewinds at its end. */
		internal void Advance(float deltaTime, GameObject target)
		{
			float before = elapsed;
			elapsed += deltaTime * speed;
			bool loop = clip.wrapMode == WrapMode.Loop && clip.length > 0f;
			foreach (AnimationEvent evt in clip.events.ToArray()) {
				bool passed = loop
					? Math.Floor((elapsed - evt.time) / clip.length) != Math.Floor((before - evt.time) / clip.length)
					: speed < 0f ? evt.time < before && evt.time >= elapsed : evt.time > before && evt.time <= elapsed || before == 0f && evt.time == 0f;
				if (passed && !target.destroyed) {
					target.SendMessage(evt.functionName, null);
				}
			}
			if (!loop && (speed < 0f ? elapsed <= 0f : elapsed >= clip.length)) {
				playing = false;
				elapsed = 0f;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private readonly List<string> names = new List<string>();
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public bool isPlaying {
			get {
				foreach (AnimationState state in states.Values) {
					if (state.playing) {
						return true;
					}
				}
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (!states.ContainsKey(newName)) {
				names.Add(newName);
			}
			AnimationState state = new AnimationState();
			state.clip = clip;
			state.speed = 1f;
			states[newName] = state;
		}

		/** Plays the default clip (the first one added). */
		public bool Play()
		{
			return names.Count > 0 && Play(names[0]);
		}

		public bool Play(string animation)
		{
			AnimationState state;
			if (!states.TryGetValue(animation, out state)) {
				return false;
			}
			foreach (AnimationState other in states.Values) {
				if (other != state) {
					other.playing = false;
					other.elapsed = 0f;
				}
			}
			state.playing = true;
			state.playFrame = UnityEngine.Engine.frameCount;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in states.Values) {
				state.playing = false;
				state.elapsed = 0f;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state;
			return states.TryGetValue(name, out state) && state.playing;
		}

		public IEnumerator GetEnumerator()
		{
			List<AnimationState> list = new List<AnimationState>();
			foreach (string name in names) {
				list.Add(states[name]);
			}
			return list.GetEnumerator();
		}

		internal void Advance(float deltaTime)
		{
			foreach (AnimationState state in new List<AnimationState>(states.Values)) {
				if (state.playing && state.playFrame != Engine.frameCount) {
					state.Advance(deltaTime, gameObject);
				}
			}
		}
	}
}

namespace SmoothMoves
{
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class UserTriggerEvent
	{
		public string tag;
	}

	public class AnimationStateSM
	{
		public float speed = 1f;
	}

	/** The bone animation of the SmoothMoves plug-in. Its clips are missing art: blank, length 0, no user triggers. */
	public class BoneAnimation : UnityEngine.MonoBehaviour
	{
		private readonly Dictionary<string, AnimationStateSM> states = new Dictionary<string, AnimationStateSM>();
		private readonly List<UserTriggerDelegate> triggerDelegates = new List<UserTriggerDelegate>();
		private string playing;
		private int playFrame;

		public AnimationStateSM this[string name] {
			get {
				AnimationStateSM state;
				if (!states.TryGetValue(name, out state)) {
					state = new AnimationStateSM();
					states[name] = state;
				}
				return state;
			}
		}

		public bool isPlaying { get { return playing != null; } }

		public bool Play(string animation)
		{
			playing = animation;
			playFrame = UnityEngine.Engine.frameCount;
			return true;
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate del)
		{
			triggerDelegates.Add(del);
		}

		internal void Advance(float deltaTime)
		{
			if (playFrame != UnityEngine.Engine.frameCount) {
				playing = null;
			}
		}
	}
}
