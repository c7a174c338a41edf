/*
 * Renders mechs and single equipment items into a RenderTexture inside a temporary capture
 * environment. Each static entry point gets the object from the mech cache, a synchronous factory
 * or an async load callback, applies the skin and any default equipment, and picks the caller's
 * CaptureSetup or the object's own. It then spawns that setup's environment prefab and calls
 * RenderItem on it, which reports the environment's camera and light to the shadow system, adds
 * the outline and renders one frame. Afterwards the object and environment are released and the
 * shadow controller's saved light and camera are restored.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Game.Common;
using Game.LOD;
using Game.Core;
using Game.Mail;
using Game.PostEffects;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Scripts.Utils;
using BattleMechs.Client.Message;


namespace GameUI
{
    /// <summary>
    /// A prefab holding its own camera, light and a root with the renderPos anchor; an instance is
    /// created from CaptureSetup.environment for each render and destroyed afterwards.
    /// </summary>
    public class CaptureEnvironment : MonoBehaviour
    {
        /// <summary>
        /// Searched for a child named renderPos; if it has none, the target keeps its own position.
        /// </summary>
        public Transform root;
        public Camera cam;
        public Light light;

        /// <summary>
        /// Every renderer of the captured object is moved to this layer before rendering.
        /// </summary>
        private const string LayerNameForRenders = "Offscreen";

        /// <summary>
        /// Renders the mech described by mechFullInfo using an instance from MechsInstancesCache;
        /// the instance is handed back to the cache, not destroyed, once the frame is rendered.
        /// </summary>
        public static void RenderMech(MechFullInfo mechFullInfo, List<SlotsKeyValuePair> defaultEquipmentIds, RenderTexture destination, Color backgroundColor, CaptureSetup captureOverride = null, bool disableShadows = false)
        {
            Game.Common.IHasRoot mech = MechsInstancesCache.instance.GetMechInstance(mechFullInfo);

            ISkinnable skinnableInterface = Iface.FindIface<ISkinnable>(mech);
            string oldSkinId = mechFullInfo.SkinId;
            // The skin is set on the mech's ISkinnable and, through SetupSkinId, on every
            // equipment already mounted; newly mounted default equipment gets it in
            // DefaultEquipment.
            skinnableInterface.SkinId = mechFullInfo.SkinId;

            SetupSkinId(mech, mechFullInfo.SkinId);

            // The shadow controller's light and camera are saved here and restored as the last
            // step, after RenderItem has pointed shadows at the capture camera and light.
            var savedShadowsParams = ApplicationContext.ShadowsController.SaveCurrentLightAndCamera();
            
            DefaultEquipment(mech, defaultEquipmentIds, oldSkinId);

            var renderSetupHolder = Iface.FindIface<ICapture3DView>(mech);
            // A non-null captureOverride replaces the mech's own capture setup.
            CaptureSetup renderSetup = captureOverride == null ? renderSetupHolder.Get3DCaptureSetup() : captureOverride;

            // The environment is spawned 5000 units above the world origin for the duration of
            // this render.
            var trickBox = Object.Instantiate(renderSetup.environment, Vector3.up * 5000, Quaternion.identity);
            var hasGameobject = Iface.FindIface<IHasGameobject>(mech);
            trickBox.RenderItem(hasGameobject.Gameobject, destination, backgroundColor, renderSetup, disableShadows);
            MechsInstancesCache.instance.DisposeMechInstance(mech);
            // Object.Destroy is deferred to the end of the frame, unlike the DestroyImmediate used
            // by the other entry points.
            Object.Destroy(trickBox.gameObject);
            
            ApplicationContext.ShadowsController.RestoreSavedLightAndCamera(savedShadowsParams);
        }

        /// <summary>
        /// Returns as soon as loading has started; the render, the cleanup and onFinish all run
        /// later in the OnLoaded handler, so destination is only filled once onFinish fires.
        /// Default equipment goes to the factory here instead of through DefaultEquipment.
        /// </summary>
        public static void RenderMechByIdAsync(string complexMechId, string skinId, List<SlotsKeyValuePair> defaultEquipmentIds, RenderTexture destination, Color backgroundColor, Action onFinish, CaptureSetup captureOverride = null, bool disableShadows = false)
        {
            Action<Game.Common.IHasRoot> onFinishMechSpawning = delegate(Game.Common.IHasRoot resourceWithRoot)
            {
                SetupSkinId(resourceWithRoot, skinId);
                var renderSetupHolder = Iface.FindIface<ICapture3DView>(resourceWithRoot);
                CaptureSetup renderSetup = captureOverride == null ? renderSetupHolder.Get3DCaptureSetup() : captureOverride;
                // Unlike RenderMech, this saves the shadow state only after the mech has loaded.
                var savedShadowsParams = ApplicationContext.ShadowsController.SaveCurrentLightAndCamera();
                var hasGameobject = Iface.FindIface<IHasGameobject>(resourceWithRoot);
                var trickBox = Object.Instantiate(renderSetup.environment, Vector3.up * 5000, Quaternion.identity);
                trickBox.RenderItem(hasGameobject.Gameobject, destination, backgroundColor, renderSetup, disableShadows);
                hasGameobject.Gameobject.SetActive(false);
                ApplicationContext.ShadowsController.RestoreSavedLightAndCamera(savedShadowsParams);
                // The freshly spawned mech is destroyed immediately, not returned to a cache.
                Object.DestroyImmediate(hasGameobject.Gameobject);
                Object.DestroyImmediate(trickBox.gameObject);
                onFinish.SafeInvoke();
            };
            var mechResourceHolder = HangarMechFactory.SpawnMechAsync(complexMechId, skinId, defaultEquipmentIds);
            mechResourceHolder.OnLoaded += onFinishMechSpawning;
        }

        /// <summary>
        /// Synchronous variant for a mech type id: spawns a new mech, applies the skin and default
        /// equipment, renders, and destroys both the mech and the environment before returning.
        /// </summary>
        public static void RenderMechById(string mechType, string skinId, List<SlotsKeyValuePair> defaultEquipmentIds, RenderTexture destination, Color backgroundColor, CaptureSetup captureOverride = null, bool disableShadows = false)
        {
            // Here the shadow state is saved before the mech is spawned.
            var savedShadowsParams = ApplicationContext.ShadowsController.SaveCurrentLightAndCamera();
            Game.Common.IHasRoot mech = HangarMechFactory.SpawnMech(mechType) as Game.Common.IHasRoot;

            ISkinnable skinnableInterface = Iface.FindIface<ISkinnable>(mech);
            skinnableInterface.SkinId = skinId;

            SetupSkinId(mech, skinId);

            DefaultEquipment(mech, defaultEquipmentIds, skinId);

            var renderSetupHolder = Iface.FindIface<ICapture3DView>(mech);
            // The ?? operator gives the same result as the explicit null checks in the other entry
            // points.
            CaptureSetup renderSetup = captureOverride ?? renderSetupHolder.Get3DCaptureSetup();

            var trickBox = Object.Instantiate(renderSetup.environment, Vector3.up * 5000, Quaternion.identity);
            var hasGameobject = Iface.FindIface<IHasGameobject>(mech);
            trickBox.RenderItem(hasGameobject.Gameobject, destination, backgroundColor, renderSetup, disableShadows);
            hasGameobject.Gameobject.SetActive(false);
            ApplicationContext.ShadowsController.RestoreSavedLightAndCamera(savedShadowsParams);
            Object.DestroyImmediate(hasGameobject.Gameobject);
            Object.DestroyImmediate(trickBox.gameObject);
        }

        /// <summary>
        /// Mounts fresh equipment from defaultEquipmentsIds into the mech's slots, each with the
        /// given skin; nothing happens for a null or empty list, or when the mech exposes no slot
        /// collection.
        /// </summary>
        private static void DefaultEquipment(Game.Common.IHasRoot mech, List<SlotsKeyValuePair> defaultEquipmentsIds, string skinId)
        {
            var root = mech;
            if (defaultEquipmentsIds == null || defaultEquipmentsIds.Count == 0)
            {
                return;
            }
            var collection = Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(root);
            if (collection == null)
            {
                return;
            }
            foreach(SlotsKeyValuePair pair in defaultEquipmentsIds)
            {
                // Skips entries with no type id or with a slot index past the end; with 4 slots,
                // key 4 is skipped and key 3 is used.
                if (String.IsNullOrEmpty(pair.value.typeId) || pair.key >= collection.count ) 
                    continue;
                var equip = ResourceUtils.MakeEquipment(pair.value.typeId);
                equip.skinId = skinId;
                // Whatever Mount returns is destroyed at once when it is non-null.
                equip = collection[pair.key].Mount(equip);
                if (equip != null)
                {
                    Object.DestroyImmediate(equip.root.gameObject);
                }
            }
        }

        /// <summary>
        /// Async equipment render: EquipmentFactory.MakeEquipmentAsync creates the equipment, and
        /// the completion callback renders it, destroys it and calls onFinish.
        /// </summary>
        public static void RenderEquipAsync(string equipTypeId, RenderTexture destination, Color backgroundColor, Action onFinish, CaptureSetup captureSetupOverride = null, bool disableShadows = false)
        {
           
            Action<Game.Equipment.IEquipment> onFinishEquipSpawning = delegate(Game.Equipment.IEquipment equip)
            {
                // The loaded equipment is used as a MechEquipment for its capture setup and its
                // game object.
                var equipment = equip as MechEquipment;
                var renderSetup = captureSetupOverride == null ? equipment.Get3DCaptureSetup() : captureSetupOverride;
                var savedShadowsParams = ApplicationContext.ShadowsController.SaveCurrentLightAndCamera();
                var trickBox = Object.Instantiate(renderSetup.environment, Vector3.up * 5000, Quaternion.identity);
                trickBox.RenderItem(equipment.gameObject, destination, backgroundColor, renderSetup, disableShadows);
                // Both branches destroy the equipment and the environment immediately; in play
                // mode the equipment is deactivated first.
                if (Application.isPlaying)
                {
                    equipment.gameObject.SetActive(false);
                    Object.DestroyImmediate(equipment.gameObject);
                    Object.DestroyImmediate(trickBox.gameObject);
                }
                else
                {
                    Object.DestroyImmediate(equipment.gameObject);
                    Object.DestroyImmediate(trickBox.gameObject);
                }
                ApplicationContext.ShadowsController.RestoreSavedLightAndCamera(savedShadowsParams);
                onFinish.SafeInvoke();
            };

            // The holder is passed to the factory for the load and is released only after the
            // render callback has run.
            var mechHolder = new MechResourceHolder(equipTypeId);
            EquipmentFactory.MakeEquipmentAsync(equipTypeId, mechHolder, delegate(Game.Equipment.IEquipment equip)
                                                                         {
                                                                             onFinishEquipSpawning(equip);
                                                                             // Завершаем загрузку ресурсов механа.
                                                                             mechHolder.Release();
                                                                         });
        }

        /// <summary>
        /// Synchronous counterpart of RenderEquipAsync, with the same render and cleanup order,
        /// finishing before it returns.
        /// </summary>
        public static void RenderEquip(string equipTypeId, RenderTexture destination, Color backgroundColor, CaptureSetup captureSetupOverride = null, bool disableShadows = false)
        {
            var equipment = ResourceUtils.MakeEquipment(equipTypeId) as MechEquipment;
            var savedShadowsParams = ApplicationContext.ShadowsController.SaveCurrentLightAndCamera();
            var renderSetup = captureSetupOverride == null ? equipment.Get3DCaptureSetup() : captureSetupOverride;
            var trickBox = Object.Instantiate(renderSetup.environment, Vector3.up * 5000, Quaternion.identity);
            trickBox.RenderItem(equipment.gameObject, destination, backgroundColor, renderSetup, disableShadows);
            if (Application.isPlaying)
            {
                equipment.gameObject.SetActive(false);
                Object.DestroyImmediate(equipment.gameObject);
                Object.DestroyImmediate(trickBox.gameObject);
            }
            else
            {
                Object.DestroyImmediate(equipment.gameObject);
                Object.DestroyImmediate(trickBox.gameObject);
            }
            ApplicationContext.ShadowsController.RestoreSavedLightAndCamera(savedShadowsParams);
        }

        /// <summary>
        /// Runs on the freshly spawned environment instance; it prepares the shadow setting, the
        /// shadow system's camera and light, and the outline material, then delegates to Render.
        /// </summary>
        private void RenderItem(GameObject target, RenderTexture destination, Color backgroundColor, CaptureSetup captureSetup, bool disableShadows = false)
        {
            ShadowsProperties shadowSettings = ApplicationContext.QualityService.GetQualityProperties<ShadowsProperties>();
            bool shadowSetEnabled = shadowSettings.enabled;

            // Shadows are switched off only when the caller asked for it and they were on; the
            // saved value is written back after rendering.
            if (disableShadows && shadowSetEnabled)
            {
                shadowSettings.enabled = false;
            }
            
            // Immediate-notification messages tell the shadow system to use this environment's
            // camera, and then its light, before anything is rendered.
            MailMessenger.AddMessageToInbox(new ShadowsParamsUpdated(cam, null, ShadowsParamsUpdated.ParamUpdated.CameraUpdated, MailMessage.StorageType.IMMEDIATE_NOTIFICATION));
            MailMessenger.AddMessageToInbox(new ShadowsParamsUpdated(null, light, ShadowsParamsUpdated.ParamUpdated.LightUpdated, MailMessage.StorageType.IMMEDIATE_NOTIFICATION));

            // new Material(source) makes a copy, so the SetFloat calls in Render change only this
            // capture's outline material, not the asset referenced by CaptureSetup.
            Material material = new Material(captureSetup.outlineMaterial);
            EnableOutline(target, material);
            Render(target, destination, backgroundColor, captureSetup, material);


            shadowSettings.enabled = shadowSetEnabled;
        }

        /// <summary>
        /// Performs the capture with realtime shadow rendering and blur switched off; afterwards
        /// both are set back to the renderer's previous realtime flag.
        /// </summary>
        private void Render(GameObject target, RenderTexture destination, Color backgroundColor, CaptureSetup captureSetup, Material material)
        {
            ShadowsRenderer shadowRenderer = FindObjectOfType<ShadowsRenderer>();
            ShadowsBlur shadowBlur = FindObjectOfType<ShadowsBlur>();
            bool isShadowsRealtime = shadowRenderer.GetRealtime();
            shadowRenderer.SetRealtime(false);
            shadowBlur.SetRealtime(false);
            // Only renderers under target are moved to the Offscreen layer, and they are not moved
            // back afterwards.
            var renderers = target.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].gameObject.layer = LayerMask.NameToLayer(LayerNameForRenders);
            }
            light.color = captureSetup.lightColor;
            light.intensity = captureSetup.lightIntensity;
            cam.targetTexture = destination;
            // The target is parented at renderPos before the camera is placed, because the camera
            // position is taken from the target's bounds at their new location.
            AttachItemToMechPos(target.gameObject, captureSetup);
            // The camera sits camOffset back along its own forward vector from the bounds centre,
            // then shifted by minus positionOffset; for example, centre (0,2,0), forward (0,0,1),
            // camOffset 5 and positionOffset (0,0.5,0) give (0,1.5,-5).
            cam.transform.position = target.transform.GetBounds().center - cam.transform.forward * captureSetup.camOffset - captureSetup.positionOffset;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = backgroundColor;
            // The aspect follows the destination texture; for example, 512x256 gives 2.
            cam.aspect = (float) destination.width / destination.height;
            material.SetFloat("_NormalOffsetScale", captureSetup.outlineOffset);
            material.SetFloat("_OutlineTransparency", captureSetup.outlineTransparency);
            // Camera.Render draws one frame into targetTexture right away; clearing targetTexture
            // afterwards stops the camera from writing into destination.
            cam.Render();
            cam.targetTexture = null;
            shadowRenderer.SetRealtime(isShadowsRealtime);
            shadowBlur.SetRealtime(isShadowsRealtime);
        }


        /// <summary>
        /// Sets skinId on the equipment of every slot; empty slots are skipped.
        /// </summary>
        private static void SetupSkinId(Game.Common.IHasRoot mech, string skinId)
        {
            var collection = Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(mech);
            for (int i = 0; i < collection.count; ++i)
            {
                if (collection[i].equipment != null)
                {
                    collection[i].equipment.skinId = skinId;
                }
            }
        }

        /// <summary>
        /// Appends outlineMaterial as an extra material on every SkinnedMeshRenderer and
        /// MeshRenderer under item; does nothing when outlineMaterial is null.
        /// </summary>
        private static void EnableOutline(GameObject item, Material outlineMaterial)
        {
            if (outlineMaterial != null)
            {
                SkinnedMeshRenderer[] skinnedMeshRendererses = item.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < skinnedMeshRendererses.Length; i++)
                {
                    // sharedMaterials returns an array, so it is copied into a list, extended and
                    // assigned back as a whole.
                    List<Material> materialsList = new List<Material>(skinnedMeshRendererses[i].sharedMaterials);
                    materialsList.Add(outlineMaterial);
                    skinnedMeshRendererses[i].sharedMaterials = materialsList.ToArray();
                }
                MeshRenderer[] meshRenderers = item.transform.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    List<Material> materialsList = new List<Material>(meshRenderers[i].sharedMaterials);
                    materialsList.Add(outlineMaterial);
                    meshRenderers[i].sharedMaterials = materialsList.ToArray();
                }
            }
        }

        /// <summary>
        /// Uses the fixed anchor name renderPos and the setup's Y rotation.
        /// </summary>
        private void AttachItemToMechPos(GameObject item, CaptureSetup captureSetup)
        {
            AttachItemToRenderPos(item, "renderPos", captureSetup.rotationY);
        }

        private void AttachItemToRenderPos(GameObject item, string posName, float yRotation)
        {
            // Without a renderPos child under root, the item is left where it is.
            Transform pos = root.Find(posName);
            if (!pos)
            {
                return;
            }

            Transform itemTransform = item.transform;
            // Parenting with worldPositionStays false, then zero local position, a rotation of
            // yRotation degrees about the up axis and unit scale, places the item exactly on the
            // anchor.
            itemTransform.SetParent(pos, false);
            itemTransform.localPosition = Vector3.zero;
            itemTransform.localRotation = Quaternion.AngleAxis(yRotation, Vector3.up);
            itemTransform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Per-item capture parameters, either supplied by the captured object through
    /// Get3DCaptureSetup or passed in as an override.
    /// </summary>
    [System.Serializable]
    public class CaptureSetup
    {
        [SerializeField] public Material outlineMaterial;
        
        /// <summary>
        /// The environment prefab instantiated for each render.
        /// </summary>
        [SerializeField] public CaptureEnvironment environment;
        /// <summary>
        /// The distance the camera is pulled back along its forward vector from the target's bounds
        /// centre.
        /// </summary>
        [SerializeField] public float camOffset;
        /// <summary>
        /// Subtracted from the camera position after camOffset is applied.
        /// </summary>
        [SerializeField] public Vector3 positionOffset;
        /// <summary>
        /// Degrees about the up axis applied to the item at renderPos.
        /// </summary>
        [SerializeField] public float rotationY;
        /// <summary>
        /// Written to the outline material's _NormalOffsetScale property; outlineTransparency goes
        /// to _OutlineTransparency.
        /// </summary>
        [SerializeField] public float outlineOffset;
        [SerializeField] public float outlineTransparency;
        [SerializeField] public Color lightColor;
        [SerializeField] public float lightIntensity;
        [SerializeField] public Color shadowColor;

    }
}
