/*
 * Turns destroyed actors into baked ragdoll corpses, then removes the actor, while keeping only a
 * limited number of corpses alive. The singleton getter first finds an existing manager, otherwise
 * instantiates a prefab from Resources. Awake keeps the first instance and drops later ones. The
 * corpse limit comes from quality properties, applied in Awake and again on each
 * QualityChangedMail. The path is Destruct, then Destroy, then BakeRagdoll. BakeRagdoll registers
 * the corpse in a ring buffer and starts DeactivationCoroutine for the actor.
 */
using System;
using System.Collections;
using Game.Actor;
using Game.Common;
using Game.Core;
using Game.Damage;
using Game.LOD;
using Game.MeshTools;
using Game.ObjectCache;
using Game.ParticleEffects;
using UnityEngine;
using Game.Mail;
using Game.AnimActor;

public class DestructionManager : MonoBehaviour, IMailSubscriber<QualityChangedMail>
{
    private static DestructionManager _instance = null;
    
    CachedObject.Cache _ragdollCache = null;
    GlobalDestructionConfigs _globalDestructionConfigs;
    /// <summary>
    /// Active corpse limit, clamped to _corpsesMaxCount; only slots below it are used.
    /// </summary>
    int _corpsesCurrentMaxCount;

    /// <summary>
    /// Ring buffer allocated at the fixed maximum size so the active limit can change without
    /// reallocating.
    /// </summary>
    GameObject[] _corpses;
    /// <summary>
    /// Minus one means the next corpse goes into slot 0.
    /// </summary>
    int _lastCorpseIndex = -1;
    int _corpsesMaxCount = 72;

