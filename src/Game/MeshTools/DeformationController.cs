/*
 * Replaces chosen index ranges ("sections") of a rendered mesh with index ranges taken from
 * variant meshes, keeping a separate copy of this state for each detail level. Deform only records
 * the wanted variant in every DeformationLOD and queues the component. On the next late update the
 * current DeformationLOD rebuilds its mesh, compacting vertices through the shared static _indices
 * buffer. If the rebuild created a new mesh, the target SkinnedMeshRenderer or MeshFilter is
 * pointed at it, but only if it still shows the old mesh. LOD changes from a LODController (set in
 * the inspector or found on the actor) pick the current DeformationLOD and apply its pending
 * variants, while MeshModifiedEvent reports each rebuild and MeshReplaced moves an entry onto
 * another mesh.
 */
using UnityEngine;
using System;
using Game.LOD;
using Game.Common;
using Game.Actor;
using Game.Equipment;

namespace Game.MeshTools
{
    /// <summary>
    /// Контроллер для деформации скина
    /// Сверху приклеено дофига всего - LOD-ы, снаряжение
    /// </summary>
    public class DeformationController : BehaviourActorComponent, IMeshModificator, ILateUpdatable, Equipment.IEquipmentComponent
    {
        /// <summary>
        /// One detail-level entry: its source mesh, the section ranges inside it, and the threshold
        /// minLOD that the controller compares against when choosing an entry. Init must run
        /// exactly once before use because it rescales the serialized ranges in place.
        /// </summary>
        [Serializable]
        private class DeformationLOD
        {
            /// <summary>
            /// One replacement variant for a section: the index range startTriangle..endTriangle of
            /// mesh is spliced into the section's place, and with a null mesh no indices are copied
            /// from it.
            /// </summary>
            [Serializable]
            private class Deformation
            {
                //совместно используемый с секцией меш
                public Mesh mesh;
                //начало и конец передаваемых треугольников
                public int startTriangle;
                public int endTriangle;
            }

            /// <summary>
            /// A contiguous range of the current mesh's index array that can be replaced; the range
            /// moves when this section or a section lying before it changes size,
            /// currentDeformationIndex is what the mesh holds now and targetDeformationIndex is
            /// what was last scheduled.
            /// </summary>
            [Serializable]
            private class Section
            {
                //начало и конец тех треугольников, что есть в текущее время
                public int currentStartTriangle;
                public int currentEndTriangle;
                //индексы текущего и целевого состояний (-1 - дефолт)
                public int currentDeformationIndex { get; set; }
                public int targetDeformationIndex { get; set; }
                //варианты деформаций
                public Deformation[] deformations;
            }

            /// <summary>
            /// Mesh currently being deformed; it starts as the source's shared mesh and is swapped
            /// for a DontSave copy on the first rebuild unless it already is a DontSave mesh
            /// without NotEditable.
            /// </summary>
            private Mesh _mesh;
            [SerializeField]
            private int _minLOD;
            [SerializeField]
            private Section[] _sections;
            [SerializeField]
            private MeshFilter _sourceMeshFilter;
            [SerializeField]
            private SkinnedMeshRenderer _sourceSkinnedMeshRenderer;
            /// <summary>
            /// True only while _mesh is a copy made by Deform, so Deinit and MeshReplaced destroy
            /// only meshes created here.
            /// </summary>
            private bool _isOwnMesh;

            /// <summary>
            /// Turns the serialized triangle numbers into index-array offsets by multiplying them
            /// by 3; for example, a section over triangles 10..20 becomes indices 30..60. It also
            /// resets both deformation indices to -1 (default geometry), and a second call would
            /// scale the ranges again. The mesh comes from _sourceMeshFilter when it is set,
            /// otherwise from _sourceSkinnedMeshRenderer.
            /// </summary>
            public void Init()
            {
                for (int i = 0, n = _sections.Length; i < n; ++i)
                {
                    Section section = _sections[i];
                    if (null != section)
                    {
                        section.currentStartTriangle *= 3;
                        section.currentEndTriangle *= 3;
                        section.currentDeformationIndex = -1;
                        section.targetDeformationIndex = -1;
                        Deformation[] deformations = section.deformations;
                        for (int j = 0, n2 = deformations.Length; j < n2; ++j)
                        {
                            Deformation deformation = deformations[j];
                            deformation.startTriangle *= 3;
                            deformation.endTriangle *= 3;
                        }
                    }
                }
                if (null != _sourceMeshFilter)
                {
                    _mesh = _sourceMeshFilter.sharedMesh;
                }
                else
                {
                    _mesh = _sourceSkinnedMeshRenderer.sharedMesh;
                }
            }

