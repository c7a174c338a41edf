/*
 * Draws an equipment's picture into a render texture for ObjectRenderer. EquipRenderer renders it
 * straight away through CaptureEnvironment.RenderEquip and then signals the finish callback.
 * AsyncEquipRenderer overrides only RenderTo and hands the callback to RenderEquipAsync. Both
 * cache under the same key, built from the type id and the background colour.
 */
using GameUI;
using Scripts.Utils;
using UnityEngine;

namespace Game.Offers
{
    /// <summary>
    /// Renders an equipment's picture at once.
    /// </summary>
    public class EquipRenderer : ObjectRenderer
    {
        private readonly string _equipTypeId;
        private readonly Color _backgroundColor;

        public EquipRenderer(int w, int h, string equipTypeId, Color backgroundColor) : base(w, h)
        {
            _equipTypeId = equipTypeId;
            _backgroundColor = backgroundColor;
        }

        /// <summary>
        /// The concatenation appends the colour's text form, so one equipment on two backgrounds
        /// yields two distinct keys.
        /// </summary>
        protected override string CalculateImageHashKey()
        {
            // The background colour is part of the key, as for mechs.
            return _equipTypeId + _backgroundColor;
        }

        protected override void RenderTo(RenderTexture renderTexture, System.Action onFinish)
        {
            CaptureEnvironment.RenderEquip(_equipTypeId, renderTexture, _backgroundColor);
            onFinish.SafeInvoke();
        }
    }

    /// <summary>
    /// Renders an equipment's picture once its resources have loaded.
    /// </summary>
    public class AsyncEquipRenderer : EquipRenderer
    {
        private readonly string _equipTypeId;
        private readonly Color _backgroundColor;

        public AsyncEquipRenderer(int w, int h, string equipTypeId, Color backgroundColor) : base(w, h, equipTypeId, backgroundColor)
        {
            _equipTypeId = equipTypeId;
            _backgroundColor = backgroundColor;
        }

        protected override void RenderTo(RenderTexture renderTexture, System.Action onFinish)
        {
            // onFinish is handed on rather than called here, so RenderEquipAsync signals
            // completion, not this method.
            CaptureEnvironment.RenderEquipAsync(_equipTypeId, renderTexture, _backgroundColor, onFinish);
        }
    }
}
