/*
 * Wraps a server popup message and its offers in an object whose offer list callers cannot change,
 * because the list is copied both on construction and on every read of Offers. ShownCount is the
 * only field callers can set. A popup is ready to show only when every attached offer reports
 * ready.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Popup;
using UnityEngine;

namespace Game.Offers
{
    /// <summary>
    /// Внутриигровые сообщения
    /// </summary>
    public class Popup
    {
        private readonly List<IOffer> _offers;

        public Popup(PopupMessage popupMessage, List<IOffer> offers)
        {
            Id = popupMessage.id;
            Title = popupMessage.title;
            Description = popupMessage.description;
            PopupStyle = popupMessage.Style;
            // Art is optional; without it both banner ids stay null.
            if (popupMessage.Art != null)
            {
                HeaderBannerId = popupMessage.Art.HeaderBannerId;
                MainBannerId = popupMessage.Art.MainBannerId;
            }
            _offers = new List<IOffer>(offers);
        }

        public string Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public PopupStyle PopupStyle { get; private set; }

        public string HeaderBannerId { get; private set; }

        public string MainBannerId { get; private set; }

        public List<IOffer> Offers
        {
            get { return new List<IOffer>(_offers); }
        }
        public uint ShownCount { get; set; }

        public bool IsReadyToShow()
        {
            // Looks for any offer that is not ready; finding none means ready, so a popup with no
            // offers is always ready.
            return _offers.Find(o => false == o.IsReadyToShow()) == null;
        }
    }
}