            /// <summary>
            /// Destroys the mesh only when it is a DontSave copy made by Deform; a shared source
            /// mesh is just released.
            /// </summary>
            public void Deinit()
            {
                if (_isOwnMesh && 0 != (_mesh.hideFlags & HideFlags.DontSave))
                {
                    UnityEngine.Object.DestroyImmediate(_mesh);
                }
                _mesh = null;
                _isOwnMesh = false;
            }

            public int minLOD { get { return _minLOD; } }
            public Mesh mesh { get { return _mesh;} }

            public int sectionCount
            {
                get { return _sections.Length; }
            }

            /// <summary>
            /// Reports the scheduled target rather than the applied index, so the value changes
            /// right after ScheduleDeformation, before the late update has rebuilt anything.
            /// </summary>
            public void GetSectionDeformationInfo(int sectionIndex, out int currentDeformationIndex, out int deformationCount)
            {
                Section section = _sections[sectionIndex];
                currentDeformationIndex = section.targetDeformationIndex;
                deformationCount = section.deformations.Length;
            }

            /// <summary>
            /// Indices at or past the array lengths are ignored, while a negative deformationIndex
            /// is stored; because Deform skips targets below 0, the section then keeps its current
            /// geometry.
            /// </summary>
            public void ScheduleDeformation(int sectionIndex, int deformationIndex)
            {
                if (sectionIndex < _sections.Length)
                {
                    Section section = _sections[sectionIndex];
                    if (deformationIndex < section.deformations.Length)
                    {
                        section.targetDeformationIndex = deformationIndex;
                    }
                }
            }

            /// <summary>
            /// Rebuilds each section whose target differs from what the mesh holds, one section at
            /// a time, each rebuild starting from the mesh left by the one before. sourceMesh
            /// returns the mesh held before any rebuild, and the result is true when _mesh was
            /// switched to a new copy, which tells the caller to reassign its renderer.
            /// </summary>
            public bool Deform(Action<MeshModificationInfo> MeshModifiedEvent, out Mesh sourceMesh)
            {
                sourceMesh = _mesh;
                for (int i = 0; i < _sections.Length; ++i)
                {
                    Section section = _sections[i];
                    if (0 <= section.targetDeformationIndex && section.targetDeformationIndex != section.currentDeformationIndex)
                    {
                        Deform(section, i, section.targetDeformationIndex, MeshModifiedEvent);
                    }
                }
                return !ReferenceEquals(sourceMesh, _mesh);
            }

