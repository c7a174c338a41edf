using System.Collections.Generic;

namespace Game.Mail {
  /// <summary>
  /// Tells the resource panels which currencies the current screen deals in, so the optional
  /// sub-panels of those currencies show.
  /// </summary>
  public class OptionalResourceMailMessage : MailMessage {
    public HashSet<Price.CurrencyType> Currencies { get; protected set; }

    public OptionalResourceMailMessage(params Price.CurrencyType[] currencies) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(OptionalResourceMailMessage).ToString())) {
      Currencies = new HashSet<Price.CurrencyType>(currencies);
    }

    public OptionalResourceMailMessage(IEnumerable<Price.CurrencyType> currencies) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(OptionalResourceMailMessage).ToString())) {
      Currencies = new HashSet<Price.CurrencyType>(currencies);
    }
  }
}
