/*
 * Produces a texture picture of a single equipment item, of a mech with its equipment, or of a
 * mech described by a view message, for a subclass to display. The public Render and
 * DeferredRender methods write what to draw into a shared set of state fields. They then either
 * call TryToGetCacheOrRender at once or hand this object to the render service.
 * TryToGetCacheOrRender builds a cache key from that state and the background color, and it either
 * delivers a cached texture or renders into the owned RenderTexture and saves it. Either way
 * OnRenderComplete records the texture, sets Complete and raises postRender, which Wait and
 * subclasses depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using GameUI;
using UnityEngine;
using Scripts.Utils;
using Game.Core;
using Game.Core.Balance;
using Object = UnityEngine.Object;
using Type = System.Type;

public abstract class EquipmentRendererBase : MonoBehaviour
{
    /// <summary>
    /// Owned render target; it is reused while its size matches and destroyed whenever a cached or
    /// external texture replaces it.
    /// </summary>
    protected RenderTexture _rt;
    
    /// <summary>
    /// Clear color passed to the capture calls and appended to every cache key, so the same item
    /// over two backgrounds is cached as two entries.
    /// </summary>
    public Color backgroundColor = new Color(0, 0, 0, 0);

    public RenderTexture renderTexture
    {
        get
        {
            return _rt;
        }
    }

    /// <summary>
    /// Derives the skin part of the mech cache key by parsing the type id out of the full id and
    /// stripping it, plus one separator character, from the front of the skin id. For example, a
    /// parsed type id "scout" with skin id "scout_red" gives "red", while "heavy_red" or an empty
    /// argument gives an empty string.
    /// </summary>
    private string GetShortSkinId(string skinId, string id)
    {
        if (skinId.IsNullOrEmpty() || id.IsNullOrEmpty())
        {
            return string.Empty;
        }
        string skinPrefix = skinId;

        Game.Core.Balance.ServerBalanceService.ParseComplexId(id, out string typeId, out int level, out int rank);

        if (!skinPrefix.StartsWith(typeId) || skinPrefix.Length <= typeId.Length)
        {
            return string.Empty;
        }

        // At least one character follows the type id here, since a skin id no longer than the type
        // id was rejected above.
        return skinPrefix.Substring(typeId.Length + 1);
    }

    /// <summary>
    /// Raised from OnRenderComplete on every delivery, including the null delivery made by Disable.
    /// </summary>
    public event Action postRender;

    /// <summary>
    /// Destroys both the delivered texture and the owned target and clears both fields; used on
    /// destruction and by Disable.
    /// </summary>
    private void ClearTextures()
    {
        if (_suppliedTexture != null)
        {
            Destroy(_suppliedTexture);
            _suppliedTexture = null;
        }

        if (_rt != null)
        {
            Destroy(_rt);
            _rt = null;
        }
    }

    protected void OnDestroy()
    {
        ClearTextures();
    }

    #region internal machinery
    /// <summary>
    /// Selects which state fields Render and the cache key read: the equipment class id, the mech
    /// info with its equipment list, or the view message.
    /// </summary>
    public enum RenderType
    {
        Equip = 0,
        MechView = 1,
        EquipedMech = 2
    }

    private RenderType _eqtype;
    private string _eqclassId;
    private MechFullInfo _mechInfo;
    private MechViewMessage _mechViewMessage;
    private List<SlotsKeyValuePair> _equipment;

    /// <summary>
    /// Set by OnRenderComplete; the MechDataWrapper overload resets it to false before deferring,
    /// so Wait blocks until that render is delivered.
    /// </summary>
    private bool _complete;
    public bool Complete
    {
        get { return _complete; }
        set { _complete = value; }
    }

    /// <summary>
    /// Drops all textures, then reports completion with a null texture so listeners and Wait are
    /// released, and finally withdraws this renderer from the render service.
    /// </summary>
    public void Disable()
    {
        ClearTextures();
        OnRenderComplete(null);
        ApplicationContext.RenderService.Cancel(this);
    }

    /// <summary>
    /// Sets the same state as RenderMechWithDefaultEquip but hands this renderer to the render
    /// service instead of rendering now; these fields are what TryToGetCacheOrRender and Render
    /// read.
    /// </summary>
    public void DeferredRenderMechWithDefaultEquip(MechFullInfo info)
    {
        _eqtype = RenderType.EquipedMech;

        _eqclassId = null;
        _mechInfo = info;
        _mechViewMessage = null;
        _equipment = info.DefaultEquipmentAsSlotsKeyValuePair;

        ApplicationContext.RenderService.DefferedRender(this);
    }

    public void DeferredRenderEquipment(string classId)
    {
        _eqtype = RenderType.Equip;
        _eqclassId = classId;
        _mechInfo = null;
        _mechViewMessage = null;
        _equipment = null;

        ApplicationContext.RenderService.DefferedRender(this);
    }

    public void RenderEquipment(string classId)
    {
        _eqtype = RenderType.Equip;
        _eqclassId = classId;
        _mechInfo = null;
        _mechViewMessage = null;
        _equipment = null;

        TryToGetCacheOrRender();
    }

    /// <summary>
    /// Uses the mounted equipment, whereas RenderMechWithDefaultEquip takes the default equipment
    /// of the same info.
    /// </summary>
    public void RenderMech(MechFullInfo info)
    {
        _eqtype = RenderType.EquipedMech;
        _eqclassId = null;
        _mechInfo = info;
        _mechViewMessage = null;
        _equipment = info.MountedEquipmentAsSlotsKeyValuePair;

        TryToGetCacheOrRender();
    }

    public void DeferredRenderMech(MechFullInfo info)
    {
        _eqtype = RenderType.EquipedMech;
        _eqclassId = null;
        _mechInfo = info;
        _mechViewMessage = null;
        _equipment = info.MountedEquipmentAsSlotsKeyValuePair;

        ApplicationContext.RenderService.DefferedRender(this);
    }

    public void RenderMechWithDefaultEquip(MechFullInfo info)
    {
        _eqtype = RenderType.EquipedMech;
        _eqclassId = null;
        _mechInfo = info;
        _mechViewMessage = null;
        _equipment = info.DefaultEquipmentAsSlotsKeyValuePair;

        TryToGetCacheOrRender();
    }

    /// <summary>
    /// Builds an equipment list keyed by array position, so ids ["a", "b"] become pairs with keys 0
    /// and 1; an empty array gives an empty list.
    /// </summary>
    public void RenderMech(string classId, string skinId, string[] equipmentIds)
    {
        List<SlotsKeyValuePair> result = new List<SlotsKeyValuePair>();

        for (int i = 0; i < equipmentIds.Length; i++)
        {
            string equipmentId = equipmentIds[i];
            IdWithType messageItem = IdWithType.getMessage(string.Empty, equipmentId, i, string.Empty);
            result.Add(new SlotsKeyValuePair() { key = i, value = messageItem });
        }

        RenderMech(classId, skinId, result);
    }

    public void RenderMech(string classId, string skinId, List<SlotsKeyValuePair> equipmentIds)
    {
        _eqtype = RenderType.EquipedMech;
        _eqclassId = null;
        _mechInfo = new MechFullInfo(classId, 1, 1, skinId);
        _mechViewMessage = null;
        _equipment = equipmentIds;

        TryToGetCacheOrRender();
    }

    public void RenderMechView(MechViewMessage info)
    {
        _eqtype = RenderType.MechView;
        _eqclassId = null;
        _mechInfo = null;
        _mechViewMessage = info;
        _equipment = null;

        TryToGetCacheOrRender();
    }

    /// <summary>
    /// Packs the values into an IdWithType and attaches an analytic bundle only when the source is
    /// non-empty.
    /// </summary>
    public static IdWithType getMessage(string id, string type, int level, int rank, string source)
    {
        IdWithType ret = new IdWithType { id = id, typeId = type, level = level, rank = rank };
        if (!string.IsNullOrEmpty(source))
        {
            ret.analyticBundle = new AnalyticBundle(source);
        }
        return ret;
    }

    /// <summary>
    /// Looks up the cache first with the wrapper's hash plus the background color; on a hit that
    /// texture is delivered and the render service is not used.
    /// </summary>
    public void RenderMech(MechDataWrapper wrapper)
    {
        GetRenderRect(out int w, out int h);
        var cachedRender = ApplicationContext.RenderImageCacheService.GetRenderFromCache($"{wrapper.GetHash()}{backgroundColor}", w, h);

        if (cachedRender != null)
        {
            SupplyExternalData(cachedRender);
            return;
        }

        _eqtype = RenderType.EquipedMech;
        _mechInfo = new MechFullInfo(wrapper.Id, wrapper.Level, wrapper.Rank, wrapper.SkinId);
        _eqclassId = null;
        _mechViewMessage = null;
        _equipment = wrapper.Equipment;
        // Reset so Complete and Wait report unfinished until the deferred render is delivered.
        _complete = false;

        ApplicationContext.RenderService.DefferedRender(this);
    }

    public void DeferredRenderMechView(MechViewMessage info)
    {
        _eqtype = RenderType.MechView;
        _eqclassId = null;
        _mechInfo = null;
        _mechViewMessage = info;
        _equipment = null;

        ApplicationContext.RenderService.DefferedRender(this);
    }

    /// <summary>
    /// Sizes the target, draws into it by render type, then delivers it; an unknown type throws
    /// before delivery, leaving Complete unchanged.
    /// </summary>
    private void Render(int width, int height)
    {
        PrepareRenderTexture(width, height);

        switch (_eqtype)
        {
            case RenderType.MechView:
                {
                    MenuContext.ProfileService.PicMech(_rt, _mechViewMessage);
                    break;
                }
            case RenderType.EquipedMech:
                {
                    GameUI.CaptureEnvironment.RenderMechById(_mechInfo.TypeId, _mechInfo.SkinId, _equipment, _rt, backgroundColor);
                    break;
                }
            case RenderType.Equip:
                {
                    GameUI.CaptureEnvironment.RenderEquip(_eqclassId, _rt, backgroundColor);
                    break;
                }
            default:
                {
                    throw new NotImplementedException("Unimplemented render type");
                }
        }

        OnRenderComplete(_rt);
    }

    /// <summary>
    /// Returns true when a cached texture was delivered, which also destroys the owned target, and
    /// false after a fresh render, which is then stored under the same key.
    /// </summary>
    public bool TryToGetCacheOrRender()
    {
        // The previous supplied texture is destroyed, unless it is the own render target, but the
        // field is not cleared; it is overwritten by OnRenderComplete on both paths below.
        if (_suppliedTexture != null && _suppliedTexture != _rt)
        {
            Destroy(_suppliedTexture);
        }

        GetRenderRect(out int width, out int height);

        string hash = null;

        switch (_eqtype)
        {
            case RenderType.MechView:
                {
                    hash = $"{MechHashUtils.GetMechHash(_mechViewMessage.typeId, _mechViewMessage.level, _mechViewMessage.rank, _mechViewMessage.skin, EquipmentFactory.GetEquipment(_mechViewMessage))}{backgroundColor}";
                    break;
                }
            case RenderType.EquipedMech:
                {
                    // The mech key uses the shortened skin id from GetShortSkinId rather than the
                    // full skin id.
                    hash = $"{MechHashUtils.GetMechHash(_mechInfo.TypeId, _mechInfo.Level, _mechInfo.Rank, GetShortSkinId(_mechInfo.SkinId, _mechInfo.FullTypeId), _equipment)}{backgroundColor}";
                    break;
                }
            case RenderType.Equip:
                {
                    hash = $"{MechHashUtils.GetHash(_eqclassId)}{backgroundColor}";
                    break;
                }
            default:
                {
                    throw new NotImplementedException("Unimplemented render type");
                }
        }

        if (!string.IsNullOrEmpty(hash))
        {
            var cachedRender = ApplicationContext.RenderImageCacheService.GetRenderFromCache(hash, width, height);
            if (cachedRender != null)
            {
                SupplyExternalData(cachedRender);
                return true;
            }
        }

        Render(width, height);

        if (!string.IsNullOrEmpty(hash))
        {
            ApplicationContext.RenderImageCacheService.SaveRenderToCache(hash, _rt);
        }
        return false;
    }

    /// <summary>
    /// Rounds the subclass size up to whole pixels, so 100.2 by 50 becomes 101 by 50.
    /// </summary>
    private void GetRenderRect(out int width, out int height)
    {
        Vector2 size = GetRenderSize();
        width = Mathf.CeilToInt(size.x);
        height = Mathf.CeilToInt(size.y);
    }

    /// <summary>
    /// Keeps the existing target when its size matches; otherwise it is destroyed and a new one
    /// with a 16-bit depth buffer is created, so a 128 by 128 target asked for 128 by 64 is
    /// rebuilt.
    /// </summary>
    private void PrepareRenderTexture(int width, int height)
    {
        if (_rt != null)
        {
            if (_rt.width != width || _rt.height != height)
            {
                Destroy(_rt);
                _rt = null;
            }
        }
        if (_rt == null)
        {
            _rt = new RenderTexture(width, height, 16);
            _rt.Create();
        }
    }
    #endregion

    #region external
    /// <summary>
    /// Size the subclass wants rendered, before rounding; it sets both the target dimensions and
    /// the cache lookup dimensions.
    /// </summary>
    protected abstract Vector2 GetRenderSize();

    /// <summary>
    /// Texture last delivered to listeners: the owned target, a cached or external texture, or null
    /// after Disable.
    /// </summary>
    private Texture _suppliedTexture;

    /// <summary>
    /// Overrides must call this base so the texture is recorded, Complete is set and postRender
    /// fires.
    /// </summary>
    protected virtual void OnRenderComplete(Texture data)
    {
        _suppliedTexture = data;
        _complete = true;
        postRender.SafeInvoke();
    }

    /// <summary>
    /// Delivers a texture obtained elsewhere, such as a cache hit, then destroys the owned target
    /// because it no longer backs the shown image.
    /// </summary>
    public void SupplyExternalData(Texture2D data)
    {
        OnRenderComplete(data);
        if (_rt != null)
        {
            Destroy(_rt);
            _rt = null;
        }
    }

    /// <summary>
    /// Coroutine that ends at once when already complete and otherwise waits frame by frame until
    /// Complete becomes true.
    /// </summary>
    public IEnumerator Wait()
    {
        if (Complete)
        {
            yield break;
        }
        yield return new WaitUntil(() => Complete);
    }

    /// <summary>
    /// Handles a target whose contents were lost by recreating it and redrawing through the cache;
    /// clearing the delivered texture first keeps the destroy step at the start of
    /// TryToGetCacheOrRender from acting on it.
    /// </summary>
    public void CheckSurface()
    {
        if (_rt != null && !_rt.IsCreated())
        {
            _suppliedTexture = null;
            _rt.Create();
            TryToGetCacheOrRender();
        }
    }
    #endregion
}