            /// <summary>
            /// Rebuilds _mesh so that the section's current index range is replaced by the
            /// variant's range, and drops vertices no longer referenced. Vertices live in one
            /// combined numbering: 0..n1-1 belong to the current mesh and n1 and up to the variant
            /// mesh, and _indices maps each of them to its slot in the new vertex array.
            /// </summary>
            private void Deform(Section section, int sectionIndex, int deformationIndex, Action<MeshModificationInfo> MeshModifiedEvent)
            {
                Deformation deformation = section.deformations[deformationIndex];
                Vector3[] v1 = _mesh.vertices;
                int n1 = v1.Length; //длина массива v1
                int l = n1; //текущая длина массива _indcies
                Mesh newMesh = deformation.mesh;
                Vector3[] v2 = null;
                if (null != newMesh)
                {
                    v2 = newMesh.vertices;
                    l += v2.Length;
                }

                // realloc index buffer if required
                if (null == _indices || _indices.Length < l)
                {
                    // The buffer is static and shared by every instance; it only grows, so entries
                    // keep values from earlier rebuilds.
                    _indices = new int[l];
                }

                // clear index buffer from old indices; we must remove them
                int[] t1 = _mesh.triangles;
                // First pass: marks every vertex used by the kept indices (prefix, variant,
                // suffix) with -1 and counts the distinct ones in l1. An entry that is already -1
                // has been counted; this depends on no entry holding -1 when the pass starts, and
                // the copy passes below overwrite every marked entry with a slot number.
                int l1 = 0;
                for (int i = 0, n = section.currentStartTriangle; i < n; ++i)
                {
                    int index = t1[i];
                    if (-1 != _indices[index])
                    {
                        _indices[index] = -1;
                        ++l1;
                    }
                }
                int[] t2;
                if (null != v2)
                {
                    t2 = newMesh.triangles;
                    for (int i = deformation.startTriangle, n = deformation.endTriangle; i < n; ++i)
                    {
                        // Variant vertices are shifted by n1 so their entries never overlap the
                        // current mesh's entries.
                        int index = t2[i] + n1;
                        if (-1 != _indices[index])
                        {
                            _indices[index] = -1;
                            ++l1;
                        }
                    }
                }
                else
                {
                    t2 = null;
                }
                for (int i = section.currentEndTriangle, n = t1.Length; i < n; ++i)
                {
                    int t = t1[i];
                    if (-1 != _indices[t])
                    {
                        _indices[t] = -1;
                        ++l1;
                    }
                }


                // prepare arrays for new mesh 
                Vector3[] newV1 = new Vector3[l1];
                Vector3[] newN1;
                Vector2[] newTex, newTex2;
                Color32[] newC;
                BoneWeight[] newW;
                Vector4[] newT;


                // An attribute is carried over only when the current mesh has it; an empty source
                // array leaves both the source and the new array null, and the blocks below follow
                // the same rule.
                Vector3[] nrm;
                if (0 == (nrm = _mesh.normals).Length)
                {
                    nrm = null;
                    newN1 = null;
                }
                else
                {
                    newN1 = new Vector3[l1];
                }

                Vector2[] tex;
                if (0 == (tex = _mesh.uv).Length)
                {
                    tex = null;
                    newTex = null;
                }
                else
                {
                    newTex = new Vector2[l1];
                }
                Vector2[] tex2;
                if (0 == (tex2 = _mesh.uv2).Length)
                {
                    tex2 = null;
                    newTex2 = null;
                }
                else
                {
                    newTex2 = new Vector2[l1];
                }


                Color32[] clr;
                if (0 == (clr = _mesh.colors32).Length)
                {
                    clr = null;
                    newC = null;
                }
                else
                {
                    newC = new Color32[l1];
                }

                BoneWeight[] bw;
                if (0 == (bw = _mesh.boneWeights).Length)
                {
                    bw  = null;
                    newW = null;
                }
                else
                {
                    newW = new BoneWeight[l1];
                }

                Vector4[] tg;
                if (0 == (tg = _mesh.tangents).Length)
                {
                    tg  = null;
                    newT = null;
                }
                else
                {
                    newT = new Vector4[l1];
                }

                // New index count is the old count minus the section's current length plus the
                // variant's length; for example, 300 indices, section 30..60 and variant 0..90
                // give 300 - 60 + 30 + 90 - 0 = 360.
                int[] newT1 = new int[t1.Length - section.currentEndTriangle + section.currentStartTriangle + deformation.endTriangle - deformation.startTriangle];


                // copy old mesh data to new mesh
                l1 = 0;
                // k is the write position in newT1 and keeps counting through the three copy
                // passes: prefix, variant, suffix.
                int k;
                // Second pass: a vertex still marked -1 is being met for the first time, so it
                // takes the next slot l1 and its attributes are copied; later references reuse the
                // stored slot, so the new vertex order follows first use in the index order.
                for (k = 0; k < section.currentStartTriangle; ++k)
                {
                    int t = t1[k];
                    if (-1 == _indices[t])
                    {
                        _indices[t] = l1;
                        newV1[l1] = v1[t];
                        if (null != nrm)
                        {
                            newN1[l1] = nrm[t];
                        }
                        if (null != tex)
                        {
                            newTex[l1] = tex[t];
                        }
                        if (null != tex2)
                        {
                            newTex2[l1] = tex2[t];
                        }
                        if (null != clr)
                        {
                            newC[l1] = clr[t];
                        }
                        if (null != bw)
                        {
                            newW[l1] = bw[t];
                        }
                        if (null != tg)
                        {
                            newT[l1] = tg[t];
                        }
                        newT1[k] = l1++;
                    }
                    else
                    {
                        newT1[k] = _indices[t];
                    }
                }

                // copy deformation mesh to new mesh
                if (null != v2)
                {
                    // A variant attribute is read only when the current mesh has that attribute
                    // and the variant mesh's array is non-empty; otherwise the new entries keep
                    // zero defaults.
                    Vector3[] n2 = null;
                    if (null != nrm)
                    {
                        n2 = newMesh.normals;
                        if (0 == n2.Length)
                        {
                            n2 = null;
                        }
                    }

                    Vector2[] uv = null;
                    if (null != tex)
                    {
                        uv = newMesh.uv;
                        if (0 == uv.Length)
                        {
                            uv = null;
                        }
                    }
                    Vector2[] uv2 = null;
                    if (null != tex2)
                    {
                        uv2 = newMesh.uv2;
                        if (0 == uv2.Length)
                        {
                            uv2 = null;
                        }
                    }

                    Color32[] c2 = null;
                    if (null != clr)
                    {
                        c2 = newMesh.colors32;
                        if (0 == c2.Length)
                        {
                            c2 = null;
                        }
                    }

                    Vector4[] t2r = null;
                    if (null != tg)
                    {
                        t2r = newMesh.tangents;
                        if (0 == t2r.Length)
                        {
                            t2r = null;
                        }
                    }

                    BoneWeight[] w2 = null;
                    BoneWeight bw1 = new BoneWeight();
                    if (null != bw)
                    {
                        // Every inserted vertex gets the bone weight of the current-mesh vertex at
                        // the section's first index, so the whole inserted piece follows that one
                        // vertex's bones.
                        bw1 = bw[t1[section.currentStartTriangle]];
                        w2 = newMesh.boneWeights;
                        if (0 == w2.Length)
                        {
                            w2 = null;
                        }
                    }


                    for (int i = deformation.startTriangle, n = deformation.endTriangle; i < n; ++i, ++k)
                    {
                        int t = t2[i];
                        int index = t + n1;
                        if (-1 == _indices[index])
                        {
                            _indices[index] = l1;
                            newV1[l1] = v2[t];
                            if (null != n2)
                            {
                                newN1[l1] = n2[t];
                            }
                            if (null != uv)
                            {
                                newTex[l1] = uv[t];
                            }
                            if (null != uv2)
                            {
                                newTex2[l1] = uv2[t];
                            }
                            if (null != c2)
                            {
                                newC[l1] = c2[t];
                            }
                            if (null != t2r)
                            {
                                newT[l1] = t2r[t];
                            }
                            if (null != bw)
                            {
                                newW[l1] = bw1;
                            }
                            newT1[k] = l1++;
                        }
                        else
                        {
                            newT1[k] = _indices[index];
                        }
                    }
                }
                // Index-count change of the section, since k now marks its new end; in the example
                // above k = 30 + 90 = 120 and the old end was 60, which gives +60.
                int currentEndTriangle = k - section.currentEndTriangle;

                // Suffix pass, which copies the indices after the section into their shifted
                // positions.
                for (int i = section.currentEndTriangle, n = t1.Length; i < n; ++i, ++k)
                {
                    int t = t1[i];
                    if (-1 == _indices[t])
                    {
                        _indices[t] = l1;
                        newV1[l1] = v1[t];
                        if (null != nrm)
                        {
                            newN1[l1] = nrm[t];
                        }
                        if (null != tex)
                        {
                            newTex[l1] = tex[t];
                        }
                        if (null != tex2)
                        {
                            newTex2[l1] = tex2[t];
                        }
                        if (null != clr)
                        {
                            newC[l1] = clr[t];
                        }
                        if (null != bw)
                        {
                            newW[l1] = bw[t];
                        }
                        if (null != tg)
                        {
                            newT[l1] = tg[t];
                        }
                        newT1[k] = l1++;
                    }
                    else
                    {
                        newT1[k] = _indices[t];
                    }
                }

                // if mesh is read only we need new one
                if ((_mesh.hideFlags & (HideFlags.DontSave | HideFlags.NotEditable)) == HideFlags.DontSave)
                {
                    // Only a DontSave mesh without NotEditable is rebuilt in place, which covers
                    // the copies made below; any other mesh, such as a source asset, is left as it
                    // is. Clear drops the old triangles so that vertex arrays of a different
                    // length can be assigned.
                    _mesh.Clear();
                }
                else
                {
                    // The copy becomes owned, so Deinit and MeshReplaced will destroy it; because
                    // it is DontSave without NotEditable, later rebuilds clear it in place. Bind
                    // poses are carried over because the arrays assigned below do not include
                    // them.
                    Mesh copy = new Mesh();
                    copy.hideFlags = HideFlags.DontSave;
                    copy.name = "DeformationMesh";
                    copy.bindposes = _mesh.bindposes;
                    _mesh = copy;
                    _isOwnMesh = true;
                }


                // update mesh
                _mesh.vertices     = newV1;
                _mesh.normals      = newN1;
                _mesh.uv           = newTex;
                _mesh.uv2          = newTex2;
                _mesh.colors32     = newC;
                _mesh.boneWeights = newW;
                _mesh.tangents     = newT;

                // Triangles are assigned after the vertex arrays because Unity checks each index
                // against the current vertex count.
                _mesh.triangles    = newT1;


                // Sections starting at or after this section's old end move by the delta, e.g. a
                // section at 60..90 moves to 120..150 in the example. The test uses the old end,
                // so this loop must run before the section's own end is updated below.
                for (int i = 0, n = _sections.Length; i < n; ++i)
                {
                    if (i != sectionIndex)
                    {
                        Section s2 = _sections[i];
                        if (null != s2 && section.currentEndTriangle <= s2.currentStartTriangle)
                        {
                            s2.currentStartTriangle += currentEndTriangle;
                            s2.currentEndTriangle += currentEndTriangle;
                        }
                    }
                }

                section.currentEndTriangle += currentEndTriangle;
                section.currentDeformationIndex = deformationIndex;

                // MeshModificationInfo is one static object overwritten by every rebuild of every
                // controller. vertexCountDelta is the new vertex count minus the old one, after
                // unreferenced vertices have been dropped.
                if (null != MeshModifiedEvent)
                {
                    _modificationInfo.mesh = _mesh;
                    _modificationInfo.startIndex = section.currentStartTriangle;
                    _modificationInfo.indexCountDelta = currentEndTriangle;
                    _modificationInfo.vertexCountDelta = l1 - n1;
                    _modificationInfo.boneCountDelta = 0;
                    MeshModifiedEvent(_modificationInfo);
                }
            }

