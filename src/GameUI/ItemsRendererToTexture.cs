/*
 * Renders weapon or mech models into a square render texture shown on a RawImage. Start creates
 * the texture once and binds it to both the camera and the RawImage. Attaching an item reparents
 * it under a named child of root and resets its local transform. It then moves the camera by a
 * factor taken from the item's bounds and adds the outline material to the item's renderers.
 * DetachItems strips that outline from everything under both render positions, unparents those
 * objects and returns them to the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace GameUI
{
    public class ItemsRendererToTexture : MonoBehaviour
    {
        public Transform root;
        public Camera cam;

        public float maxBBHeight;
        public float maxBBWidth;
        public float maxBBLength;

        public int texSize = 256;
        public RawImage uiTexSprite;

        public Material outlineMaterial;

        [SerializeField]
        private Vector3 _camDefaultPosition;
        /// <summary>
        /// Created on Start and destroyed in OnDestroy; the null check in CreateRT keeps a repeated
        /// call from allocating a second texture.
        /// </summary>
        private RenderTexture _tex;

        private void Start()
        {
            CreateRT();
        }

        private void CreateRT()
        {
            if (_tex == null)
            {
                // A square target of texSize by texSize with a 16-bit depth buffer; the default of
                // 256 gives 256x256.
                _tex = new RenderTexture(texSize, texSize, 16, RenderTextureFormat.ARGB32);
                _tex.Create();

                Rect r = uiTexSprite.rectTransform.rect;
                // The camera aspect follows the RawImage rect rather than the square texture, so a
                // 200x100 image gives an aspect of 2, matching the shape the texture is displayed
                // at.
                cam.aspect = (r.width) / (r.height);
                cam.targetTexture = _tex;
                uiTexSprite.texture = _tex;
            }
        }

        private void OnDestroy()
        {
            if (_tex != null)
            {
                Destroy(_tex);
            }
        }

        /// <summary>
        /// Appends outlineMaterial as an extra slot on each active skinned and plain mesh renderer
        /// on item and its children. Calling this twice adds the material twice, and it does
        /// nothing when outlineMaterial is null.
        /// </summary>
        private void EnableOutline(GameObject item)
        {
            if (outlineMaterial != null)
            {
                SkinnedMeshRenderer[] skinnedMeshRenderers = item.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < skinnedMeshRenderers.Length; i++)
                {
                    List<Material> modifyedMaterials = new List<Material>(skinnedMeshRenderers[i].sharedMaterials);
                    modifyedMaterials.Add(outlineMaterial);
                    skinnedMeshRenderers[i].sharedMaterials = modifyedMaterials.ToArray();
                }

                MeshRenderer[] meshRenderers = item.transform.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    List<Material> modifyedMaterials = new List<Material>(meshRenderers[i].sharedMaterials);
                    modifyedMaterials.Add(outlineMaterial);
                    meshRenderers[i].sharedMaterials = modifyedMaterials.ToArray();
                }
            }
        }

        /// <summary>
        /// List.Remove drops only the first occurrence, so each call undoes exactly one
        /// EnableOutline.
        /// </summary>
        private void DisableOutline(GameObject item)
        {
            if (outlineMaterial != null)
            {
                SkinnedMeshRenderer[] skinnedMeshRenderers = item.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < skinnedMeshRenderers.Length; i++)
                {
                    List<Material> modifyedMaterials = new List<Material>(skinnedMeshRenderers[i].sharedMaterials);
                    modifyedMaterials.Remove(outlineMaterial);
                    skinnedMeshRenderers[i].sharedMaterials = modifyedMaterials.ToArray();
                }

                MeshRenderer[] meshRenderers = item.transform.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    List<Material> modifyedMaterials = new List<Material>(meshRenderers[i].sharedMaterials);
                    modifyedMaterials.Remove(outlineMaterial);
                    meshRenderers[i].sharedMaterials = modifyedMaterials.ToArray();
                }
            }
        }

        public void AttachItemToWeaponPos(GameObject item)
        {
            // EnableOutline runs even when the render position is missing and the item was not
            // moved.
            AttachItemToRenderPos(item, "weaponRenderPos");
            EnableOutline(item);
        }

        public void AttachItemToMechPos(GameObject item)
        {
            AttachItemToRenderPos(item, "mechRenderPos");
            EnableOutline(item);
        }

        /// <summary>
        /// root.Find treats posName as a child path of root. If no child matches, the item keeps
        /// its parent and transform and the camera stays where it is.
        /// </summary>
        public void AttachItemToRenderPos(GameObject item, string posName)
        {
            Transform pos = root.Find(posName);
            if (!pos)
                return;

            Transform itemTransform = item.transform;
            itemTransform.parent = pos;
            itemTransform.localPosition = Vector3.zero;
            itemTransform.localRotation = Quaternion.identity;
            // The identity local transform puts the item exactly on the render position, which the
            // camera placement below relies on.
            itemTransform.localScale = new Vector3(1f, 1f, 1f);

            findCorrectRenderCameraPosition(itemTransform);
        }

        public List<GameObject> DetachItems()
        {
            List<GameObject> output = new List<GameObject>();
            // Each child of both positions has its outline removed and is collected before
            // DetachChildren unparents it.
            RemoveAttachedItems("weaponRenderPos", (t) =>
            {
                DisableOutline(t.gameObject);
                output.Add(t.gameObject);
            });
            RemoveAttachedItems("mechRenderPos", (t) =>
            {
                DisableOutline(t.gameObject);
                output.Add(t.gameObject);
            });

            return output;
        }

        public void RemoveAttachedItems(string posName, System.Action<Transform> onChildDetach)
        {
            Transform pos = root.Find(posName);
            if (pos)
            {
                // The callback runs while the children are still parented, so it must not reparent
                // them, or childCount would shrink and indices would skip.
                for (int i = 0; i < pos.childCount; i++)
                {
                    onChildDetach(pos.GetChild(i));
                }

                // DetachChildren moves every child to the scene root; nothing is destroyed.
                pos.DetachChildren();
            }
        }

        private void findCorrectRenderCameraPosition(Transform itemTransform)
        {
            // Resetting first keeps offsets from earlier attachments from adding up.
            cam.transform.localPosition = _camDefaultPosition;
            Vector3 scaleFactor = ObjectScaleUtils.CheckBoundsToObjectRelation(itemTransform, maxBBHeight, maxBBWidth, maxBBLength);
            // If any axis factor is below 1, the smallest factor wins; otherwise the largest does.
            // For example, (0.5, 2, 1) gives 0.5 and (1.5, 2, 1.2) gives 2.
            float sizeFactor = scaleFactor.x < 1f || scaleFactor.y < 1f || scaleFactor.z < 1f ? Mathf.Min(scaleFactor.x, scaleFactor.y, scaleFactor.z) : Mathf.Max(scaleFactor.x, scaleFactor.y, scaleFactor.z);
            // Below 1, the camera moves back along its forward axis by sizeFactor; otherwise it
            // moves forward. So 0.5 moves it 0.5 units back, and 2 moves it 2 units forward.
            if (sizeFactor < 1f)
            {
                cam.transform.localPosition -= cam.transform.forward * sizeFactor;
            }
            else
            {
                cam.transform.localPosition += cam.transform.forward * sizeFactor;
            }

        }
    }
}
