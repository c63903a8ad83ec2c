/*
 * Maps each supported currency code to a fixed culture, and from that culture derives the ISO
 * symbol, the number of minor-unit digits and the display string. Amounts arrive as integers in
 * minor units, and GetAmountString scales them down by the culture's currency decimal digits
 * before formatting them with that culture's currency pattern. SetThreadCurrency stores a culture
 * as the process-wide default thread culture, which the one-argument GetAmountString reads back,
 * so that overload depends on SetThreadCurrency having run first. Codes outside the listed set
 * raise PTxCoreException in both switch lookups.
 */
using System.Globalization;

namespace TELNOVO.PaymentTransactionEngine
{
	public class LanguageUtils {

		/// <summary>
		/// Builds a new CultureInfo on each call. The euro is tied to fr-FR and the Swiss franc to
		/// fr-CH, so separators and symbol placement follow those cultures for every amount in
		/// those currencies.
		/// </summary>
		public static CultureInfo GetCurrencyCultureInfo(PTxCore.CurrencyCode currencyCode) {
			switch (currencyCode) {
				case PTxCore.CurrencyCode.AustralianDollar036: return new CultureInfo("en-AU");
				case PTxCore.CurrencyCode.CanadianDollar124: return new CultureInfo("en-CA");
				case PTxCore.CurrencyCode.DanishKrone208: return new CultureInfo("da-DK");
				case PTxCore.CurrencyCode.HongKongDollar344: return new CultureInfo("zh-HK");
				// These two entries use the specific regions hi-IN and ja-JP, as GetCurrencyIsoSymbol
				// does, because a neutral culture carries no region currency.
				case PTxCore.CurrencyCode.IndianRupee356: return new CultureInfo("hi-IN");
				case PTxCore.CurrencyCode.IsraeliShekel376: return new CultureInfo("he-IL");
				case PTxCore.CurrencyCode.JapaneseYen392: return new CultureInfo("ja-JP");
				case PTxCore.CurrencyCode.JordanianDinar400: return new CultureInfo("ar-JO");
				case PTxCore.CurrencyCode.MexicanPeso484: return new CultureInfo("es-MX");
				case PTxCore.CurrencyCode.NorwegianKrone578: return new CultureInfo("nb-NO");
				case PTxCore.CurrencyCode.SingaporeDollar702: return new CultureInfo("en-SG");
				case PTxCore.CurrencyCode.SouthAfricanRand710: return new CultureInfo("en-ZA");
				case PTxCore.CurrencyCode.SwedishKrona752: return new CultureInfo("sv-SE");
				case PTxCore.CurrencyCode.SwissFranc756: return new CultureInfo("fr-CH");
				case PTxCore.CurrencyCode.EgyptianPound818: return new CultureInfo("ar-EG");
				case PTxCore.CurrencyCode.GreatBritainPound826: return new CultureInfo("en-GB");
				case PTxCore.CurrencyCode.UsaDollar840: return new CultureInfo("en-US");
				case PTxCore.CurrencyCode.TurkishLira949: return new CultureInfo("tr-TR");
				case PTxCore.CurrencyCode.Euro978: return new CultureInfo("fr-FR");
				case PTxCore.CurrencyCode.BrazilianReal986: return new CultureInfo("pt-BR");
				// Appending the enum gives its member name, or its numeric value when the code is
				// not a named member.
				default: throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.UNSUPPORTED_CURRENCY_CODE) + ": " + currencyCode);
			}
		}

		/// <summary>
		/// The culture names match GetCurrencyCultureInfo entry for entry, so the symbol and the
		/// formatting always come from the same region; a change to one switch needs the same
		/// change in the other. RegionInfo yields the three-letter code, for example "USD" for
		/// en-US and "EUR" for fr-FR.
		/// </summary>
		public static string GetCurrencyIsoSymbol(PTxCore.CurrencyCode currencyCode) {
			switch (currencyCode) {
				case PTxCore.CurrencyCode.AustralianDollar036: return new RegionInfo("en-AU").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.CanadianDollar124: return new RegionInfo("en-CA").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.DanishKrone208: return new RegionInfo("da-DK").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.HongKongDollar344: return new RegionInfo("zh-HK").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.IndianRupee356: return new RegionInfo("hi-IN").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.IsraeliShekel376: return new RegionInfo("he-IL").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.JapaneseYen392: return new RegionInfo("ja-JP").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.JordanianDinar400: return new RegionInfo("ar-JO").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.MexicanPeso484: return new RegionInfo("es-MX").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.NorwegianKrone578: return new RegionInfo("nb-NO").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.SingaporeDollar702: return new RegionInfo("en-SG").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.SouthAfricanRand710: return new RegionInfo("en-ZA").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.SwedishKrona752: return new RegionInfo("sv-SE").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.SwissFranc756: return new RegionInfo("fr-CH").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.EgyptianPound818: return new RegionInfo("ar-EG").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.GreatBritainPound826: return new RegionInfo("en-GB").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.UsaDollar840: return new RegionInfo("en-US").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.TurkishLira949: return new RegionInfo("tr-TR").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.Euro978: return new RegionInfo("fr-FR").ISOCurrencySymbol;
				case PTxCore.CurrencyCode.BrazilianReal986: return new RegionInfo("pt-BR").ISOCurrencySymbol;
				default: throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.UNSUPPORTED_CURRENCY_CODE) + ": " + currencyCode);
			}
		}

		/// <summary>
		/// Decimal places come from the culture's currency format. For example, en-US gives 2 and
		/// ja-JP gives 0.
		/// </summary>
		public static int GetCurrencyDecimalPlaces(PTxCore.CurrencyCode currencyCode) {
			CultureInfo ci = GetCurrencyCultureInfo(currencyCode);
			return ci.NumberFormat.CurrencyDecimalDigits;
		}

		/// <summary>
		/// Converts minor units to major units by dividing by ten once per decimal digit, and
		/// decimal division keeps the result exact. For example, 1234 in UsaDollar840 has 2 digits,
		/// so it becomes 123.4, then 12.34, and formats as "$12.34". When a culture has 0 digits,
		/// the loop does not run and the amount stays whole.
		/// </summary>
		public static string GetAmountString(int amount, PTxCore.CurrencyCode currencyCode) {
			CultureInfo ci = GetCurrencyCultureInfo(currencyCode);
			int decimalDigits = ci.NumberFormat.CurrencyDecimalDigits;

			decimal amountDecimal = (decimal)amount;
			// The post-decrement tests the old value, so the body runs exactly decimalDigits
			// times.
			while (decimalDigits-- > 0)
				amountDecimal = amountDecimal / new decimal(10);

			// The C specifier without a precision uses the culture's CurrencyDecimalDigits, which
			// matches the digits divided out above.
			return string.Format(ci, "{0:C}", amountDecimal);
		}

		public static string GetAmountString(int amount) {
			// Reads the process-wide default that SetThreadCurrency stored, not the calling
			// thread's own culture, so the result follows the last currency set anywhere in the
			// process.
			CultureInfo ci = CultureInfo.DefaultThreadCurrentCulture;
			int decimalDigits = ci.NumberFormat.CurrencyDecimalDigits;

			decimal amountDecimal = (decimal)amount;
			while (decimalDigits-- > 0)
				amountDecimal = amountDecimal / new decimal(10);

			return string.Format(ci, "{0:C}", amountDecimal);
		}

		public static void SetThreadCurrency(PTxCore.CurrencyCode currencyCode) {
			// The value is static for the whole process, so a later call replaces the currency for
			// every caller of the one-argument GetAmountString.
			CultureInfo.DefaultThreadCurrentCulture = GetCurrencyCultureInfo(currencyCode);
		}
	}
}