            /// <summary>
            /// Runs when outside code moves this entry's mesh into another mesh: any owned copy is
            /// destroyed, the new mesh is adopted without ownership, and every section range shifts
            /// by the offset where the old indices now start. Calls for other meshes are ignored.
            /// </summary>
            public void MeshReplaced(Mesh oldMesh, Mesh newMesh, int indexOffsetInNewMesh, int vertexOffsetInNewMesh, int boneOffsetInNewMesh)
            {
                if (_mesh == oldMesh)
                {
                    if (_isOwnMesh && 0 != (_mesh.hideFlags & HideFlags.DontSave))
                    {
                        UnityEngine.Object.DestroyImmediate(_mesh);
                    }
                    _mesh = newMesh;
                    _isOwnMesh = false;

                    for (int i = 0, n = _sections.Length; i < n; ++i)
                    {
                        Section section = _sections[i];
                        section.currentStartTriangle += indexOffsetInNewMesh;
                        section.currentEndTriangle += indexOffsetInNewMesh;
                    }
                }
            }
        }


        //Обновление состояния деформации
        public virtual void DoLateUpdate()
        {
            // With no current entry (hidden, or no entry matched) nothing is rebuilt here; the
            // scheduled targets wait until OnLODChanged picks an entry.
            if (null != _currentDeformationLOD)
            {
                DeformCurrentLOD();
            }
            // Removing itself makes the queue entry one-shot; the next Deform call adds it again.
            UpdateQueue.RemoveFromLateUpdateQueue(this);
        }

