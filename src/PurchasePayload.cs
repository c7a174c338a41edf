/*
 * Purchase context (clanmate, battle, source and optional offer analytics) written to and read
 * back from JSON with JsonFx. Serialize and Deserialize share one type hint field name so the
 * round trip matches, and AnalyticsPayload picks a single id from the context.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Offer;
using JsonFx.Json;
using System;
using System.Text;

[Serializable]
public class PurchasePayload
{
    /// <summary>
    /// Field name under which JsonFx writes and reads type hints; both directions must use the same
    /// value.
    /// </summary>
    private const string TypeHintName = "__type";

    public string ClanmateId;
    public string BattleId;
    public string Source;
    public OfferAnalytics OfferAnalytics = null;

    public PurchasePayload() : this(string.Empty, string.Empty, string.Empty)
    {
    }

    public PurchasePayload(string clanmateId, string battleId, string source) : this(clanmateId, battleId, source, null)
    {
    }

    public PurchasePayload(string clanmateId, string battleId, string source, OfferAnalytics offerAnalytics)
    {
        ClanmateId = clanmateId;
        BattleId = battleId;
        Source = source;
        OfferAnalytics = offerAnalytics;
    }

    public string Serialize()
    {
        StringBuilder sb = new StringBuilder();

        JsonWriterSettings jsonSettings = new JsonWriterSettings();
        jsonSettings.TypeHintName = TypeHintName;

        JsonWriter jsonWriter = new JsonWriter(sb, jsonSettings);
        jsonWriter.Write(this);

        return sb.ToString();
    }

    public static PurchasePayload Deserialize(string json)
    {
        JsonReaderSettings jsonSettings = new JsonReaderSettings();
        jsonSettings.TypeHintName = TypeHintName;

        JsonReader jsonReader = new JsonReader(json, jsonSettings);
        PurchasePayload payload = jsonReader.Deserialize<PurchasePayload>();
        // Input that yields no object still produces an instance, with empty ids and no offer
        // analytics.
        if (payload == null) payload = new PurchasePayload();

        return payload;
    }

    public string AnalyticsPayload
    {
        get
        {
            // ClanmateId wins whenever set and BattleId is used only without one: BattleId b with
            // ClanmateId c gives c, BattleId b alone gives b, neither gives empty.
            if (!string.IsNullOrEmpty(BattleId) && !string.IsNullOrEmpty(ClanmateId))
            {
                return ClanmateId;
            }

            if (!string.IsNullOrEmpty(BattleId))
            {
                return BattleId;
            }

            if (!string.IsNullOrEmpty(ClanmateId))
            {
                return ClanmateId;
            }

            return string.Empty;
        }
    }
}
