// The one builder of the engine content: it does the engine's deserializing of a prefab or an asset
// for everything the code loads by path. A prefab is a blank object (no art) holding the class the
// code fetches from it, each serialized field (public or [SerializeField]) filled from its type as a
// prefab holds it: a component is a blank child holding that component, filled the same way as deep
// as MaxDepth; a GameObject or Transform a blank child; a string, array or list empty; a
// serializable class new and filled; a ScriptableObject made and filled; a picture, material or
// mesh a blank one. The object also holds what the class's code reads from it besides its fields:
// the children it looks up by name (LinkNode's "#name" links), the components it fetches from its
// own object or requires, and what a working control of the engine's holds; an object named as an
// icon is a picture. What the code cannot tell (a class the path does not name, a value a job needs,
// a part, a link the editor makes) is given by the tables in GameHost.Content.*.cs, as field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
		/// A value of the tables: links the UnityEvent of the field it is given for (of a button, or of
		/// another object or a link made a button: its click) to a method of the prefab's root, as the
		/// editor does, with the editor's static argument if given.
		/// </summary>
		private sealed class Handler
		{
			public readonly string Method;
			public readonly object Argument;

			public Handler(string method, object argument = null)
			{
				Method = method;
				Argument = argument;
			}
		}

		/// <summary>A value of the tables: the object of the field or link it is given for starts inactive.</summary>
		private static readonly object Hidden = new object();

		/// <summary>
		/// A value of the tables: a blank child holding the class (by its full name), filled as a
		/// prefab's root is, then its own values set (field paths from it). Given for a component
		/// field it is that field's child, for a list of components a child added to the list, for
		/// a link path ("#name#name", as the code looks children up by name) that linked child.
		/// </summary>
		private sealed class Part
		{
			public readonly string ClassName;
			public readonly (string Field, object Value)[] Values;

			public Part(string className, params (string Field, object Value)[] values)
			{
				ClassName = className;
				Values = values;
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
			return Built(go, className, values);
		}

		/// <summary>Adds the class to an object (a prefab's or a scene's), fills its fields from their types, then sets the values given.</summary>
		private static Component Built(GameObject go, string className, params (string Field, object Value)[] values)
		{
			Type type = Game.GetType(className, false) ?? typeof(GameObject).Assembly.GetType(className, true);
			if (!typeof(Component).IsAssignableFrom(type))
			{
				// A LinkNode class: its links on the object.
				Linked(type, go, new List<Type>());
				return null;
			}
			Component root = Held(go, type, 0, new List<Type>());
			foreach (var value in values)
				SetPath(root, value.Field, value.Value);
			return root;
		}

		/// <summary>Builds the asset at path: the ScriptableObject, filled from its fields' types, then the values given.</summary>
		private static ScriptableObject BuildAsset(string path, string className, params (string Field, object Value)[] values)
		{
			ScriptableObject asset = Asset(Game.GetType(className, true), 1, new List<Type>(), values);
			Resources.Register(path, asset);
			return asset;
		}

		// A ScriptableObject as deserialized: made, filled from its fields' types, given its values,
		// then enabled again with them.
		private static ScriptableObject Asset(Type type, int depth, List<Type> outer, params (string Field, object Value)[] values)
		{
			var asset = ScriptableObject.CreateInstance(type);
			Fill(asset, depth, outer);
			foreach (var value in values)
				SetPath(asset, value.Field, value.Value);
			MethodInfo onEnable = type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (onEnable != null && type.Assembly == Game)
				onEnable.Invoke(asset, null);
			return asset;
		}

		// Fills the serialized fields of a component, an asset or a serializable class that are
		// unset (the class's own initial values stay, as they do in a new prefab).
		private static void Fill(object target, int depth, List<Type> outer, GameObject holder = null)
		{
			GameObject owner = target is Component ? ((Component)target).gameObject : holder ?? _prefabs;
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
				Fill(plain, depth, outer, owner);
				return plain;
			}
			if (depth >= MaxDepth || outer.Contains(type))
				return null;
			if (type == typeof(GameObject))
				return Pictured(BlankChild(owner, name), outer);
			if (type == typeof(Transform) || type == typeof(RectTransform))
				return BlankChild(owner, name).AddComponent(type);
			type = Concrete(type);
			if (type == null)
				return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
				return Asset(type, depth + 1, outer);
			if (!typeof(Component).IsAssignableFrom(type) || type.IsGenericTypeDefinition)
				return null;
			return Held(BlankChild(owner, name), type, depth + 1, outer);
		}

		// The component of the class on the object (added unless there), filled from its fields'
		// types at the depth given, with the children it looks up by name.
		private static Component Held(GameObject go, Type type, int depth, List<Type> outer)
		{
			Component[] before = go.GetComponents<Component>();
			Component component = go.GetComponent(type) ?? go.AddComponent(type);
			if (component == null)
				return null;
			// A picture changes by id, as the game's pictures do (ChangeIconById with its Image).
			Type byId = Game.GetType("ChangeIconById");
			if (type == typeof(UnityEngine.UI.Image) || type == byId)
			{
				if (go.GetComponent(byId) == null)
					go.AddComponent(byId);
				if (go.GetComponent<UnityEngine.UI.Image>() == null)
					go.AddComponent<UnityEngine.UI.Image>();
			}
			Reset(go);
			// With the components the class requires, which the engine added with it; those already
			// there keep their values.
			foreach (Component held in go.GetComponents<Component>())
				if (held.GetType().Assembly == Game && (held == component || Array.IndexOf(before, held) < 0))
					Fill(held, depth, outer);
			Linked(type, go, outer);
			return component;
		}

		// A blank object named as an icon is a picture (the code changes it by id).
		private static GameObject Pictured(GameObject go, List<Type> outer)
		{
			if (go.name.IndexOf("icon", StringComparison.OrdinalIgnoreCase) >= 0)
				Held(go, typeof(UnityEngine.UI.Image), MaxDepth - 1, outer);
			return go;
		}

		// What a working control of the engine's holds, as the editor makes it: a control its
		// picture as its target graphic, a scroll view its content.
		private static void Reset(GameObject go)
		{
			foreach (UnityEngine.UI.Selectable control in go.GetComponents<UnityEngine.UI.Selectable>())
				if (control.image == null)
					control.image = go.GetComponent<UnityEngine.UI.Image>() ?? go.AddComponent<UnityEngine.UI.Image>();
			foreach (UnityEngine.UI.ScrollRect scroll in go.GetComponents<UnityEngine.UI.ScrollRect>())
				if (scroll.content == null)
				{
					GameObject viewport = BlankChild(go, "Viewport");
					scroll.viewport = viewport.GetComponent<RectTransform>() ?? viewport.AddComponent<RectTransform>();
					scroll.content = BlankChild(viewport, "Content").GetComponent<RectTransform>();
				}
		}

		// A blank child, a UI object under a UI object.
		private static GameObject BlankChild(GameObject owner, string name)
		{
			GameObject child = Child(owner, name);
			if (owner.transform is RectTransform)
				child.AddComponent<RectTransform>();
			return child;
		}

		// --- linked children ---

		// A link the code looks up by name (LinkNode's "#name#name" keys, from the object the lookup
		// starts at): the class it fetches there (a component, a LinkNode class whose own links start
		// there, or none for the object alone).
		private struct Link
		{
			public string Name;
			public Type Class;
		}

		private static readonly Dictionary<Type, List<Link>> _links = new Dictionary<Type, List<Link>>();
		private static readonly string[] LinkLookups = { "GetComponent", "RequireComponent", "GetGameObject", "RequireLinks" };

		// Makes the children the class looks up by name under the object, as a prefab holds them:
		// each a blank child named as the link, holding the component looked up there.
		private static void Linked(Type type, GameObject go, List<Type> outer)
		{
			if (outer.Contains(type))
				return;
			outer.Add(type);
			// A group of items (a LinkNode over LinkNode items, as DataGroup<TData, TItem>) holds
			// its items' links at its template: the deepest object it looks up.
			var links = new List<Link>(LinksOf(type));
			Link template = links.Where(l => l.Class == null).OrderBy(l => l.Name.Count(c => c == '#')).LastOrDefault();
			for (Type t = type.BaseType; t != null && template.Name != null; t = t.BaseType)
				foreach (Type item in t.IsGenericType ? t.GetGenericArguments() : Type.EmptyTypes)
					if (typeof(Solvovel.App.Components.Links.LinkNode).IsAssignableFrom(item) && !item.IsAbstract && item != type)
						links.Add(new Link { Name = template.Name, Class = item });
			foreach (Link link in links)
			{
				GameObject child = go;
				foreach (string name in link.Name.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries))
				{
					Transform found = child.transform.Find("#" + name);
					child = found != null ? found.gameObject : BlankChild(child, "#" + name);
				}
				if (link.Class == null)
				{
					Pictured(child, outer);
					continue;
				}
				if (typeof(Solvovel.App.Components.Links.LinkNode).IsAssignableFrom(link.Class))
					Linked(link.Class, child, outer);
				else if (!link.Class.IsInterface && Concrete(link.Class) != null && typeof(Component).IsAssignableFrom(link.Class) && child.GetComponent(link.Class) == null)
					Held(child, Concrete(link.Class), MaxDepth - 1, outer);
			}
			outer.RemoveAt(outer.Count - 1);
		}

		// The links a class (with its game bases and the closures and iterators it declares) looks
		// up, read from its code: a name ("#..." string, the root key or a static name list's
		// first name) handed to one of the lookups.
		private static List<Link> LinksOf(Type type)
		{
			List<Link> links;
			if (_links.TryGetValue(type, out links))
				return links;
			links = _links[type] = new List<Link>();
			var types = new List<Type>();
			for (Type t = type; t != null && t.Assembly == Game; t = t.BaseType)
				types.Add(t);
			for (int i = 0; i < types.Count; i++)
				types.AddRange(types[i].GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public).Where(n => n.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)));
			foreach (Type t in types)
				foreach (MethodBase method in t.GetMethods(Declared | BindingFlags.Static).Cast<MethodBase>().Concat(t.GetConstructors(Declared | BindingFlags.Static)))
					ReadLinks(method, links, !method.IsStatic && !t.IsNested);
			return links;
		}

		private static Dictionary<short, System.Reflection.Emit.OpCode> _opCodes;

		// Reads the links of a method's code; of the class's own code (self), also the components it
		// fetches from its own object (this.GetComponent<T>(), this.gameObject.GetComponent<T>()),
		// which its object holds, as links to the root.
		private static void ReadLinks(MethodBase method, List<Link> links, bool self)
		{
			byte[] il = method.GetMethodBody() != null ? method.GetMethodBody().GetILAsByteArray() : null;
			if (il == null)
				return;
			if (_opCodes == null)
				_opCodes = typeof(System.Reflection.Emit.OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
					.Select(f => (System.Reflection.Emit.OpCode)f.GetValue(null)).ToDictionary(o => o.Value);
			Type[] typeArgs = method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
			Type[] methodArgs = method.IsGenericMethod ? method.GetGenericArguments() : null;
			string name = null;
			bool onSelf = false;
			for (int at = 0; at < il.Length;)
			{
				short value = il[at] == 0xFE ? (short)(0xFE00 | il[at + 1]) : il[at];
				System.Reflection.Emit.OpCode op = _opCodes[value];
				at += op.Size;
				int token = at + 4 <= il.Length ? BitConverter.ToInt32(il, at) : 0;
				bool wasSelf = onSelf;
				onSelf = self && op == System.Reflection.Emit.OpCodes.Ldarg_0;
				try
				{
					if (op == System.Reflection.Emit.OpCodes.Ldstr)
						name = name ?? LinkName(method.Module.ResolveString(token));
					else if (op == System.Reflection.Emit.OpCodes.Ldsfld)
					{
						FieldInfo field = method.Module.ResolveField(token, typeArgs, methodArgs);
						object held = field.IsInitOnly || field.IsLiteral || field.DeclaringType == typeof(string) ? field.GetValue(null) : null;
						name = name ?? LinkName(held is string[] && ((string[])held).Length > 0 ? ((string[])held)[0] : held as string);
					}
					else if (op == System.Reflection.Emit.OpCodes.Call || op == System.Reflection.Emit.OpCodes.Callvirt || op == System.Reflection.Emit.OpCodes.Newobj)
					{
						MethodBase called = method.Module.ResolveMethod(token, typeArgs, methodArgs);
						if (called.Name == "get_RootKey")
						{
							name = name ?? "";
							continue;
						}
						ParameterInfo[] parameters = called.GetParameters();
						if (wasSelf && called.Name == "get_gameObject")
							onSelf = true;
						else if (wasSelf && called.Name == "GetComponent" && called.IsGenericMethod && parameters.Length == 0)
							links.Add(new Link { Name = "", Class = called.GetGenericArguments()[0] });
						if (name != null && called.DeclaringType.Assembly == Game && Array.IndexOf(LinkLookups, called.Name) >= 0
							&& parameters.Length == 1 && (parameters[0].ParameterType == typeof(string) || parameters[0].ParameterType == typeof(string[])))
						{
							Type held = called.IsGenericMethod ? called.GetGenericArguments()[0] : null;
							if (held == null || !held.IsGenericParameter)
								links.Add(new Link { Name = name, Class = held });
						}
						name = null;
					}
				}
				catch (ArgumentException)
				{
					name = null;
				}
				at += Operand(op, il, at);
			}
		}

		// A name the links are keyed by ("" the root), or null.
		private static string LinkName(string text)
		{
			return text != null && (text.Length == 0 || text.StartsWith("#", StringComparison.Ordinal)) ? text : null;
		}

		private static int Operand(System.Reflection.Emit.OpCode op, byte[] il, int at)
		{
			switch (op.OperandType)
			{
				case System.Reflection.Emit.OperandType.InlineNone:
					return 0;
				case System.Reflection.Emit.OperandType.ShortInlineBrTarget:
				case System.Reflection.Emit.OperandType.ShortInlineI:
				case System.Reflection.Emit.OperandType.ShortInlineVar:
					return 1;
				case System.Reflection.Emit.OperandType.InlineVar:
					return 2;
				case System.Reflection.Emit.OperandType.InlineI8:
				case System.Reflection.Emit.OperandType.InlineR:
					return 8;
				case System.Reflection.Emit.OperandType.InlineSwitch:
					return 4 + 4 * BitConverter.ToInt32(il, at);
				default:
					return 4;
			}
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
		// it, and for a button (or another object or link, made a button) links its click.
		private static void SetPath(object root, string path, object value)
		{
			if (path.Length == 0)
			{
				// Another class on the root's own object.
				Built(((Component)root).gameObject, ((Part)value).ClassName, ((Part)value).Values);
				return;
			}
			int link = path.IndexOf('#');
			if (link >= 0)
			{
				// A link: under the root, or under the object of the field path before it (the
				// lookup looks through unnamed children), where a link made already moves to.
				GameObject linked = ((Component)root).gameObject;
				if (link > 0)
				{
					object under = ValueAt(root, path.Substring(0, link));
					linked = under is Component ? ((Component)under).gameObject : (GameObject)under;
				}
				foreach (string name in path.Substring(link + 1).Split('#'))
				{
					Transform found = linked.transform.Find("#" + name) ?? (link > 0 ? ((Component)root).transform.Find("#" + name) : null);
					if (found != null)
						found.SetParent(linked.transform, false);
					linked = found != null ? found.gameObject : BlankChild(linked, "#" + name);
				}
				if (value is Part)
					Built(linked, ((Part)value).ClassName, ((Part)value).Values);
				else if (value == Hidden)
					linked.SetActive(false);
				else if (value is Handler)
					Listen(root, linked, (Handler)value);
				return;
			}
			object target = root;
			string[] names = path.Split('.');
			for (int i = 0; i < names.Length - 1; i++)
				target = MemberOf(target.GetType(), names[i]).GetValue(target);
			Member member = MemberOf(target.GetType(), names[names.Length - 1]);
			if (value == Hidden)
			{
				object hidden = member.GetValue(target);
				(hidden is Component ? ((Component)hidden).gameObject : (GameObject)hidden).SetActive(false);
				return;
			}
			if (value is Handler)
			{
				Listen(root, member.GetValue(target), (Handler)value);
				return;
			}
			Component holder = (target as Component) ?? (root as Component);
			GameObject owner = holder != null ? holder.gameObject : _prefabs;
			// The blank child made for the field goes when the table gives the field another value.
			object made = member.Field != null && !member.Type.IsGenericType ? member.GetValue(target) : null;
			GameObject madeObject = made is Component ? ((Component)made).gameObject : made as GameObject;
			if (madeObject != null && madeObject.transform.parent == owner.transform && madeObject.name == names[names.Length - 1]
				&& madeObject != (value is Component ? ((Component)value).gameObject : value as GameObject))
				UnityEngine.Object.DestroyImmediate(madeObject);
			if (value is Part)
			{
				var part = (Part)value;
				value = Built(BlankChild(owner, names[names.Length - 1]), part.ClassName, part.Values);
				if (!member.Type.IsInstanceOfType(value) && typeof(Component).IsAssignableFrom(member.Type))
					value = ((Component)value).GetComponent(member.Type);
				if (member.Type.IsGenericType)
				{
					((IList)member.GetValue(target)).Add(value);
					return;
				}
			}
			else if (value is Part[])
			{
				var parts = (Part[])value;
				Array items = Array.CreateInstance(member.Type.GetElementType(), parts.Length);
				for (int i = 0; i < parts.Length; i++)
					items.SetValue(Built(BlankChild(owner, names[names.Length - 1] + i), parts[i].ClassName, parts[i].Values), i);
				value = items;
			}
			if (value is GameObject && typeof(Component).IsAssignableFrom(member.Type))
				value = ((GameObject)value).GetComponent(member.Type);
			else if (value is Component && member.Type == typeof(GameObject))
				value = ((Component)value).gameObject;
			member.SetValue(target, value);
		}

		// Links the event to the handler's method; for a button (or another object, made a button): its click.
		private static void Listen(object root, object linked, Handler handler)
		{
			if (linked is Component && !(linked is UnityEngine.UI.Button))
				linked = ((Component)linked).gameObject;
			if (linked is GameObject)
				linked = ((GameObject)linked).GetComponent<UnityEngine.UI.Button>() ?? ((GameObject)linked).AddComponent<UnityEngine.UI.Button>();
			if (linked is UnityEngine.UI.Button)
				linked = ((UnityEngine.UI.Button)linked).onClick;
			((UnityEngine.Events.UnityEventBase)linked).AddPersistentListener((UnityEngine.Object)root, handler.Method, handler.Argument);
		}

		private static object ValueAt(object root, string path)
		{
			foreach (string name in path.Split('.'))
				root = MemberOf(root.GetType(), name).GetValue(root);
			return root;
		}

		// A field of a path, or a property where the engine's class keeps its value behind one.
		private sealed class Member
		{
			public FieldInfo Field;
			public PropertyInfo Property;

			public Type Type
			{
				get { return Field != null ? Field.FieldType : Property.PropertyType; }
			}

			public object GetValue(object target)
			{
				return Field != null ? Field.GetValue(target) : Property.GetValue(target);
			}

			public void SetValue(object target, object value)
			{
				if (Field != null)
					Field.SetValue(target, value);
				else
					Property.SetValue(target, value);
			}
		}

		private static Member MemberOf(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Declared);
				if (f != null)
					return new Member { Field = f };
			}
			PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p != null)
				return new Member { Property = p };
			throw new MissingFieldException(type.FullName, name);
		}
	}
}
