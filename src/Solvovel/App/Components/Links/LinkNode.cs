/*
 * Indexes a UI hierarchy by '#'-prefixed names, so views look up children by path strings instead
 * of serialized references. SetRoot walks the tree once into _childNodes and then calls
 * OnInitialize for subclasses. Single and multi-reference lookups read that map. RequireLinks
 * carves a nested LinkNode out of the same map for a sub-path, re-keyed relative to it, and caches
 * it per reference and type.
 */
using System.Collections.Generic;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Solvovel.App.Components.Links
{
	public class LinkNode : IChangeVisible
	{
		/// <summary>
		/// Key of the root itself; passing string.Empty to any lookup returns the root.
		/// </summary>
		public static readonly string RootKey = string.Empty;

		/// <summary>
		/// Maps each path string to its transform; SetCachedRefs replaces the whole map for nested
		/// nodes.
		/// </summary>
		private Dictionary<string, Transform> _childNodes = new Dictionary<string, Transform>();

		/// <summary>
		/// Per reference, the nested nodes RequireLinks has built, possibly of different types.
		/// </summary>
		private readonly Dictionary<string, List<object>> _componentsCache = new Dictionary<string, List<object>>();

		public Transform Root
		{
			get;
			private set;
		}

		protected virtual void OnInitialize()
		{
		}

		/// <summary>
		/// Root must be assigned before CreateReferenceTree, which stores it under RootKey.
		/// OnInitialize comes last so overrides can already resolve references.
		/// </summary>
		public LinkNode SetRoot(Transform root)
		{
			Root = root;
			CreateReferenceTree(root);
			OnInitialize();
			return this;
		}

		/// <summary>
		/// Used for nested nodes: takes a ready map instead of walking the tree, and still fires
		/// OnInitialize.
		/// </summary>
		protected void SetCachedRefs(Transform root, Dictionary<string, Transform> links)
		{
			Root = root;
			_childNodes = links;
			OnInitialize();
		}

		private void CreateReferenceTree(Transform root)
		{
			_childNodes.Clear();
			_childNodes.Add(RootKey, Root);
			Traverse(root, RootKey);
		}

		/// <summary>
		/// Only '#' names extend the path; other objects are walked through without adding to it.
		/// Example: Root &gt; 'Panel' &gt; '#button' &gt; '#label' gives keys '#button' and
		/// '#button#label'. Two children yielding the same path make Dictionary.Add throw.
		/// </summary>
		private void Traverse(Transform parent, string path)
		{
			for (int i = 0; i < parent.transform.childCount; i++)
			{
				Transform child = parent.transform.GetChild(i);
				if (child.name.StartsWith("#"))
				{
					string childPath = path + child.name;
					_childNodes.Add(childPath, child);
					Traverse(child, childPath);
				}
				else
				{
					Traverse(child, path);
				}
			}
		}

		/// <summary>
		/// Returns the first reference that resolves; for example ('#content', '') falls back to
		/// the root.
		/// </summary>
		public GameObject GetGameObject(params string[] references)
		{
			foreach (string reference in references)
			{
				GameObject gameObject = GetGameObject(reference);
				if (gameObject != null)
				{
					return gameObject;
				}
			}
			return null;
		}

		public GameObject GetGameObject(string reference)
		{
			// The value check also catches destroyed objects, through Unity's overloaded null
			// comparison.
			if (_childNodes.TryGetValue(reference, out Transform value) && value != null)
			{
				return value.gameObject;
			}
			return null;
		}

		public T GetComponent<T>(params string[] references) where T : Component
		{
			foreach (string reference in references)
			{
				T component = GetComponent<T>(reference);
				if (component != null)
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>(string reference) where T : Component
		{
			if (!_childNodes.TryGetValue(reference, out Transform value))
			{
				return null;
			}
			return value.GetComponent<T>();
		}

		/// <summary>
		/// Like GetComponent, but adds T to the linked object when it lacks one; an unknown
		/// reference still returns null.
		/// </summary>
		public T RequireComponent<T>(string reference) where T : Component
		{
			if (!_childNodes.TryGetValue(reference, out Transform value))
			{
				return null;
			}
			T component = value.GetComponent<T>();
			if (component == null)
			{
				component = value.gameObject.AddComponent<T>();
			}
			return component;
		}

		public T RequireLinks<T>(params string[] references) where T : LinkNode, new()
		{
			foreach (string reference in references)
			{
				T links = RequireLinks<T>(reference);
				if (links != null)
				{
					return links;
				}
			}
			return null;
		}

		/// <summary>
		/// Repeat calls with the same reference and type return the cached node, so its
		/// OnInitialize runs only once.
		/// </summary>
		public T RequireLinks<T>(string reference) where T : LinkNode, new()
		{
			if (TryGetByCache(reference, out T refValue))
			{
				return refValue;
			}
			if (!_childNodes.TryGetValue(reference, out Transform value))
			{
				return null;
			}
			refValue = CreateNestedNodeLinks<T>(reference, value);
			AddToCache(reference, refValue);
			return refValue;
		}

		/// <summary>
		/// Every key starting with the reference is copied with that prefix removed: under
		/// '#button', '#button#label' becomes '#label' and '#button' itself becomes the empty root
		/// key. The transforms are shared with this node, not found by a new walk.
		/// </summary>
		private T CreateNestedNodeLinks<T>(string reference, Transform nestedRoot) where T : LinkNode, new()
		{
			T result = new T();
			Dictionary<string, Transform> links = new Dictionary<string, Transform>();
			foreach (KeyValuePair<string, Transform> childNode in _childNodes)
			{
				string key = childNode.Key;
				if (key.StartsWith(reference))
				{
					string newReference = GetNewReference(key, reference);
					links.Add(newReference, childNode.Value);
				}
			}
			result.SetCachedRefs(nestedRoot, links);
			return result;
		}

		private string GetNewReference(string oldReference, string baseReference)
		{
			if (oldReference.StartsWith(baseReference))
			{
				return oldReference.Substring(baseReference.Length);
			}
			return oldReference;
		}

		private void AddToCache(string reference, object component)
		{
			if (!_componentsCache.TryGetValue(reference, out List<object> value))
			{
				value = new List<object>();
				_componentsCache.Add(reference, value);
			}
			value.Add(component);
		}

		/// <summary>
		/// Matches with 'is', so a cached subclass instance satisfies a request for its base type.
		/// </summary>
		private bool TryGetByCache<T>(string reference, out T refValue)
		{
			refValue = default(T);
			if (_componentsCache.TryGetValue(reference, out List<object> value))
			{
				foreach (object item in value)
				{
					if (item is T)
					{
						refValue = (T)item;
						return true;
					}
				}
			}
			return false;
		}

		public void SetVisible(bool isVisible = true)
		{
			Root.TrySetActive(isVisible);
		}
	}
}
