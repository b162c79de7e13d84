/*
 * Calls the helpers directly on Android views rather than through the app. Dialogs are found in
 * Device.Windows by their message text and driven by clicking their buttons; FormatHelper's phone
 * masking and Russian plural counts are checked on fixed inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Xunit;

namespace Veltenex.Tests
{
	// 005's dialogs and conversions that the screens rest on.
	[Collection("Android")]
	public class HelpersTests
	{
		public HelpersTests()
		{
			// A current activity is set only when there is none, so the tests of one collection
			// share it.
			if (UiHelper.CurrentActivity == null)
				UiHelper.CurrentActivity = new Activity();
		}

		static IEnumerable<View> All(View view)
		{
			var group = view as ViewGroup;
			// Walks the view tree depth first, yielding each view before its descendants; a view
			// that is not a ViewGroup yields only itself.
			var children = group == null ? Enumerable.Empty<View>() : Enumerable.Range(0, group.ChildCount).SelectMany(i => All(group.GetChildAt(i)));
			return new[] { view }.Concat(children);
		}

		static Dialog Shown(string message)
		{
			// The window list is read under its lock. LastOrDefault returns the newest dialog
			// showing the message, or null once it is gone, which the closing checks rely on.
			lock (Device.Windows)
				return Device.Windows.OfType<Dialog>().LastOrDefault(d => All(d.ContentView).OfType<TextView>().Any(t => t.Text == message));
		}

		static void Tap(Dialog dialog, string button)
		{
			// Single fails unless exactly one visible button has the title, so hidden buttons are
			// passed over.
			All(dialog.ContentView).OfType<Button>().Single(b => b.Text == button && b.Visibility == ViewStates.Visible).PerformClick();
		}

		[Fact]
		public void AlertRunsTheActionOfTheTappedButtonAndCloses()
		{
			var ran = new List<string>();
			AlertHelper.ShowAlert("Перейти к сравнению?", () => ran.Add("yes"), okButtonTitle: "Да", onCancel: () => ran.Add("no"), cancelButtonTitle: "Нет");
			Tap(Shown("Перейти к сравнению?"), "Нет");
			Assert.Equal(new[] { "no" }, ran);
			Assert.Null(Shown("Перейти к сравнению?"));

			AlertHelper.ShowAlert("Перейти к сравнению?", () => ran.Add("yes"), okButtonTitle: "Да", onCancel: () => ran.Add("no"), cancelButtonTitle: "Нет");
			Tap(Shown("Перейти к сравнению?"), "Да");
			Assert.Equal(new[] { "no", "yes" }, ran);
			Assert.Null(Shown("Перейти к сравнению?"));
		}

		[Fact]
		public void DialogStaysOpenOnItsPositiveButtonUntilDismissed()
		{
			int accepted = 0;
			var alert = AlertHelper.ShowDialog("Отзыв", "Написать отзыв", null, "ОК", () => accepted++);
			var dialog = Shown("Отзыв");
			Tap(dialog, "ОК");
			Assert.Equal(1, accepted);
			// Unlike the alert's buttons, this positive button runs its action and leaves the
			// dialog showing; only DismissFull closes it.
			Assert.True(dialog.IsShowing);

			alert.DismissFull();
			Assert.False(dialog.IsShowing);
		}

		[Fact]
		public void PhoneIsFormattedFromItsDigitsAndOnlyAFullNumberIsCorrect()
		{
			Assert.Equal("+7 (916) 123-4567", FormatHelper.FormatPhone("+7 916 123 45 67"));
			// Missing digits are shown as '#' in the mask, so five digits fill only part of it.
			Assert.Equal("+7 (916) 12#-####", FormatHelper.FormatPhone("91612"));
			// Ten digits without a country code still get the +7 prefix and form a full number.
			Assert.True(FormatHelper.IsCorrectPhone(FormatHelper.FormatPhone("9161234567")));
			Assert.False(FormatHelper.IsCorrectPhone(FormatHelper.FormatPhone("91612")));
		}

		[Fact]
		public void CountsTakeTheRussianPluralOfTheirNumber()
		{
			// 1 and 21 take the singular, 3 takes "товара", and 12 and 25 take "товаров".
			Assert.Equal("1 товар", FormatHelper.ProductsCount(1));
			Assert.Equal("3 товара", FormatHelper.ProductsCount(3));
			Assert.Equal("12 товаров", FormatHelper.ProductsCount(12));
			Assert.Equal("21 товар", FormatHelper.ProductsCount(21));
			Assert.Equal("25 товаров", FormatHelper.ProductsCount(25));
		}
	}
}