    public static DestructionManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DestructionManager)) as DestructionManager;
                if (_instance == null)
                {
                    UnityEngine.Object prefab = Resources.Load("MechDestruction/DestructionManager");
                    if (prefab != null)
                    {
                        UnityEngine.Object managerObject = UnityEngine.Object.Instantiate(prefab);
                        _instance = ((managerObject as GameObject).GetComponent<DestructionManager>());
                        _instance._globalDestructionConfigs = (managerObject as GameObject).GetComponent<GlobalDestructionConfigs>();
                    }
                }

                // Runs on each lazy lookup; SubscribeEvents unsubscribes first, so this and Awake
                // together leave a single subscription.
                _instance.SubscribeEvents();
            }

            return _instance;
        }
    }

    public GlobalDestructionConfigs GlobalConfigs
    {
        get
        {
            return _globalDestructionConfigs;
        }
        set
        {
            _globalDestructionConfigs = value;
        }
    }

    private void SubscribeEvents()
    {
        MailMessenger.Unsubscribe<QualityChangedMail>(this);
        MailMessenger.Subscribe<QualityChangedMail>(this);
    }

    private void UnsubscribeEvents()
    {
        MailMessenger.Unsubscribe<QualityChangedMail>(this);
    }
    
    protected void Awake()
    {
            // A duplicate manager removes only its component, not its GameObject.
            if (_instance != null && _instance != this)
            {
                    Destroy(this);
                    return;
            }
            _instance = this;
            SubscribeEvents();
            // Allocated before Apply, because shrinking the limit writes into this array.
            _corpses = new GameObject[_corpsesMaxCount];

            var qualityProperties = ApplicationContext.QualityService.GetQualityProperties<CommonQualityProperties>();
            Apply(qualityProperties);
    }

    void OnDestroy()
    {
        UnsubscribeEvents();

        // Corpses are destroyed before the array reference is dropped.
        ClearCourpses();
        _corpses = null;
        StopAllCoroutines();

        _ragdollCache = null;

        if (_instance == this)
        {
            _instance = null;
        }
    }

    public void MailReceived(QualityChangedMail mail)
    {
        // Quality properties of other types are ignored.
        var props = mail.props as CommonQualityProperties;
        if (props != null)
        {
            Apply(props);
        }
    }
    
    void Apply(CommonQualityProperties props)
    {
        ChangeCorpsesCurrentMaxCount(props.CorpsesCount);
    }

    public void Destruct(IDamageController damageController, DamageInfo damageInfo, RagdollDestruction destructionSettings)
    {
        var owner = damageController.owner as IActor;
        
        if (owner == null)
        {
            return;
        }

        if (owner.actorState == ActorState.Active)
        {
            // Only active actors are destroyed. Damage whose causer is this same controller is
            // skipped, while a null damageInfo still counts.
            if (damageInfo == null || damageInfo.causer != damageController)
            {
                Destroy(owner, destructionSettings);
            }
        }
    }

    IEnumerator DeactivationCoroutine(IActor actor, float delay = 0)
    {
        // Waits for the end of the frame before touching the actor.
        yield return new WaitForEndOfFrame();
        
        var actorRoot = actor.root;
            
        var actorCachedObject = actorRoot.GetComponent<CachedObject>();

        // Pooled actors are returned to the cache at once, and the delay is not used for them.
        if (actorCachedObject != null)
            actorCachedObject.Deactivate();
        else
        {
            // Other actors are hidden right away and destroyed after the delay plus one frame. The
            // null check covers the root being destroyed elsewhere during the wait.
            actorRoot.gameObject.SetActive (false);
            yield return new WaitForSeconds (delay);

            yield return new WaitForEndOfFrame();

            if (actorRoot != null)
                Destroy(actorRoot.gameObject);
        }
    }

    /// <summary>
    /// Virtual hook; the base version bakes a ragdoll.
    /// </summary>
    protected virtual void Destroy(IActor actor, RagdollDestruction settings)
    {
        BakeRagdoll(actor, settings);
    }

    void BakeRagdoll(IActor actor, RagdollDestruction settings)
    {
            var actorRoot = actor.root;

            BakingSkinnedMesh preparedMesh = null;
            var ragdoll = settings.CreateRagdoll();
            // When no ragdoll is created, no corpse is made, but the actor is still deactivated
            // below.
            if (ragdoll != null)
            {
                preparedMesh = ragdoll.GetComponent<BakingSkinnedMesh>();
                ragdoll.SetActive(true);
            }

            if (preparedMesh != null)
            {
                var combinedMeshCont = Iface.FindIface<CombinedMeshController>(actor);
                if (preparedMesh != null && combinedMeshCont != null)
                {
                    int currentLOD = combinedMeshCont.currentMeshLODIndex;

                    Mesh sMesh = null;
                    Transform[] sBones = combinedMeshCont.GetCombinedMeshAndBones(currentLOD, out sMesh);
                    Mesh tMesh = null;
                    Transform[] tBones = null;
                    Material[] materials = settings.GetMaterial(combinedMeshCont);

                    // Example: current LOD 0 and bake LOD 2 take the target mesh from LOD 2.
                    // Current LOD 3 and bake LOD 2 reuse the LOD 3 mesh and bones.
                    if (currentLOD < settings._bakeLODIndex)
                    {
                            tBones = combinedMeshCont.GetCombinedMeshAndBones(settings._bakeLODIndex, out tMesh);
                    }
                    else
                    {
                            tMesh = sMesh;
                            tBones = sBones;
                    }
                    
                    var corpse = new GameObject();
                    corpse.name = "BakedSkinnedMesh";
                    // The empty container is placed in the ring, which may destroy an older corpse
                    // to make room.
                    RegCourpse(corpse);
                    preparedMesh.Activate(actorRoot, sMesh, sBones, materials, tMesh, tBones, materials, GlobalConfigs.bakeDelay, corpse);
                }
            }
            // The same bakeDelay also sets how long a non-pooled actor lives after being hidden.
            StartCoroutine(DeactivationCoroutine(actor, GlobalConfigs.bakeDelay));
    }

    private void RegCourpse(GameObject newCourpse)
    {
        // With a limit of zero, no corpse is kept.
        if (_corpsesCurrentMaxCount == 0)
        {
            Destroy(newCourpse);
            return;
        }

        // Example: with a limit of 3 the index cycles 0, 1, 2, 0. The fourth corpse destroys and
        // replaces the first.
        _lastCorpseIndex = (_lastCorpseIndex + 1) % _corpsesCurrentMaxCount;

        if (_corpses[_lastCorpseIndex] != null)
        {
            Destroy(_corpses[_lastCorpseIndex]);
        }

        _corpses[_lastCorpseIndex] = newCourpse;
    }

    private void ChangeCorpsesCurrentMaxCount(int newCorpsesCurrentMaxCount)
    {
        int oldCorpsesCurrentMaxCount = _corpsesCurrentMaxCount;

        _corpsesCurrentMaxCount = newCorpsesCurrentMaxCount;
        // Clamped to the array size, so asking for 100 gives 72.
        _corpsesCurrentMaxCount = _corpsesCurrentMaxCount < _corpsesMaxCount ? _corpsesCurrentMaxCount : _corpsesMaxCount;

        if (_corpsesCurrentMaxCount == 0)
        {
            _lastCorpseIndex = -1;
            ClearCourpses();
        }
        else if(oldCorpsesCurrentMaxCount < _corpsesCurrentMaxCount)
        {
            // When the limit grows, for example from 3 to 5, the index becomes 2 so the next
            // corpse fills slot 3.
            _lastCorpseIndex = oldCorpsesCurrentMaxCount - 1;
        }
        else if(oldCorpsesCurrentMaxCount > _corpsesCurrentMaxCount)
        {
            // When the limit shrinks, corpses in slots at or above the new limit are destroyed.
            for(int i = _corpsesCurrentMaxCount; i < oldCorpsesCurrentMaxCount; i++)
            {
                Destroy(_corpses[i]);
                _corpses[i] = null;
            }

            // Example: shrinking from 5 to 3 with index 4 resets it to minus one, so the next
            // corpse goes to slot 0.
            if(_lastCorpseIndex > _corpsesCurrentMaxCount)
            {
                _lastCorpseIndex = -1;
            }
        }
    }

    private void ClearCourpses()
    {
        _lastCorpseIndex = -1;
        if (_corpses == null)
        {
            return;
        }
        // Walks the whole array, not just the active limit, so slots left over from a larger limit
        // are cleared too.
        for (int i = 0; i < _corpsesMaxCount; i++)
        {
            if (_corpses[i] != null)
            {
                Destroy(_corpses[i]);
                _corpses[i] = null;
            }
        }
    }
}
