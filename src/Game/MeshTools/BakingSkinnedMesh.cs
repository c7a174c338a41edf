/*
 * Turns a posed character into static geometry in two stages. Activate copies the source root's
 * pose onto this object's own skeleton and remaps each source bone onto the skeleton bone of the
 * same name, or moves it under its nearest mapped ancestor and renames it '~'. It then shows a
 * temporary skinned mesh. After a delay, BakeAndDeactivateCoroutine waits until the renderer is
 * hidden or far enough from the camera, swaps in the final mesh, and bakes it with the tower's
 * skinned renderers into one combined mesh under a new root that also takes bakedGO. Awake must
 * run first, since it builds the bone-name map and finds the renderer both stages use.
 */
using Game.Camera;
using Game.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.MeshTools
{
    public class BakingSkinnedMesh : MonoBehaviour
    {
        /// <summary>
        /// Layer index given to each baked root. It is shared by all instances and looked up only
        /// while it is still zero.
        /// </summary>
        static int _layer;

        /// <summary>
        /// Every transform under this object, keyed by name and filled in Awake. Add throws on a
        /// repeated key, so transform names in the hierarchy must be unique.
        /// </summary>
        Dictionary<string, Transform> _boneNameMap;
        SkinnedMeshRenderer _skinnedMeshRenderer;
        /// <summary>
        /// Set in the inspector as a distance, then squared in Awake so canBake can compare it with
        /// sqrMagnitude without a square root.
        /// </summary>
        [SerializeField] float _minVisibleBakeDistance;

        /// <summary>
        /// True when the renderer is off screen, when there is no camera controller, or when the
        /// camera is farther away than the minimum. Example: a setting of 20 becomes 400; a camera
        /// 30 units away gives 900, which is larger, so baking may go ahead even while visible.
        /// </summary>
        bool canBake { get { return !_skinnedMeshRenderer.isVisible || CameraController.instance == null || _minVisibleBakeDistance < (CameraController.instance.cameraPosition - transform.localPosition).sqrMagnitude; } }

        /// <summary>
        /// Call only after Awake. The delay mesh, bones and materials are shown at once; the bake
        /// set replaces them after delayToBake seconds and is what gets baked. Both bone arrays are
        /// changed in place. If bakedGO is null by the time of the bake, the coroutine discards
        /// everything instead of baking.
        /// </summary>
        public void Activate(
            Transform srcRoot,
            Mesh delayMesh,
            Transform[] delayBones,
            Material[] delayMaterials,
            Mesh meshToBake,
            Transform[] bonesToBake,
            Material[] materialsToBake,
            float delayToBake,
            GameObject bakedGO
        )
        {
            transform.localPosition = srcRoot.localPosition;
            transform.localRotation = srcRoot.localRotation;

            // A delay bone whose name is in the map is replaced by the skeleton bone. Any other
            // bone is moved under its nearest mapped ancestor and keeps its own slot in the array.
            for(int boneI = 0; boneI != delayBones.Length; ++boneI)
            {
                var srcBone = delayBones[boneI];
                if(srcBone != null)
                {
                    // The source rig calls this bone 'Bone_Tower' while the skeleton uses 'Tower',
                    // so the name is translated before every lookup.
                    var srcBoneName = srcBone.name == "Bone_Tower" ? "Tower" : srcBone.name;
                    Transform dstBone;

                    if(_boneNameMap.TryGetValue(srcBoneName, out dstBone))
                    {
                        if(srcBoneName == "Tower")
                        {
                            // Each pass removes every component of the source tower's hierarchy
                            // except transforms, renderers, mesh filters and particle systems, then
                            // moves the first child of the source tower onto the skeleton's Tower
                            // bone. What moves across keeps only its visuals.
                            while(srcBone.GetChildCount() > 0)
                            {
                                var child = srcBone.GetChild(0);
                                var components = new List<Component>();
                                srcBone.GetComponentsInChildren(true, components);
                                for(var i = 0; i < components.Count; ++i)
                                {
                                    if(components[i] as Transform                != null
                                    || components[i] as Renderer                != null
                                    || components[i] as MeshFilter              != null
                                    || components[i] as ParticleSystem          != null
                                        )
                                    {
                                        continue;
                                    }
                                    Destroy(components[i]);
                                }
                                child.SetParent(dstBone, false);

                            }
                        }
                        // The skeleton bone takes the source bone's local pose, so the shown mesh
                        // starts out in the source character's pose.
                        dstBone.localPosition = srcBone.localPosition;
                        dstBone.localRotation = srcBone.localRotation;
                        delayBones[boneI] = dstBone;
                    }
                    else
                    {
                        // Walks up the source hierarchy until an ancestor has a match. If the top
                        // is reached without one, the slot becomes null.
                        var newParent = srcBone.parent;
                        while(true)
                        {
                            if(newParent == null)
                            {
                                delayBones[boneI] = null;
                                break;
                            }

                            var newParentName = newParent.name ==  "Bone_Tower" ? "Tower" : newParent.name;
                            if(_boneNameMap.TryGetValue(newParentName, out dstBone))
                            {
                                srcBone.gameObject.layer = dstBone.gameObject.layer;
                                // worldPositionStays is true, so the bone keeps its world pose.
                                // The name '~' marks it as borrowed: the second pass skips it, and
                                // the coroutine destroys it after baking.
                                srcBone.SetParent(dstBone, true);
                                srcBone.name = "~";
                                break;
                            }

                            newParent = newParent.parent;
                        }
                    }
                }
            }

            if(materialsToBake == null)
            {
                materialsToBake = delayMaterials;
            }

            // When the bake mesh is null or is the delay mesh, the already remapped delay bones
            // are reused and no second remapping runs.
            if(meshToBake == delayMesh || meshToBake == null)
            {
                meshToBake = delayMesh;
                bonesToBake = delayBones;
            }
            else
            {
                // Same remapping for the bake bones, with two differences. Matched bones do not
                // get the source pose copied, and bones already named '~' were moved by the first
                // pass and are left alone.
                for(int boneI = 0; boneI != bonesToBake.Length; ++boneI)
                {
                    var srcBone = bonesToBake[boneI];
                    if(srcBone != null)
                    {
                        var srcBoneName = srcBone.name == "Bone_Tower" ? "Tower" : srcBone.name;
                        Transform dstBone;

                        if(_boneNameMap.TryGetValue(srcBoneName, out dstBone))
                        {
                            bonesToBake[boneI] = dstBone;
                        }
                        else if(srcBoneName != "~")
                        {
                            var newParent = srcBone.parent;
                            while(true)
                            {
                                if(newParent == null)
                                {
                                    bonesToBake[boneI] = null;
                                    break;
                                }

                                var newParentName = newParent.name == "Bone_Tower" ? "Tower" : newParent.name;
                                if(_boneNameMap.TryGetValue(newParentName, out dstBone))
                                {
                                    srcBone.gameObject.layer = dstBone.gameObject.layer;
                                    srcBone.SetParent(dstBone, true);
                                    srcBone.name = "~";
                                    break;
                                }

                                newParent = newParent.parent;
                            }
                        }
                    }
                }
            }

            // A DontSave mesh gets exactly this flag set. The coroutine later tests for it with ==
            // to decide which meshes it may destroy, so meshes without DontSave are never
            // destroyed here.
            if(delayMesh != null && (delayMesh.hideFlags & ( HideFlags.DontSave )) != 0)
            {
                delayMesh.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
            }
            if(meshToBake != null && (meshToBake.hideFlags & (HideFlags.DontSave)) != 0)
            {
                meshToBake.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
            }
            _skinnedMeshRenderer.sharedMesh = delayMesh;
            _skinnedMeshRenderer.bones = delayBones;
            _skinnedMeshRenderer.sharedMaterials = delayMaterials;

            StartCoroutine(BakeAndDeactivateCoroutine(delayToBake, meshToBake, bonesToBake, materialsToBake, bakedGO));

        }

        IEnumerator BakeAndDeactivateCoroutine(float delay, Mesh meshToBake, Transform[] bonesToBake, Material[] materialsToBake, GameObject bakedGO)
        {
            yield return new WaitForSeconds(delay);

            // Read after the wait, so these hold whatever the renderer shows now, normally the
            // delay set. They are cleaned up at the end.
            var currentBones = _skinnedMeshRenderer.bones;
            var currentMesh = _skinnedMeshRenderer.sharedMesh;

            // The swap happens only when the bake mesh differs. While canBake is false, it polls
            // once a second until canBake turns true or bakedGO is destroyed.
            if(meshToBake != currentMesh)
            {
                if(!canBake)
                {
                    var w = new WaitForSeconds(1.0f);
                    while(true)
                    {
                        yield return w;
                        if(canBake || bakedGO == null)
                        {
                            break;
                        }
                    }
                }
                _skinnedMeshRenderer.sharedMesh = meshToBake;
                _skinnedMeshRenderer.bones = bonesToBake;
                _skinnedMeshRenderer.sharedMaterials = materialsToBake;
            }

            // A destroyed bakedGO means nothing is baked: flagged meshes are destroyed, the
            // renderer is emptied and this object is removed.
            if(bakedGO == null)
            {
                if(meshToBake != null && meshToBake.hideFlags == (HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable) )
                {
                    Object.Destroy(meshToBake);
                }
                if(currentMesh != null && currentMesh.hideFlags == (HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable))
                {
                    Object.Destroy(currentMesh);
                }
                _skinnedMeshRenderer.sharedMesh = null;
                _skinnedMeshRenderer.bones = null;
                _skinnedMeshRenderer.sharedMaterials = Array<Material>.empty;

                Destroy(gameObject);
                yield break;
            }

            // New root that holds bakedGO and the baked pieces. Its layer comes from the static
            // _layer set in Awake.
            var bakedGORoot = new GameObject();
            bakedGORoot.name = "BakedSkinnedMeshRoot";
            bakedGORoot.layer = _layer;
            bakedGO.transform.SetParent(bakedGORoot.transform, true);

            var comp = new List<SkinnedMeshRenderer>();
            // Skinned renderers moved under the Tower bone in Activate are baked too, along with
            // this object's own renderer.
            var towerTransform = System.Array.Find(bonesToBake, bone => bone != null && bone.name == "Tower");
            if(towerTransform != null)
            {
                comp.AddRange(towerTransform.GetComponentsInChildren<SkinnedMeshRenderer>());
            }
            comp.Add(_skinnedMeshRenderer);

            var meshes = new List<MeshRenderer>();

            // Read once from this renderer, so every baked piece, the tower's included, gets this
            // one material.
            var material = _skinnedMeshRenderer.sharedMaterial;

            for (int i = 0; i < comp.Count; i++)
            {
                // BakeMesh writes the current skinned pose into a fresh DontSave mesh. A
                // MeshRenderer and MeshFilter on the same GameObject then show it in place of the
                // skinned renderer, and the GameObject moves under the root keeping its world
                // pose.
                var newMesh = new Mesh(){hideFlags = HideFlags.DontSave};

                comp[i].BakeMesh(newMesh);

                var renderer = comp[i].gameObject.AddComponent<MeshRenderer>();
                comp[i].gameObject.AddComponent<MeshFilter>().mesh = newMesh;
                renderer.sharedMaterial = material;
                comp[i].transform.SetParent(bakedGORoot.transform, true);

                meshes.Add(renderer);

                Destroy(comp[i]);
            }

            if (meshes.Count > 0)
            {
                // Merges the renderers from index 0 across the whole list. The result supplies
                // both the combined mesh and its material list.
                var combinedMesh = MeshesMerger.CombineMeshesList(meshes, 0, meshes.Count);

                bakedGORoot.AddComponent<MeshFilter>().sharedMesh = combinedMesh.mesh;
                // UploadMeshData(true) sends the mesh to the GPU and frees its CPU-side copy, so
                // scripts can no longer read or modify it.
                bakedGORoot.GetComponent<MeshFilter>().sharedMesh.UploadMeshData(true);

                var mesh = bakedGORoot.AddComponent<MeshRenderer>();
                mesh.sharedMaterials = combinedMesh.materials;
                mesh.lightProbeUsage = LightProbeUsage.Off;
                mesh.reflectionProbeUsage = ReflectionProbeUsage.Off;

                // The combined mesh is handed to MeshDestructor on the root.
                bakedGORoot.AddComponent<MeshDestructor>().AttachMesh(combinedMesh.mesh);
            }
            
            // Borrowed bones, marked '~' in Activate, are detached from their parents and
            // destroyed.
            for(int i = 0; i < currentBones.Length; ++i)
            {
                var bone = currentBones[i];
                if(bone != null && bone.name == "~")
                {
                    bone.parent = null;
                    Destroy(bone.gameObject);
                }
            }

            // When no swap happened, the bake bones came from the delay bones in Activate, so the
            // loop above already covered them.
            if(meshToBake != currentMesh)
            {
                for(int i = 0; i < bonesToBake.Length; ++i)
                {
                    var bone = bonesToBake[i];
                    if(bone != null && bone.name == "~")
                    {
                        bone.parent = null;
                        Destroy(bone.gameObject);
                    }
                }
            }

            // Only meshes carrying the flag set from Activate are destroyed; the baked pieces and
            // the combined mesh are not.
            if(meshToBake != null && meshToBake.hideFlags == (HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable))
            {
                Object.Destroy(meshToBake);
            }
            if(currentMesh != null && currentMesh.hideFlags == (HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable))
            {
                Object.Destroy(currentMesh);
            }

            Destroy(gameObject);
        }

        protected void Awake()
        {
            // GetComponentsInChildren includes this object's own transform, so the root is in the
            // map as well.
            var bones = GetComponentsInChildren<Transform>();
            _boneNameMap = new Dictionary<string, Transform>(bones.Length);
            for(int i = 0; i < bones.Length; ++i)
            {
                var bone = bones[i];
                _boneNameMap.Add(bone.name, bone);
            }

            _skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

            _minVisibleBakeDistance *= _minVisibleBakeDistance;

            // _layer is static, so only the first instance to wake looks up NearShadows. If that
            // layer does not exist, NameToLayer returns -1, which is stored and never looked up
            // again.
            if (_layer == 0)
            {
                _layer = LayerMask.NameToLayer("NearShadows");
            }
        }

        protected void OnDestroy()
        {
            _boneNameMap = null;
            _skinnedMeshRenderer = null;
        }
    }
}