        public int sectionCount
        {
            get { return _sectionCount; }
        }

        /// <summary>
        /// Answers from the first entry only, which is also where Awake took the section count; the
        /// other entries receive the same schedules.
        /// </summary>
        public void GetSectionDeformationInfo(int sectionIndex, out int currentDeformationIndex, out int deformationCount)
        {
            _deformationLODs[0].GetSectionDeformationInfo(sectionIndex, out currentDeformationIndex, out deformationCount);
        }

        /// <summary>
        /// Scheduling on every entry, not only the current one, lets an entry that becomes current
        /// later apply the same variants when OnLODChanged rebuilds it.
        /// </summary>
        public void Deform(int sectionIndex, int deformationIndex)
        {
            for (int i = 0; i < _deformationLODs.Length; ++i)
            {
                //сообщаем всем LOD-ам о деформации
                _deformationLODs[i].ScheduleDeformation(sectionIndex, deformationIndex);
            }
            UpdateQueue.AddToLateUpdateQueue(this);
        }

        //вызывается при смене LOD или его видимости, чтобы вычислить текущий LOD для деформации
        private void OnLODChanged(int newLOD, int oldLOD, bool isVisible)
        {
            // The first entry in array order whose minLOD is at least newLOD becomes current and
            // is brought up to date at once; when the object is invisible or no entry matches,
            // there is no current entry and deformation waits.
            _currentDeformationLOD = null;
            if (isVisible)
            {
                for (int i = 0; i < _deformationLODs.Length; ++i)
                {
                    DeformationLOD deformationLOD = _deformationLODs[i];
                    if (newLOD <= deformationLOD.minLOD)
                    {
                        _currentDeformationLOD = deformationLOD;
                        DeformCurrentLOD();
                        break;
                    }
                }
            }
        }

