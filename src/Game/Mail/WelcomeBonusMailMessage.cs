/*
 * Builds a welcome-bonus mail from a server InboxMessage and handles the mail being marked as
 * read. The constructor looks up five optional parameters by case-insensitive key and converts
 * them to numbers, a flag and a name. It then turns the equipment and mech entries into info
 * lists. When the mail is marked read, the base handler runs first. Then the inbox read is sent
 * through the REST client. On success it reloads equipment and garage, applies the response to the
 * wallet and calls onSuccess. On failure it shows a no-connection popup and calls onError.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game;
using Game.Core;
using Game.Mail;
using GameUI;

namespace Game.Mail {
  public class WelcomeBonusMailMessage : TwoStepDispatchedMail {
    const string _hardDiffTag = "hard_diff";
    const string _softDiffTag = "soft_diff";
    const string _premDiffTag = "prem_diff_hours";
    const string _retargetingTag = "retargeting";
    const string _streamerNameTag = "STREAMER_NAME";

    public int HardDiff { get; private set; }
    public int SoftDiff { get; private set; }
    public int PremDiff { get; private set; }
    public bool IsRetargeting { get; private set; }
    public string StreamerName { get; private set; }

    public List<MechFullInfo> Mechs { get; private set; }
    public List<EquipmentFullInfo> Equips { get; private set; }
    public string Type { get; private set; }

    public Collection<MechRewardMessage> MechReward { get; private set; }

    public WelcomeBonusMailMessage(InboxMessage msg) : base(msg.id) {
      Type = msg.type;

      StringToString paramStr;
      // Find returns null when no key matches, so a missing parameter leaves HardDiff at 0. A
      // present value that is not an integer makes Convert.ToInt32 throw, which aborts the
      // constructor.
      paramStr = msg.parameters.Find(x => String.Compare(x.key, _hardDiffTag, StringComparison.OrdinalIgnoreCase) == 0);
      if(paramStr != null) {
        HardDiff = Convert.ToInt32(paramStr.value);
      }

      paramStr = msg.parameters.Find(x => String.Compare(x.key, _softDiffTag, StringComparison.OrdinalIgnoreCase) == 0);
      if(paramStr != null) {
        SoftDiff = Convert.ToInt32(paramStr.value);
      }

      paramStr = msg.parameters.Find(x => String.Compare(x.key, _premDiffTag, StringComparison.OrdinalIgnoreCase) == 0);
      if(paramStr != null) {
        PremDiff = Convert.ToInt32(paramStr.value);
      }

      // Convert.ToBoolean accepts "true" or "false" in any letter case; other text throws a
      // FormatException.
      var retargatingParameter = msg.parameters.Find(x => String.Compare(x.key, _retargetingTag, StringComparison.OrdinalIgnoreCase) == 0);
      if(retargatingParameter != null) {
        IsRetargeting = Convert.ToBoolean(retargatingParameter.value);
      }

      var streamerNameParameter = msg.parameters.Find(x => String.Compare(x.key, _streamerNameTag, StringComparison.OrdinalIgnoreCase) == 0);
      if(streamerNameParameter != null) {
        StreamerName = streamerNameParameter.value;
      }
      
      // Equips is never null, even when the message has no equipment, so readers can iterate it
      // without a check.
      Equips = new List<EquipmentFullInfo>();
      if(msg.equipments != null && msg.equipments.Count > 0) {
        foreach(IdWithType equip in msg.equipments) {
          Equips.Add(new EquipmentFullInfo(equip.id, equip.level, equip.rank));
        }
      }

      // MechReward keeps the raw collection, which may be null, while Mechs below is always a
      // non-null list.
      MechReward = msg.mechs;
      Mechs = new List<MechFullInfo>();
      if(MechReward != null && MechReward.Count > 0) {
        foreach(MechRewardMessage mech in MechReward) {
          // Each mech takes its type and level from the reward; the remaining constructor
          // arguments are the constant 1 and an empty string.
          Mechs.Add(new MechFullInfo(mech.mechType, mech.mechLevel, 1, String.Empty));
        }
      }
    }

    public override void OnMarkedAsRead(Action onSuccess, Action onError) {
      // The base handler runs before the server request is sent, whatever that request later
      // returns.
      base.OnMarkedAsRead(onSuccess, onError);

      // The outcome arrives through the two callbacks: the first receives the server response, the
      // second a status, code and message, all of which it ignores.
      RestApiClient.CommonResource.ReadInbox(
        Id, 
        message => {
          // Both reloads pass a null success callback. Their failures each open a no-connection
          // popup with Player.Reload, but they do not change whether onSuccess is called.
          Player.equipment.LoadEquipment(
            null, 
            info => {
              ErrorPopup.CreateNoConnection(Player.Reload);
            }
          );

          Player.garage.Load(
            null, 
            info => {
              ErrorPopup.CreateNoConnection(Player.Reload);
            }
          );
          
          // The response is applied to the wallet right after the reloads are started, and
          // onSuccess runs without waiting for their callbacks.
          MenuContext.Wallet.Apply(message);
          
          if(onSuccess != null) {
            onSuccess();
          }
        },
        (status, code, msg) => {
          // Any failure of the inbox read shows the popup first, then calls onError if one was
          // given.
          ErrorPopup.CreateNoConnection(Player.Reload);
          if(onError != null) {
            onError();
          }
        }
      );
    }
  }
}
