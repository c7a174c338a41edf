// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (hierarchy, local/world maths, rect values).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos = Vector3.zero;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        public bool hasChanged { get; set; }

        // --- hierarchy ---

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentRef != null) t = t.parentRef;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        [Obsolete("use Transform.childCount instead.")]
        public int GetChildCount() { return children.Count; }

        internal Transform[] ChildrenSnapshot() { return children.ToArray(); }

        public IEnumerator GetEnumerator() { return ChildrenSnapshot().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == (object)parentRef) return;
            for (Transform t = newParent; t != null; t = t.parentRef)
                if (t == (object)this) return;
            bool wasActive = gameObject.activeInHierarchy;
            Transform oldParent = parentRef;
            RectTransform rt = this as RectTransform;
            Vector2 oldSize = rt != null ? rt.rect.size : Vector2.zero;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            DetachFromParent();
            if (newParent != null)
            {
                parentRef = newParent;
                newParent.children.Add(this);
            }
            else
            {
                gameObject.MoveToScene(SceneManagement.SceneManager.ActiveHandle);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = parentRef != null ? parentRef.lossyScale : Vector3.one;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            hasChanged = true;
            ParentChanged();
            if (rt != null) rt.SizeChanged(oldSize);
            if (oldParent != null) oldParent.ChildrenChanged();
            if (newParent != null) newParent.ChildrenChanged();
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive && !isActive)
            {
                // The engine deactivates the moved subtree's behaviours.
                parentRef = null;
                gameObject.RunDeactivation();
                parentRef = newParent;
            }
            else if (!wasActive && isActive)
            {
                gameObject.RunActivation();
            }
        }

        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        internal void DetachFromParent()
        {
            if (parentRef != null) parentRef.children.Remove(this);
            parentRef = null;
        }

        internal void AttachSilently(Transform p)
        {
            parentRef = p;
            p.children.Add(this);
        }

        internal void ParentChanged()
        {
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                if (mb.awakened) MessageCache.Call(mb, "OnTransformParentChanged");
        }

        // As the engine does, a transform that gains or loses a child tells its behaviours.
        internal void ChildrenChanged()
        {
            if (gameObject.destroying || !gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                if (mb.awakened && !mb.destroyed) MessageCache.Call(mb, "OnTransformChildrenChanged");
        }

        public void DetachChildren()
        {
            foreach (Transform c in ChildrenSnapshot()) c.SetParent(null, true);
        }

        public int GetSiblingIndex() { return parentRef != null ? parentRef.children.IndexOf(this) : RootIndex(); }

        private int RootIndex()
        {
            int i = 0;
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (go.transform.parentRef != null) continue;
                if (go == gameObject) return i;
                i++;
            }
            return 0;
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, because the call returns without effect, whereas
            // Unity also reorders root objects within their scene. For the same reason,
            // SetAsFirstSibling and SetAsLastSibling do nothing on a root in this stub.
            if (parentRef == null) return;
            List<Transform> list = parentRef.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { if (parentRef != null) SetSiblingIndex(parentRef.children.Count); }

        public Transform Find(string n)
        {
            if (n == null) return null;
            string[] parts = n.Split('/');
            Transform current = this;
            foreach (string part in parts)
            {
                if (part.Length == 0) continue;
                Transform next = null;
                if (part == "..") next = current.parentRef;
                else
                    foreach (Transform c in current.children)
                        if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        [Obsolete("FindChild has been deprecated. Use Find instead")]
        public Transform FindChild(string n) { return Find(n); }

        // --- local values ---

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value.normalized; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        internal void CopyLocalFrom(Transform other)
        {
            localPos = other.localPos;
            localRot = other.localRot;
            localScl = other.localScl;
            CopyExtraFrom(other);
        }

        internal virtual void CopyExtraFrom(Transform other) { }

        internal void TakeOver(Transform old)
        {
            CopyLocalFrom(old);
            parentRef = old.parentRef;
            if (parentRef != null) parentRef.children[parentRef.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (Transform c in children) c.parentRef = this;
            old.children.Clear();
            old.parentRef = null;
        }

        // --- world values ---

        public Vector3 position
        {
            get { return parentRef == null ? localPos : parentRef.TransformPoint(localPos); }
            set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
            set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// The scale is the component-wise product of the local scales up the chain, so the
        /// parents' rotations play no part. Unity derives lossyScale from the full matrix, so there
        /// a non-uniformly scaled parent with a rotated child gives a skewed value, but not here.
        /// Example: a child with (1,2,1) under a parent with (2,1,1) gives (2,2,1) here whatever
        /// the rotations. SetParent's worldPositionStays branch divides by this same product.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScl;
                for (Transform t = parentRef; t != null; t = t.parentRef) s = Vector3.Scale(s, t.localScl);
                return s;
            }
        }

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(localPos, localRot, localScl);
                return parentRef == null ? m : parentRef.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = localRot * Vector3.Scale(localScl, p) + localPos;
            return parentRef == null ? r : parentRef.TransformPoint(r);
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = parentRef == null ? p : parentRef.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRot) * (local - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }

        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }

        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 r = localRot * Vector3.Scale(localScl, v);
            return parentRef == null ? r : parentRef.TransformVector(r);
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 local = parentRef == null ? v : parentRef.InverseTransformVector(v);
            Vector3 r = Quaternion.Inverse(localRot) * local;
            return new Vector3(Div(r.x, localScl.x), Div(r.y, localScl.y), Div(r.z, localScl.z));
        }

        // --- movement ---

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Translate(Vector3 translation, Transform relativeTo)
        {
            if (relativeTo != null) position += relativeTo.TransformDirection(translation);
            else position += translation;
        }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRot * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }

        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchoredPositionValue = Vector2.zero;
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return anchorMinValue; } set { Vector2 size = rect.size; anchorMinValue = value; SizeChanged(size); } }
        public Vector2 anchorMax { get { return anchorMaxValue; } set { Vector2 size = rect.size; anchorMaxValue = value; SizeChanged(size); } }
        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { Vector2 size = rect.size; sizeDeltaValue = value; SizeChanged(size); } }
        public Vector2 pivot { get { return pivotValue; } set { pivotValue = value; } }

        // As the engine does, a change of the rect's size is sent to the object's behaviours as
        // OnRectTransformDimensionsChange, and to the children whose stretched size follows it.
        internal void SizeChanged(Vector2 oldSize)
        {
            Vector2 newSize = rect.size;
            if (newSize == oldSize) return;
            if (gameObject != null && gameObject.activeInHierarchy)
            {
                foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                    if (mb.awakened && !mb.destroyed) MessageCache.Call(mb, "OnRectTransformDimensionsChange");
            }
            for (int i = 0; i < childCount; i++)
            {
                RectTransform child = GetChild(i) as RectTransform;
                if (child == null) continue;
                Vector2 stretch = child.anchorMaxValue - child.anchorMinValue;
                child.SizeChanged(Vector2.Scale(oldSize, stretch) + child.sizeDeltaValue);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return anchoredPositionValue; }
            // The local position takes the anchored position as it is, without the offset of the
            // anchor reference point within the parent that Unity adds. So the values agree with
            // Unity only while that offset is zero, as with centred anchors under a centred parent
            // pivot. Also, setting localPosition or position never updates anchoredPosition here,
            // whereas Unity keeps the two linked.
            set
            {
                anchoredPositionValue = value;
                localPosition = new Vector3(value.x, value.y, localPosition.z);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - (anchoredPosition - Vector2.Scale(sizeDelta, pivot));
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - (anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot));
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        private Vector2 ParentSize()
        {
            RectTransform p = parent as RectTransform;
            if (p != null) return p.rect.size;
            return new Vector2(Screen.width, Screen.height);
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize();
                Vector2 size = Vector2.Scale(ps, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = sizeDelta;
            sd[i] = size - ParentSize()[i] * (anchorMax[i] - anchorMin[i]);
            sizeDelta = sd;
        }

        internal override void CopyExtraFrom(Transform other)
        {
            RectTransform o = other as RectTransform;
            if (o == null) return;
            anchorMinValue = o.anchorMinValue;
            anchorMaxValue = o.anchorMaxValue;
            anchoredPositionValue = o.anchoredPositionValue;
            sizeDeltaValue = o.sizeDeltaValue;
            pivotValue = o.pivotValue;
        }
    }
}
