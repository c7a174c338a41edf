/*
 * Replaces the mech renderer's drawing step. RenderTo passes the mech type, skin, default
 * equipment and background colour, together with the render texture and onFinish, to
 * CaptureEnvironment.RenderMechByIdAsync, and the base class keeps the rest of the rendering flow.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using GameUI;
using UnityEngine;

namespace Game.Offers
{
    /// <summary>
    /// Renders a mech's picture once its resources have loaded; the cache key is the mech
    /// renderer's.
    /// </summary>
    public class AnyncMechRenderer : MechRenderer
    {
        private readonly string _mechTypeId;
        private readonly string _skinId;
        private readonly List<SlotsKeyValuePair> _defaultEquipIds;
        private readonly Color _backgroundColor;

        /// <summary>
        /// Level and rank go only to the base constructor; the other values are also kept here
        /// because RenderTo needs them.
        /// </summary>
        public AnyncMechRenderer(int w, int h, string mechTypeId, int level, int rank, string skinId, List<SlotsKeyValuePair> defaultEquipIds, Color backgroundColor)
            : base(w, h, mechTypeId, level, rank, skinId, defaultEquipIds, backgroundColor)
        {
            _mechTypeId = mechTypeId;
            _skinId = skinId;
            _defaultEquipIds = defaultEquipIds;
            _backgroundColor = backgroundColor;
        }

        protected override void RenderTo(RenderTexture renderTexture, System.Action onFinish)
        {
            // onFinish is passed straight through and is not called here.
            CaptureEnvironment.RenderMechByIdAsync(_mechTypeId, _skinId, _defaultEquipIds, renderTexture, _backgroundColor, onFinish);
        }
    }
}
