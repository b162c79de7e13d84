/*
 * Formats Russian-language text for the UI: number and date format strings, plural forms of
 * counted nouns, addresses and a +7 phone mask. It also checks phone and email input with regexes.
 * Initialize sets ru-RU on the calling thread, so the format strings use that culture's separators
 * on that thread.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Veltenex.Client.Android.Helpers
{
	public static class FormatHelper
	{
		public const string Currency = "#,#0.##";
		public const string CurrencyWithRuble = "#,#0.##' Р'";
		public const string CurrencyWithRubleSym = "#,#0.##' \uF888'";
		public const string Meters = "#,#' м'";
		/// <summary>
		/// The comma right before the literal divides the value by 1000, so 5000 metres shows as "5
		/// км".
		/// </summary>
		public const string Kilometers = "#,#,' км'";
		public const string ShortTime = @"hh\:mm\:ss";
		public const string DaysAndHours = @"d' д. 'h' ч.'";
		public const string Days = @"d' д.'";
		public const string DayAndMonth = @"dd MMMMM";

		private const string EmailPattern = @"^[-0-9A-Za-z_\.]+@[-0-9A-Za-z_^\.]+\.[A-Za-z]{2,6}$";
		/// <summary>
		/// Matches only a fully filled FormatPhone result, so a mask that still holds '#' fails.
		/// </summary>
		private const string PhonePattern = @"^\+7 \(\d{3}\) \d{3}-\d{4}$";
		private const string NoNumberSymbol = "#";
		private const string PhoneFormat = "+7 ($1$2$3) $4$5$6-$7$8$9$10";
		/// <summary>
		/// Skips an optional +7. Then, ten times, it skips characters that are neither digits nor
		/// '#' and captures one digit or '#'. The trailing .* drops whatever remains.
		/// </summary>
		private static readonly string PhoneDigitsExtractPattern =
			@"^(?:\+7)?" + string.Join(string.Empty, Enumerable.Repeat(@"[^\d#]*([\d#]?)", 10)) + @".*$";

		public static void Initialize()
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU");
		}

		public static string DaysAndHoursLong(int days, int hours)
		{
			return Number(days, "день", "дня", "дней") + " и " + Number(hours, "час", "часа", "часов");
		}

		public static string ItemsCount(int count)
		{
			return Number(count, "штука", "штуки", "штук");
		}

		public static string ProductsCount(int count)
		{
			return Number(count, "товар", "товара", "товаров");
		}

		public static string ReviewCount(int count)
		{
			return "(" + Number(count, "оценка", "оценки", "оценок") + ")";
		}

		/// <summary>
		/// Picks a Russian plural form from the last one and two digits. For example, 21 gives one
		/// and 23 gives twoToFour, while 11 to 20 (for example 12), 0 and 5 to 9 give other.
		/// Negative numbers give negative remainders, so they always take other.
		/// </summary>
		private static string Number(int number, string one, string twoToFour, string other)
		{
			int lastDigit = number % 10;
			int lastTwoDigits = number % 100;
			if (lastDigit == 1)
			{
				if (lastTwoDigits < 10 || lastTwoDigits > 20)
					return number + " " + one;
			}

			if (lastDigit > 1 && lastDigit < 5)
			{
				if (lastTwoDigits < 10 || lastTwoDigits > 20)
					return number + " " + twoToFour;
			}

			return number + " " + other;
		}

		public static bool IsCorrectPhone(string phone)
		{
			return Regex.IsMatch(phone, PhonePattern);
		}

		public static bool IsCorrectEmail(string email)
		{
			return Regex.IsMatch(email, EmailPattern);
		}

		public static string FormatAddress(string city, string street, string house, string flat)
		{
			if (flat != null)
			{
				return string.Format("{3}, {0} {1}, кв. {2}", street, house, flat, city);
			}
			return string.Format("{2}, {0} {1}", street, house, city);
		}

		public static string FormatPhone(string phone)
		{
			// Padding with ten '#' lets every regex group capture something, so "916" becomes "+7
			// (916) ###-####" and "9161234567" becomes "+7 (916) 123-4567". Any '#' typed by the
			// user is removed first.
			phone = phone.Replace(NoNumberSymbol, string.Empty) + string.Join(string.Empty, Enumerable.Repeat(NoNumberSymbol, 10));
			return Regex.Replace(phone, PhoneDigitsExtractPattern, PhoneFormat);
		}
	}
}
