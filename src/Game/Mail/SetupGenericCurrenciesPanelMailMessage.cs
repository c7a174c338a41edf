/*
 * Builds a mail message that carries a list of currency entries for a currency panel, plus an
 * optional host object. Each constructor starts from one of four inputs: nothing, the given
 * setups, currency types, or an existing list. When defaultOrder is true, it calls Sort once at
 * the end. Sort puts the currencies named in PrimaryCurrenciesDefaultOrder first, in that order.
 * SetHost returns the same message so it can be chained.
 */
namespace Game.Mail
{
	using System.Collections.Generic;
	using System.Linq;
	using static Price;
	using Solvovel.App.Utils.Extensions;

	public class SetupGenericCurrenciesPanelMailMessage : MailMessage
	{
		/// <summary>
		/// An entry's index in this list, 0 to 3, is its sort key, so changing the order here
		/// changes the panel order.
		/// </summary>
		public static readonly List<string> PrimaryCurrenciesDefaultOrder = new List<string>
		{
			"SOFT",
			"HARD",
			"WP",
			"INFLUENCE"
		};

		/// <summary>
		/// This is the fallback key offset. When the lookup falls back, a currency with Id 5 gets
		/// key 105, which sorts after all four primary indices.
		/// </summary>
		private const int CurrenciesSortingCoef = 100;

		public SetupGenericCurrenciesPanelMailMessage(bool defaultOrder) : base(StorageType.IMMEDIATE_NOTIFICATION, MailMessage.GenMessageId(typeof (SetupGenericCurrenciesPanelMailMessage).ToString()))
		{
			this.Currencies = new List<GenericCurrencySetup>();
			if (defaultOrder)
			{
				this.Sort();
			}
		}

		public SetupGenericCurrenciesPanelMailMessage(bool defaultOrder, params GenericCurrencySetup[] currencies) : base(StorageType.IMMEDIATE_NOTIFICATION, MailMessage.GenMessageId(typeof (SetupGenericCurrenciesPanelMailMessage).ToString()))
		{
			this.Currencies = new List<GenericCurrencySetup>();
			Currencies.AddRange(currencies);
			if (defaultOrder)
			{
				this.Sort();
			}
		}

		public SetupGenericCurrenciesPanelMailMessage(bool defaultOrder, params CurrencyType[] currencies) : base(StorageType.IMMEDIATE_NOTIFICATION, MailMessage.GenMessageId(typeof (SetupGenericCurrenciesPanelMailMessage).ToString()))
		{
			// Repeated currency types are dropped. Each remaining type gets a plus button and is
			// marked not optional.
			var distinctCurrencies = currencies.ToList().Distinct();
			Currencies = new List<GenericCurrencySetup>();
			foreach (var currency in distinctCurrencies)
			{
				Currencies.Add(new GenericCurrencySetup(currency, true, false));
			}
			if (defaultOrder)
			{
				Sort();
			}
		}

		public SetupGenericCurrenciesPanelMailMessage(bool defaultOrder, List<GenericCurrencySetup> currencies, object host) : base(StorageType.IMMEDIATE_NOTIFICATION, MailMessage.GenMessageId(typeof (SetupGenericCurrenciesPanelMailMessage).ToString()))
		{
			this.Host = host;
			// Distinct compares setups by reference here, because GenericCurrencySetup shows no
			// equality override. Two separate setups for the same currency therefore both stay.
			// ToList gives a new list, so the caller's list is not shared.
			var distinctCurrencies = currencies.ToList().Distinct();
			Currencies = distinctCurrencies.ToList();
			if (defaultOrder)
			{
				this.Sort();
			}
		}

		public List<GenericCurrencySetup> Currencies { get; private set; }

		public object Host { get; private set; }

		private void Sort()
		{
			// OrderBy is stable, so entries with equal keys keep their incoming order.
			Currencies = Currencies.OrderBy(x => PrimaryCurrenciesDefaultOrder.IndexOfOrDefault(x.Type.TypeId, CurrenciesSortingCoef + x.Type.Id)).ToList();
		}

		public SetupGenericCurrenciesPanelMailMessage SetHost(object host)
		{
			this.Host = host;
			return this;
		}
	}

	public class GenericCurrencySetup
	{
		public GenericCurrencySetup(CurrencyType type, bool withPlusBtn, bool isOptional)
		{
			Type = type;
			WithPlusBtn = withPlusBtn;
			IsOptional = isOptional;
		}

		public CurrencyType Type { get; private set; }

		public bool WithPlusBtn { get; private set; }

		public bool IsOptional { get; private set; }
	}
}
