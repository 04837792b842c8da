// Stand-in of the Unity engine: the object model (Object, Component, Behaviour, MonoBehaviour, GameObject).
// Unity itself cannot be had here; these types do their plain job so that the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/** Base of every engine object. A destroyed object compares equal to null, as in Unity. */
	public class Object
	{
		private string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public static Object Instantiate(Object original)
		{
			if (original is GameObject) {
				return Placeholders.Clone((GameObject)original, null);
			}
			if (original is Component) {
				Component component = (Component)original;
				GameObject clone = Placeholders.Clone(component.gameObject, null);
				return clone.GetComponent(component.GetType());
			}
			if (original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			return original;
		}

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) {
				Engine.MarkDestroy(obj);
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject root in Engine.Roots()) {
				foreach (Component component in root.AllComponentsInChildren()) {
					if (type.IsInstanceOfType(component)) {
						return component;
					}
				}
			}
			return null;
		}

		internal static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : (other == null && IsNull(this));
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}
	}

	/** A part of a GameObject. */
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Animation animation { get { return owner.animation; } }
		public Camera camera { get { return owner.camera; } }

		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return owner.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return owner.GetComponent(type);
		}
	}

	/** A component that can be switched off. */
	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set { isEnabled = value; }
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal object waitingFor;
		internal bool finished;
	}

	/** The base of the game's scripts: the step loop calls Awake, Start, Update and runs coroutines. */
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Engine.FindMethod(GetType(), methodName);
			if (method == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			Coroutine coroutine = new Coroutine();
			coroutine.routines.Push((IEnumerator)method.Invoke(this, args));
			coroutines.Add(coroutine);
			Engine.AdvanceCoroutine(coroutine);
			return coroutine;
		}
	}

	/** An object of the scene: a Transform and the components added to it. */
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPlaceholder;
		internal bool isFieldPlaceholder;
		private int objectLayer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		private GameObject(string name, bool isAsset)
		{
			this.name = name;
			this.isAsset = isAsset;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
			if (!isAsset) {
				Engine.AddRoot(this);
			}
		}

		/** A blank placeholder asset (a prefab that the project does not hold): not in the scene. */
		internal static GameObject CreateAsset(string name)
		{
			GameObject asset = new GameObject(name, true);
			asset.isPlaceholder = true;
			return asset;
		}

		internal readonly bool isAsset;

		public Transform transform { get { return (Transform)components[0]; } }
		public Renderer renderer { get { return (Renderer)Placeholders.EngineComponent(this, typeof(Renderer)); } }
		internal Collider collider { get { return (Collider)Placeholders.EngineComponent(this, typeof(Collider)); } }
		public Animation animation { get { return (Animation)Placeholders.EngineComponent(this, typeof(Animation)); } }
		internal Camera camera { get { return (Camera)Placeholders.EngineComponent(this, typeof(Camera)); } }

		public int layer {
			get { return objectLayer; }
			set { objectLayer = value; }
		}

		internal string tag = "Untagged";

		public static GameObject Find(string name)
		{
			return Engine.Find(name);
		}

		public T GetComponent<T>() where T : Component
		{
			Component found = FindComponent(typeof(T));
			if (found == null && isPlaceholder) {
				found = Placeholders.AddAsPrefabWould(this, typeof(T));
			}
			return (T)found;
		}

		public Component GetComponent(Type type)
		{
			Component found = FindComponent(type);
			if (found == null && isPlaceholder && Placeholders.IsEngineType(type)) {
				found = Placeholders.EngineComponent(this, type);
			}
			return found;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> result = new List<T>();
			foreach (Component component in AllComponentsInChildren()) {
				if (component is T) {
					result.Add((T)component);
				}
			}
			return result.ToArray();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			return Placeholders.Add(this, type, isPlaceholder, true);
		}

		/** Calls the named method on every script of this object (as Unity's SendMessage). */
		public void SendMessage(string methodName, object value)
		{
			foreach (Component component in components.ToArray()) {
				MethodInfo method = Engine.FindMethod(component.GetType(), methodName);
				if (method != null) {
					method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
				}
			}
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component component in components) {
				if (type.IsInstanceOfType(component) && !component.destroyed) {
					return component;
				}
			}
			return null;
		}

		internal IEnumerable<Component> AllComponentsInChildren()
		{
			foreach (Component component in components.ToArray()) {
				if (!component.destroyed) {
					yield return component;
				}
			}
			foreach (Transform child in transform.children.ToArray()) {
				foreach (Component component in child.gameObject.AllComponentsInChildren()) {
					yield return component;
				}
			}
		}
	}
}
