// Stand-in of the Unity engine: blank placeholders for the prefabs, art and Inspector references that
// the game's Unity project held and that cannot be had here.
// - A placeholder object answers renderer, collider, animation, camera and GetComponent of engine types
//   with a blank one made on first use, and while it carries no script it takes the first script that the
//   game asks of it through GetComponent<T>(), as the prefab would have carried it.
// - When a script is added to a placeholder object or by the host, each of its serialized reference fields
//   that is still null gets a blank placeholder (a child object carrying that component, or for a prefab
//   reference a blank prefab asset), an array field gets ARRAY_LENGTH blank elements (null elements of an
//   array that the script made get blanks too) and a string field gets "" (Unity never serializes null strings).
//   A value field that Engine.prefabValues names gets the value that the prefabs held.
//   A part that Engine.prefabParents names is made under the part that held it in the prefab, and a blank
//   Animation of an object whose script Engine.prefabClips names gets the prefab's clip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		/** Number of blank elements that a placeholder array field gets. */
		public const int ARRAY_LENGTH = 12;
		private const int MAX_DEPTH = 6;

		private static readonly Assembly engineAssembly = typeof(Object).Assembly;
		private static readonly List<Type> filling = new List<Type>();

		public static bool IsEngineType(Type type)
		{
			return type.Assembly == engineAssembly && typeof(Component).IsAssignableFrom(type) && type != typeof(Transform);
		}

		private static bool IsScript(Type type)
		{
			return typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != engineAssembly;
		}

		private static Type Concrete(Type type)
		{
			if (type == typeof(Renderer)) {
				return typeof(MeshRenderer);
			}
			if (type == typeof(Collider)) {
				return typeof(BoxCollider);
			}
			return type;
		}

		/** The engine component of the given type; a placeholder object makes a blank one on first use. */
		public static Component EngineComponent(GameObject gameObject, Type type)
		{
			Component found = gameObject.FindComponent(type);
			if (found == null && gameObject.isPlaceholder && !gameObject.destroyed) {
				found = Add(gameObject, Concrete(type), true, true);
				Animation animation = found as Animation;
				AnimationClip clip;
				foreach (Component script in gameObject.components) {
					if (animation != null && Engine.prefabClips.TryGetValue(script.GetType().Name + ".animation", out clip)) {
						animation.AddClip(clip, clip.name);
					}
				}
			}
			return found;
		}

		/** GetComponent<T>() on a placeholder object: the script the prefab would have carried. */
		public static Component AddAsPrefabWould(GameObject gameObject, Type type)
		{
			if (IsEngineType(type)) {
				return EngineComponent(gameObject, type);
			}
			if (!IsScript(type) || type.IsAbstract) {
				return null;
			}
			foreach (Component component in gameObject.components) {
				if (IsScript(component.GetType())) {
					return null;
				}
			}
			return Add(gameObject, type, true, true);
		}

		public static Component Add(GameObject gameObject, Type type, bool fill, bool awake)
		{
			if (type == typeof(Transform)) {
				return gameObject.transform;
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.owner = gameObject;
			gameObject.components.Add(component);
			if (fill) {
				Fill(component);
			}
			if (awake && component is MonoBehaviour && !gameObject.isAsset) {
				Engine.Awake((MonoBehaviour)component);
			}
			return component;
		}

		/** Gives blank placeholders to the serialized fields of a script that are still null. */
		public static void Fill(Component component)
		{
			Type type = component.GetType();
			if (!IsScript(type) || filling.Count >= MAX_DEPTH) {
				return;
			}
			filling.Add(type);
			try {
				foreach (FieldInfo field in SerializedFields(type)) {
					object value = field.GetValue(component);
					if (value is Array) {
						Array array = (Array)value;
						for (int i = 0; i < array.Length; i++) {
							if (array.GetValue(i) == null) {
								array.SetValue(Blank(field.FieldType.GetElementType(), component, field.Name, i), i);
							}
						}
					} else if (value == null && !field.FieldType.IsValueType) {
						field.SetValue(component, Blank(field.FieldType, component, field.Name, -1));
					} else if (field.FieldType.IsValueType && Engine.prefabValues.TryGetValue(type.Name + "." + field.Name, out value)) {
						field.SetValue(component, value);
					}
				}
			} finally {
				filling.RemoveAt(filling.Count - 1);
			}
		}

		public static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t.Assembly != engineAssembly; t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType)) {
						continue;
					}
					if (field.IsPublic) {
						yield return field;
					}
				}
			}
		}

		/**
		 * A blank value for a field (index: its element, or -1). A GameObject field, or a field named ...Prefab(s),
		 * refers to a prefab: its placeholder is a blank prefab asset outside the scene, carrying the script that
		 * Engine.prefabScripts names for it; any other component field refers to a part of the object: a child
		 * (of the part that Engine.prefabParents names, which is then a part too).
		 */
		private static object Blank(Type type, Component owner, string fieldName, int index)
		{
			string name = index < 0 ? fieldName : fieldName + "[" + index + "]";
			string key = owner.GetType().Name + "." + fieldName;
			if (type == typeof(string)) {
				return string.Empty;
			}
			if (type.IsArray) {
				Type elementType = type.GetElementType();
				Array array = Array.CreateInstance(elementType, ARRAY_LENGTH);
				for (int i = 0; i < ARRAY_LENGTH; i++) {
					array.SetValue(elementType.IsValueType ? Activator.CreateInstance(elementType) : Blank(elementType, owner, fieldName, i), i);
				}
				return array;
			}
			bool isPrefab = (type == typeof(GameObject) || fieldName.EndsWith("Prefab") || fieldName.EndsWith("Prefabs")) && !Engine.prefabParents.ContainsValue(key);
			if (type == typeof(GameObject) || type == typeof(Transform) || typeof(Component).IsAssignableFrom(type)) {
				if (type.IsAbstract && !IsEngineType(type) || filling.Contains(type)) {
					return null;
				}
				GameObject part = isPrefab ? GameObject.CreateAsset(name) : Child(Parent(owner, key), name);
				Type script;
				if (isPrefab && Engine.prefabScripts.TryGetValue(key, out script)) {
					Add(part, script, true, false);
				}
				if (type == typeof(GameObject)) {
					return part;
				}
				if (type == typeof(Transform)) {
					return part.transform;
				}
				return IsEngineType(type) ? EngineComponent(part, type) : (part.GetComponent(type) ?? Add(part, type, true, true));
			}
			if (type == typeof(Material)) {
				return new Material();
			}
			if (type == typeof(Texture) || type == typeof(Texture2D)) {
				return new Texture2D(1, 1);
			}
			if (type == typeof(AnimationClip)) {
				return new AnimationClip();
			}
			if (type == typeof(Font)) {
				return new Font();
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return Activator.CreateInstance(type);
			}
			if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null) {
				return Activator.CreateInstance(type);
			}
			return null;
		}

		/** The object that a part of the script is made under: the part that Engine.prefabParents names, or the script's own object. */
		private static GameObject Parent(Component owner, string key)
		{
			string parentKey;
			if (!Engine.prefabParents.TryGetValue(key, out parentKey)) {
				return owner.gameObject;
			}
			FieldInfo field = owner.GetType().GetField(parentKey.Substring(parentKey.IndexOf('.') + 1));
			if (field.GetValue(owner) == null) {
				field.SetValue(owner, Blank(field.FieldType, owner, field.Name, -1));
			}
			object parent = field.GetValue(owner);
			return parent is GameObject ? (GameObject)parent : ((Component)parent).gameObject;
		}

		private static GameObject Child(GameObject owner, string name)
		{
			GameObject child = owner.isAsset ? GameObject.CreateAsset(name) : new GameObject(name);
			child.isPlaceholder = true;
			child.isFieldPlaceholder = true;
			child.layer = owner.layer;
			child.transform.SetParentKeepingLocal(owner.transform);
			return child;
		}

		/** Instantiate: a new object with the same component types; value fields copied, reference fields blank again. */
		public static GameObject Clone(GameObject original, Transform parent)
		{
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			GameObject copy = Copy(original, original.name + "(Clone)", scripts);
			foreach (MonoBehaviour script in scripts) {
				Fill(script);
			}
			foreach (MonoBehaviour script in scripts) {
				Engine.Awake(script);
			}
			return copy;
		}

		private static GameObject Copy(GameObject original, string name, List<MonoBehaviour> scripts)
		{
			GameObject copy = new GameObject(name);
			copy.isPlaceholder = original.isPlaceholder;
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.eulerAngles = original.transform.eulerAngles;
			foreach (Component component in original.components) {
				if (component is Transform || component.destroyed) {
					continue;
				}
				Component added = Add(copy, component.GetType(), false, false);
				if (added is Behaviour) {
					((Behaviour)added).enabled = ((Behaviour)component).enabled;
				}
				if (IsScript(added.GetType())) {
					foreach (FieldInfo field in SerializedFields(added.GetType())) {
						object value = field.GetValue(component);
						if (field.FieldType.IsValueType || field.FieldType == typeof(string)) {
							field.SetValue(added, value);
						} else if (value is Array && field.FieldType.GetElementType().IsValueType) {
							field.SetValue(added, ((Array)value).Clone());
						}
					}
					scripts.Add((MonoBehaviour)added);
				}
			}
			foreach (Transform child in original.transform.children) {
				if (!child.gameObject.isFieldPlaceholder && !child.gameObject.destroyed) {
					Copy(child.gameObject, child.gameObject.name, scripts).transform.SetParentKeepingLocal(copy.transform);
				}
			}
			return copy;
		}
	}
}