        private void DeformCurrentLOD()
        {
            Mesh oldSourceMesh;
            // The renderer is switched only when a rebuild created a new mesh and the renderer
            // still shows the mesh from before; a set skinned target is used instead of the mesh
            // filter.
            if (_currentDeformationLOD.Deform(MeshModifiedEvent, out oldSourceMesh))
            {
                if (null != _targetSkinnedMeshRenderer)
                {
                    if (_targetSkinnedMeshRenderer.sharedMesh == oldSourceMesh)
                    {
                        _targetSkinnedMeshRenderer.sharedMesh = _currentDeformationLOD.mesh;
                    }
                }
                else
                {
                    if (_targetMeshFilter.sharedMesh == oldSourceMesh)
                    {
                        _targetMeshFilter.sharedMesh = _currentDeformationLOD.mesh;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same first-match rule as OnLODChanged to find the entry whose mesh was
        /// replaced; only that entry is updated.
        /// </summary>
        public void MeshReplaced(int lod, Mesh oldMesh, Mesh newMesh, int indexOffsetInNewMesh, int vertexOffsetInNewMesh, int boneOffsetInNewMesh)
        {
            for (int i = 0; i < _deformationLODs.Length; ++i)
            {
                DeformationLOD deformationLOD = _deformationLODs[i];
                if (lod <= deformationLOD.minLOD)
                {
                    deformationLOD.MeshReplaced(oldMesh, newMesh, indexOffsetInNewMesh, vertexOffsetInNewMesh, boneOffsetInNewMesh);
                    break;
                }
            }

        }

        /// <summary>
        /// Raised after each single-section rebuild, with the shared static MeshModificationInfo as
        /// its argument.
        /// </summary>
        public event Action<MeshModificationInfo> MeshModifiedEvent;


        #region IEquipmentComponent implementation
        public Equipment.IEquipment Equipment { get; set;}
        #endregion

        #region ILateUpdate implementation
        ILateUpdatable ILateUpdatable.next { get; set; }
        ILateUpdatable ILateUpdatable.prev { get; set; }

        #endregion


        #region Unity and actor interface implementation
        private static MeshModificationInfo _modificationInfo = new MeshModificationInfo();

        /// <summary>
        /// Initializes every entry once. With an inspector-assigned LODController no entry is
        /// current until its first LODChangedEvent; otherwise the first entry is used.
        /// </summary>
        private void Awake()
        {
            if (0 < _deformationLODs.Length)
            {
                _deformationLODs[0].Init();
                _sectionCount = _deformationLODs[0].sectionCount;
                for (int i = 1; i < _deformationLODs.Length; ++i)
                {
                    _deformationLODs[i].Init();
                }

                if (null != _lodController)
                {
                    _currentDeformationLOD = null;
                    _lodController.LODChangedEvent += OnLODChanged;
                }
                else
                {
                    _currentDeformationLOD = _deformationLODs[0];
                }
            }
        }

        /// <summary>
        /// Releases only a controller found on the actor; an inspector-assigned one stays
        /// subscribed until OnDestroy. The first entry becomes current again, as in Awake without a
        /// controller.
        /// </summary>
        protected override void RemoveComponent()
        {
            if (_lodControllerIsOwnedByActor)
            {
                _lodControllerIsOwnedByActor = false;
                _lodController.LODChangedEvent -= OnLODChanged;
                _lodController = null;
                if (0 < _deformationLODs.Length)
                {
                    _currentDeformationLOD = _deformationLODs[0];
                }
            }
            base.RemoveComponent();
        }

        /// <summary>
        /// Unsubscribes and leaves the late-update queue before Deinit destroys owned mesh copies,
        /// so no queued update runs against released meshes.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (null != _lodController)
            {
                _lodController.LODChangedEvent -= OnLODChanged;
                _lodController = null;
            }
            UpdateQueue.RemoveFromLateUpdateQueue(this);
            _currentDeformationLOD = null;
            for (int i = 0; i < _deformationLODs.Length; ++i)
            {
                DeformationLOD deformationLOD = _deformationLODs[i];
                if (null != deformationLOD)
                {
                    deformationLOD.Deinit();
                }
            }
        }

        /// <summary>
        /// Looks for a LODController on the actor only when none was assigned and there are
        /// entries. A nonzero LOD is applied at once; at LOD 0 no call is made and the current
        /// entry stays as it was.
        /// </summary>
        protected override void AddComponent(IActor actor)
        {
            base.AddComponent(actor);
            if (0 < _deformationLODs.Length && null == _lodController)
            {
                _lodController = Iface.FindIface<LODController>(actor);
                // Unity's object truth test, which is false for both null and destroyed
                // controllers.
                if (_lodController)
                {
                    _lodControllerIsOwnedByActor = true;
                    _lodController.LODChangedEvent += OnLODChanged;
                    if (0 != _lodController.lod)
                    {
                        OnLODChanged(_lodController.lod, 0, _lodController.isVisible);
                    }
                }
            }
        }
        
        #endregion

        #region Private fields and properties
        /// <summary>
        /// Searched in array order, first match wins, by OnLODChanged and MeshReplaced; entry 0
        /// also supplies the section count and section info.
        /// </summary>
        [SerializeField]
        private DeformationLOD[] _deformationLODs;
        /// <summary>
        /// Used when set; otherwise DeformCurrentLOD writes to _targetMeshFilter.
        /// </summary>
        [SerializeField]
        private SkinnedMeshRenderer _targetSkinnedMeshRenderer;
        [SerializeField]
        private MeshFilter _targetMeshFilter;
        [SerializeField]
        private LODController _lodController;
        /// <summary>
        /// True only when _lodController was found on the actor in AddComponent, so RemoveComponent
        /// releases just that one.
        /// </summary>
        private bool _lodControllerIsOwnedByActor;
        private DeformationLOD _currentDeformationLOD;
        private int _sectionCount;
        /// <summary>
        /// Shared map from the combined vertex numbering to new vertex slots, grown on demand by
        /// rebuilds of every instance.
        /// </summary>
        private static int[] _indices = null;
        #endregion

    }
}
