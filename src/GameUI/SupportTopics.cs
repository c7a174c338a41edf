using System;

namespace GameUI
{
    /// <summary>
    /// A support topic the player can pick: the localisation key shown and the value sent.
    /// </summary>
    [Serializable]
    public class SupportTopics
    {
        public string Topic;
        public string Payload;
    }
}
