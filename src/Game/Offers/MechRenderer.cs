/*
 * Renders a mech with its skin and default equipment into a render texture over a solid background
 * color, supplying the cache key and the drawing step that ObjectRenderer needs.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Game.Core;
using GameUI;
using Scripts.Utils;
using UnityEngine;

namespace Game.Offers
{
    public class MechRenderer : ObjectRenderer
    {
        private readonly int _level;
        private readonly int _rank;
        private readonly string _mechTypeId;
        private readonly string _skinId;
        private readonly List<SlotsKeyValuePair> _defaultEquipIds;
        private readonly Color _backgroundColor;

        public MechRenderer(int w, int h, string mechTypeId, int level, int rank, string skinId, List<SlotsKeyValuePair> defaultEquipIds, Color backgroundColor) : base(w, h)
        {
            _level = level;
            _rank = rank;
            _mechTypeId = mechTypeId;
            _skinId = skinId;
            _defaultEquipIds = defaultEquipIds;
            _backgroundColor = backgroundColor;
        }

        protected override string CalculateImageHashKey()
        {
            // The background color is appended to the mech hash, so the same mech drawn over
            // different colors gets separate cache entries.
            return MechHashUtils.GetMechHash(_mechTypeId, _level, _rank, _skinId, _defaultEquipIds) + _backgroundColor;
        }

        protected override void RenderTo(RenderTexture renderTexture, System.Action onFinish)
        {
            // Drawing is synchronous here, so the finish callback runs right after it; level and
            // rank feed only the cache key, not this call.
            CaptureEnvironment.RenderMechById(_mechTypeId, _skinId, _defaultEquipIds, renderTexture, _backgroundColor, null, false);
            onFinish.SafeInvoke();
        }
    }
}
