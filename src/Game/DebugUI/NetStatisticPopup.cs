/*
 * Debug popup that shows network statistics in text labels. SetDataSource moves the handler for
 * the service's OnStatisticUpdatedEvent from the old source to the new one and redraws. After
 * that, each update event calls UpdateContent, which reads the service's Statistic, or
 * default(Statistic) when no source is attached, and formats ping, message counts, traffic totals,
 * speeds, maxima and packet counts. OnEnable and the toggle callback go through UpdateDataSource,
 * and OnDisable detaches the source.
 */
using Game.Core.NetworkSatistic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DebugUI
{
    public class NetStatisticPopup : MonoBehaviour
    {
        #region fields
        [SerializeField] private Text _pingLabel;
        [SerializeField] private Text _incomingMessageCountLabel;
        [SerializeField] private Text _outgoingMessageCountLabel;
        [SerializeField] private Text _incomingTrafficLabel;
        [SerializeField] private Text _outgoingTrafficLabel;
        [SerializeField] private Text _incomingTrafficPerSecondLabel;
        [SerializeField] private Text _outgoingTrafficRerSecondLabel;
        [SerializeField] private Text _maxIncomingTrafficPerSecondLabel;
        [SerializeField] private Text _maxOutgoingTrafficRerSecondLabel;
        [SerializeField] private Text _incomingPacketsCountLabel;
        [SerializeField] private Text _outgoingPacketsCountLabel;
        [SerializeField] private Text _incomingPacketsPerSecondLabel;
        [SerializeField] private Text _outgoingPacketsPerSecondLabel;

        [SerializeField] private Toggle _hangarSourceToggle;
        [SerializeField] private Toggle _battleSourceToggle;

        /// <summary>
        /// Only SetDataSource assigns this field, so the event subscription stays in step with it.
        /// </summary>
        private NetworkStatisticGatheringService  _dataSource;

        #endregion

        #region methods
        public void Close()
        {
            // Destroying the GameObject makes Unity run OnDisable first, which detaches the
            // source.
            Destroy(gameObject);
        }

        public void OnToggleValueChanged()
        {
            UpdateDataSource();
        }

        #region monobehaviour

        private void OnEnable()
        {
            UpdateDataSource();
        }

        private void OnDisable()
        {
            // Removing the handler here means a disabled or destroyed popup is no longer called
            // back by the service.
            SetDataSource(null);
        }
        #endregion

        private void SetDataSource(NetworkStatisticGatheringService dataSource)
        {
            // With the same source passed again, this guard avoids adding OnStatisticUpdated a
            // second time and skips a redundant redraw.
            if (_dataSource != dataSource)
            {
                if (_dataSource != null)
                {
                    // The old source must be unsubscribed before the field is overwritten, or its
                    // handler reference would be lost.
                    _dataSource.OnStatisticUpdatedEvent -= OnStatisticUpdated;
                }

                _dataSource = dataSource;

                if (_dataSource != null)
                {
                    _dataSource.OnStatisticUpdatedEvent += OnStatisticUpdated;
                }

                // Redrawing right after the swap shows the new source's data, or default values
                // for null, without waiting for the next event.
                UpdateContent();
            }
        }

        private void UpdateDataSource()
        {
            SetDataSource(null);
        }

        private void OnStatisticUpdated()
        {
            UpdateContent();
        }

        private void UpdateContent()
        {
            // One variable is shared by every traffic line: C# evaluates arguments left to right,
            // so each Rescale call writes the unit before the same Format call reads it as {1}.
            Statistic.Unit rescaleUnit;
            Statistic data = (_dataSource != null)
                ? _dataSource.Statistic
                : default(Statistic);

            _pingLabel.text = string.Format("ping: {0} ms", data.Ping);

            _incomingMessageCountLabel.text = string.Format("incoming messages: {0}", data.IncomingMessageCount);
            _outgoingMessageCountLabel.text = string.Format("outgoing messages: {0}", data.OutgoingMessageCount);

            // {0:F2} prints the rescaled value with two decimals, followed by the unit that
            // Rescale returned.
            _incomingTrafficLabel.text = string.Format("incoming traffic: {0:F2} {1}", Statistic.Rescale(data.IncomingTraffic, out rescaleUnit), rescaleUnit);
            _outgoingTrafficLabel.text = string.Format("outgoing traffic: {0:F2} {1}", Statistic.Rescale(data.OutgoingTraffic, out rescaleUnit), rescaleUnit);

            _incomingTrafficPerSecondLabel.text = string.Format("incoming traffic speed: {0:F2} {1}/sec", Statistic.Rescale(data.IncomingTrafficPerSecong, out rescaleUnit), rescaleUnit);
            _outgoingTrafficRerSecondLabel.text = string.Format("outgoing traffic speed: {0:F2} {1}/sec", Statistic.Rescale(data.OutgoingTrafficPerSecong, out rescaleUnit), rescaleUnit);

            _maxIncomingTrafficPerSecondLabel.text = string.Format("max: {0:F2} {1}/sec", Statistic.Rescale(data.MaxIncomingTrafficPerSecong, out rescaleUnit), rescaleUnit);
            _maxOutgoingTrafficRerSecondLabel.text = string.Format("max: {0:F2} {1}/sec", Statistic.Rescale(data.MaxOutgoingTrafficPerSecong, out rescaleUnit), rescaleUnit);

            _incomingPacketsCountLabel.text = string.Format("incoming packets: {0}", data.IncomingPacketsCount);
            _outgoingPacketsCountLabel.text = string.Format("outgoing packets: {0}", data.OutgoingPacketsCount);

            _incomingPacketsPerSecondLabel.text = string.Format("incoming packets per second: {0}", data.IncomingPacketsPerSecond);
            _outgoingPacketsPerSecondLabel.text = string.Format("outgoing packets per second: {0}", data.OutgoingPacketsPerSecond);
        }
        #endregion
    }
}
