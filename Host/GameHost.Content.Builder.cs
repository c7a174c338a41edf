// The one builder of the engine content: it does the engine's deserializing of a prefab or an asset
// for everything the code loads by path. A prefab is a blank object (no art) holding the class the
// code fetches from it, each serialized field (public or [SerializeField]) filled from its type as a
// prefab holds it: a component is a blank child holding that component, filled the same way as deep
// as MaxDepth; a GameObject or Transform a blank child; a string, array or list empty; a
// serializable class new and filled; a ScriptableObject made and filled; a picture, material or
// mesh a blank one. What the code cannot tell (a class the path does not name, a value a job needs,
// a link the editor makes) is given by the tables in GameHost.Content.*.cs, as field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		// How many levels of blank children below the prefab's root the builder fills.
		private const int MaxDepth = 3;

		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// A value of the tables: links the UnityEvent of the field it is given for to a method of
		/// the prefab's root (or of the component of the target field path), as the editor does.
		/// </summary>
		private sealed class Handler
		{
			public readonly string Method;
			public readonly string Target;

			public Handler(string method, string target = null)
			{
				Method = method;
				Target = target;
			}
		}

		/// <summary>
		/// Builds the prefab at path: a blank object holding the class (by its full name), its fields
		/// filled from their types, then the values given (a field path, dotted through fields, and
		/// its value). Returns the class's component.
		/// </summary>
		private static Component Build(string path, string className, params (string Field, object Value)[] values)
		{
			GameObject go = Prefab(path);
			if (path.StartsWith("UI/", StringComparison.Ordinal))
				go.AddComponent<RectTransform>();
			Component root = Add(go, className);
			Fill(root, 0, new List<Type>());
			foreach (var value in values)
				SetPath(root, value.Field, value.Value);
			return root;
		}

		/// <summary>Builds the asset at path: the ScriptableObject, filled from its fields' types, then the values given.</summary>
		private static ScriptableObject BuildAsset(string path, string className, params (string Field, object Value)[] values)
		{
			var asset = (ScriptableObject)Made(Game.GetType(className, true), _prefabs, "", 0, new List<Type>());
			foreach (var value in values)
				SetPath(asset, value.Field, value.Value);
			Resources.Register(path, asset);
			return asset;
		}

		// Fills the serialized fields of a component, an asset or a serializable class that are
		// unset (the class's own initial values stay, as they do in a new prefab).
		private static void Fill(object target, int depth, List<Type> outer)
		{
			GameObject owner = target is Component ? ((Component)target).gameObject : _prefabs;
			outer.Add(target.GetType());
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null || f.FieldType.IsValueType)
					continue;
				object value = Made(f.FieldType, owner, f.Name, depth, outer);
				if (value != null)
					f.SetValue(target, value);
			}
			outer.RemoveAt(outer.Count - 1);
		}

		// The serialized fields of a game class, its bases' first; the engine's own classes hold
		// their values already.
		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			var fields = new List<FieldInfo>();
			for (Type t = type; t != null && t.Assembly == Game; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))
						fields.Add(f);
			return fields;
		}

		// A value of a field's type as a prefab holds it, made on a child of the owner named after
		// the field; null where the engine would hold none here (a delegate, an interface, a class
		// among several, or deeper than MaxDepth, or inside itself).
		private static object Made(Type type, GameObject owner, string name, int depth, List<Type> outer)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface)
				return null;
			if (type == typeof(Sprite))
				return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			if (type == typeof(Texture) || type == typeof(Texture2D))
				return new Texture2D(1, 1);
			if (type == typeof(Material))
				return new Material(name);
			if (type == typeof(Mesh))
				return new Mesh();
			if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				if (!type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(Type.EmptyTypes) == null || outer.Contains(type) || depth > MaxDepth)
					return null;
				object plain = Activator.CreateInstance(type);
				Fill(plain, depth, outer);
				return plain;
			}
			if (depth >= MaxDepth || outer.Contains(type))
				return null;
			if (type == typeof(GameObject))
				return Child(owner, name);
			if (type == typeof(Transform) || type == typeof(RectTransform))
				return BlankChild(owner, name).AddComponent(type);
			type = Concrete(type);
			if (type == null)
				return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var asset = ScriptableObject.CreateInstance(type);
				Fill(asset, depth + 1, outer);
				// Enabled again with its values, as the deserialized asset is.
				MethodInfo onEnable = type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (onEnable != null && type.Assembly == Game)
					onEnable.Invoke(asset, null);
				return asset;
			}
			if (!typeof(Component).IsAssignableFrom(type) || type.IsGenericTypeDefinition)
				return null;
			Component component = BlankChild(owner, name).AddComponent(type);
			if (component != null)
				Fill(component, depth + 1, outer);
			return component;
		}

		// A blank child, a UI object under a UI object.
		private static GameObject BlankChild(GameObject owner, string name)
		{
			GameObject child = Child(owner, name);
			if (owner.transform is RectTransform)
				child.AddComponent<RectTransform>();
			return child;
		}

		private static readonly Dictionary<Type, Type> _concrete = new Dictionary<Type, Type>();

		// The class a prefab holds for a field of the type: the type itself, or its one concrete
		// subclass in the game; none when there are several or the engine's base class is named.
		private static Type Concrete(Type type)
		{
			if (!type.IsAbstract)
				return type == typeof(MonoBehaviour) || type == typeof(Component) || type == typeof(Behaviour) ? null : type;
			Type found;
			if (_concrete.TryGetValue(type, out found))
				return found;
			foreach (Type t in Game.GetTypes())
				if (!t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t))
				{
					if (found != null)
					{
						found = null;
						break;
					}
					found = t;
				}
			return _concrete[type] = found;
		}

		// Sets a field path of a built object: each name but the last leads through a field's value.
		// A GameObject given for a component field is that object's component (a prefab the field
		// refers to), and the blank child made for the field goes; a Handler given for an event links
		// it, and for a button (or a blank object, made a button) links its click.
		private static void SetPath(object root, string path, object value)
		{
			object target = root;
			string[] names = path.Split('.');
			for (int i = 0; i < names.Length - 1; i++)
				target = Field(target.GetType(), names[i]).GetValue(target);
			FieldInfo field = Field(target.GetType(), names[names.Length - 1]);
			object old = field.GetValue(target);
			var handler = value as Handler;
			if (handler != null)
			{
				object listener = handler.Target == null ? root : ValueAt(root, handler.Target);
				// For a button (or a blank object, made a button): its click.
				if (old is GameObject)
					old = ((GameObject)old).AddComponent<UnityEngine.UI.Button>();
				if (old is UnityEngine.UI.Button)
					old = ((UnityEngine.UI.Button)old).onClick;
				((UnityEngine.Events.UnityEventBase)old).AddPersistentListener((UnityEngine.Object)listener, handler.Method);
				return;
			}
			if (value is GameObject && typeof(Component).IsAssignableFrom(field.FieldType))
				value = ((GameObject)value).GetComponent(field.FieldType);
			field.SetValue(target, value);
			// The blank child made for the field gives way to the value.
			GameObject blank = old is Component ? ((Component)old).gameObject : old as GameObject;
			GameObject given = value is Component ? ((Component)value).gameObject : value as GameObject;
			if (blank != null && blank != given && blank.name == field.Name && blank.transform.parent != null)
				UnityEngine.Object.DestroyImmediate(blank);
		}

		private static object ValueAt(object root, string path)
		{
			foreach (string name in path.Split('.'))
				root = Field(root.GetType(), name).GetValue(root);
			return root;
		}

		private static FieldInfo Field(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Declared);
				if (f != null)
					return f;
			}
			throw new MissingFieldException(type.FullName, name);
		}
	}
}
