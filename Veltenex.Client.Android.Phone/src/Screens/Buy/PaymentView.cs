/*
 * Lets the user pick how to pay from the billing types passed in, either cash or a gift card
 * number entered in a dialog. The chosen type and card number are left in PaymentMethod and
 * CardNumber, then Accept is raised and the screen navigates back. Subscribers must read those
 * properties in their Accept handler. Leaving by back or the left button does not raise Accept.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Buy
{
	public class PaymentView : CustomScreenView
	{
		public event Action Accept;
		public BillingType PaymentMethod { get; private set; }
		public String CardNumber { get; private set; }

		const String ScreenTitle = "Способ оплаты";

		const String CashPaymentButtonTitle = "Оплата наличными";
		const String CardPaymentButtonTitle = "Оплата подарочной картой";
		const String CardNumberAlertTitle = "Подарочная карта";
		const String CardNumberAlertAcceptButtonTitle = "ОК";
		const String CardNumberAlertCancelButtonTitle = "Отменить";

		Button _cashPaymentButton;
		Button _cardPaymentButton;
		EditTextWithError _cardField;
		/// <summary>
		/// Bitmask of the billing types offered, which decides which buttons are enabled and which
		/// cash type is chosen.
		/// </summary>
		BillingType _paymentMethods;

		public PaymentView(BillingType paymentMethods, String cardNumber = null)
			: base(false)
		{
			Title = ScreenTitle;

			CardNumber = cardNumber;

			_paymentMethods = paymentMethods;
			// An empty view that acts as a spacer above the buttons.
			var offsetView = new View (Context);
			ContentView.AddViewWithMarginsInDp (offsetView, ViewGroup.LayoutParams.MatchParent, 14, 7);

			_cashPaymentButton = new Button(Context);
			_cashPaymentButton.Text = CashPaymentButtonTitle;
			_cashPaymentButton.Typeface = FontsHelper.RobotoRegular;
			_cashPaymentButton.Click += OnCashPaymentClicked;
			ContentView.AddViewWithMarginsInDp(_cashPaymentButton, ViewGroup.LayoutParams.MatchParent, 42, 28, 7);

			_cardPaymentButton = new Button(Context);
			_cardPaymentButton.Text = CardPaymentButtonTitle;
			_cardPaymentButton.Typeface = FontsHelper.RobotoRegular;
			_cardPaymentButton.Click += OnCardPaymentClicked;
			ContentView.AddViewWithMarginsInDp(_cardPaymentButton, ViewGroup.LayoutParams.MatchParent, 42, 28, 7);

			// Cash is offered if either the store or cash-on-delivery flag is set. The gift card
			// button needs the GiftCard flag.
			_cashPaymentButton.Enabled = paymentMethods.HasFlag (BillingType.Store) || paymentMethods.HasFlag(BillingType.CashOnDelivery);
			_cardPaymentButton.Enabled = paymentMethods.HasFlag (BillingType.GiftCard);
		}

		void OnCashPaymentClicked(object sender, EventArgs e)
		{
			// When both cash flags are set, Store wins over CashOnDelivery.
			PaymentMethod = _paymentMethods.HasFlag(BillingType.Store) ?  BillingType.Store : BillingType.CashOnDelivery; 
			OnAccept();
		}

		void OnCardPaymentClicked(object sender, EventArgs e)
		{
			var stack = new LinearLayout (Context);
			stack.Orientation = Orientation.Vertical;
			stack.SetPaddingInDp (7);

			// A new field is created each time the dialog opens, prefilled with the last entered
			// number. _cardField always refers to the field in the latest dialog.
			_cardField = new EditTextWithError(Context);
			_cardField.Hint = "Номер карты";
			_cardField.Text = CardNumber;
			_cardField.SetBackgroundResource(Resource.Drawable.editText);
			_cardField.SetPaddingInDp(14, 0, 14, 5);
			_cardField.InputType = InputTypes.ClassNumber;
			_cardField.SetSingleLine();
			_cardField.Typeface = FontsHelper.RobotoRegular;
			_cardField.SetTextSize(ComplexUnitType.Dip, 15);
			_cardField.SetTextColor(UiHelper.RgbColor(0x646464));
			stack.AddViewWithMarginsInDp (_cardField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 7);

			AlertHelper.ShowAlert(null, OnСardNumberAccepted, CardNumberAlertAcceptButtonTitle, CardNumberAlertTitle, null, CardNumberAlertCancelButtonTitle, stack);
		}

		void OnСardNumberAccepted()
		{
			// The typed text is kept even when blank, so a reopened dialog shows what was last
			// entered.
			CardNumber = _cardField.Text;
			if (!String.IsNullOrWhiteSpace (_cardField.Text))
			{
				PaymentMethod = BillingType.GiftCard;
				OnAccept ();
			}
			else
			{
				// The dialog must be reopened first, because that replaces _cardField. The error
				// is then set on the new field the user sees.
				OnCardPaymentClicked (null, null);
				_cardField.Error = "Номер не введен";
			}
		}

		protected override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();
			VeltenexApplication.Logic.AnalyticsController.TrackSelectBillingScreen(VeltenexApplication.Logic.UserId);
		}

		/// <summary>
		/// Subscribers run before NavigateBack, so they see PaymentMethod and CardNumber as set by
		/// the click handlers.
		/// </summary>
		protected void OnAccept()
		{
			if (Accept != null)
				Accept();
			NavigateBack();
		}

		protected override void OnLeftButtonClick ()
		{
			base.OnLeftButtonClick ();
			NavigateBack();
		}

		public override void OnBackPressed ()
		{
			base.OnBackPressed ();
			NavigateBack();
		}
	}
}
