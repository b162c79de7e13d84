/*
 * Builds a one-product order screen: a product cell with an editable quantity, phone, name and
 * email fields, the running total and a confirm button. On confirm, all three fields are
 * validated, saved back to the settings repository and sent as an express order for the user's
 * region. The reply is handled asynchronously: server error codes are mapped to local messages,
 * and success leads to the orders screen. The quantity lives on the shared product object, so the
 * count dialog, the price label and the order item all read the same value. Back navigation aborts
 * any order request still held in the handle.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Text.Util;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Logic;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Android.Text;

namespace Veltenex.Client.Android.Phone.Screens.Buy
{
	public class FastBuyView : CustomScreenView
	{
		const String ScreenTitle = "Быстрая покупка";
		const String ConfirmButtonTitle = "Подтвердить покупку";
		const String EmailHint = "Электронная почта";
		const String NameHint = "Имя и Фамилия";
		const String IncorrectPhoneNumberMessage = "Некорректный номер телефона";
		const String NameNotSetMessage = "Не указаны имя и фамилия";
		const String NameNotFullMessage = "Не указано имя или фамилия";
		const String EmailNotSetMessage = "Не задана электронная почта";
		const String IncorrectEmailMessage = "Некорректный адрес";
		/// <summary>
		/// Maps the error code string from the order response to a user message. Codes not listed
		/// here fall back to UnknownErrorMessage.
		/// </summary>
		Dictionary<String, String> _errorMessages = new Dictionary<string, string>
		{
			{"InvalidRegionId", "Указан несуществующий регион"},
			{"InvalidProductId", "Указан несуществующий продукт"},
			{"InvalidQtyValue", "Указано некорректное значение количества"},
			{"OutOfStock", "Товар отсутствует в указанном количестве"},
			{"InvalidCustomerName", "Указано некорректное ФИО (например, пустое)"},
			{"InvalidCustomerEmail", "Указан некорректный E-mail (например, пустой или без собаки)"},
			{"InvalidPhoneNumber", "Указан некорректный номер телефона"},
		};
		const String InformationTemplate = "Оператор Интернет-магазина свяжется с Вами в ближайшее время";
		const String PriceTitle = "Стоимость заказа:";
		const String UnknownErrorMessage = "Неизвестная ошибка быстрой покупки";
		TextView _priceLabel;
		TextView _messageLabel;
		ProductDetails _product;
		EditPhone _phoneField;
		EditTextWithError _nameField;
		EditTextWithError _emailField;
		BasketView.ProructCell _productView;
		/// <summary>
		/// Set when an order is placed and cleared only by the two back handlers, which abort it
		/// before leaving.
		/// </summary>
		IRequestAsyncHandle _requestHandle;

		public FastBuyView(ProductDetails product)
			: base(LeftButtonTypes.Back, true)
		{
			_product = product;
			// Resets the quantity on the caller's product object itself, so the screen always
			// starts at one item whatever count it had before.
			_product.CountInBasket = 1;
			Title = ScreenTitle;

			_productView = new BasketView.ProructCell(Context);
			_productView.Product = _product;
			_productView.CountClick += HandleCountClick;

			ContentView.AddViewWithMarginsInDp(_productView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 0, 14, 0, 13);

			_phoneField = new EditPhone(Context);
			_phoneField.Typeface = FontsHelper.RobotoRegular;
			_phoneField.FocusChange += (sender, e) =>
			{
				if (!e.HasFocus)
					CheckPhone ();
			};
			ContentView.AddViewWithMarginsInDp(_phoneField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

			_nameField = new EditTextWithError(Context);
			_nameField.Typeface = FontsHelper.RobotoRegular;
			_nameField.Hint = NameHint;
			_nameField.InputType = InputTypes.ClassText | InputTypes.TextVariationPersonName;
			_nameField.SetSingleLine ();
			_nameField.FocusChange += (sender, e) =>
			{
				if (!e.HasFocus)
					CheckName();
			};
			ContentView.AddViewWithMarginsInDp (_nameField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

			_emailField = new EditTextWithError(Context);
			_emailField.Typeface = FontsHelper.RobotoRegular;
			_emailField.Hint = EmailHint;
			_emailField.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
			_emailField.SetSingleLine ();
			_emailField.FocusChange += (sender, e) =>
			{
				if (!e.HasFocus)
					CheckMail();
			};
			ContentView.AddViewWithMarginsInDp(_emailField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

			var priceStack = new LinearLayout (Context);
			ContentView.AddViewWithMarginsInDp (priceStack, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, GravityFlags.CenterHorizontal);

			var priceTitle = new TextView(Context);
			priceTitle.Text = PriceTitle;
			priceTitle.Typeface = FontsHelper.RobotoRegular;
			priceTitle.SetTextColor(UiHelper.RgbColor(0x505050));
			priceTitle.SetTextSize(ComplexUnitType.Dip, 12);
			priceStack.AddViewInDpWithWeight (priceTitle, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 1);

			_priceLabel = new TextView(Context);
			_priceLabel.Typeface = FontsHelper.RobotoBold;
			_priceLabel.SetTextColor(UiHelper.RgbColor(0x505050));
			_priceLabel.SetTextSize(ComplexUnitType.Dip, 12);
			_priceLabel.SetPaddingInDp (14, 0);
			priceStack.AddViewInDpWithWeight (_priceLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 1);

			_messageLabel = new TextView(Context);
			_messageLabel.Gravity = GravityFlags.Center;
			_messageLabel.Typeface = FontsHelper.RobotoRegular;
			_messageLabel.SetTextColor(UiHelper.RgbColor(0x505050));
			_messageLabel.SetTextSize(ComplexUnitType.Dip, 12);
			ContentView.AddViewWithMarginsInDp(_messageLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

			var confirmButton = new Button(Context);
			confirmButton.Text = ConfirmButtonTitle;
			confirmButton.Click += HandleConfirmClick;
			confirmButton.Typeface = FontsHelper.RobotoRegular;
			ContentView.AddViewWithMarginsInDp(confirmButton, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 28, 7);

			_messageLabel.TextFormatted = Html.FromHtml(InformationTemplate);

			UpdatePrice();

			// Saved settings fill the fields first. When user info exists, each field is
			// reassigned, and user info is used only where the saved value is null.
			var settings = VeltenexApplication.Logic.SettingsRepository;
			_phoneField.Text = settings.PhoneNumber;
			_emailField.Text = settings.Email;
			_nameField.Text = settings.Customer;
			if (VeltenexApplication.Logic.UserInfo != null)
			{
				_phoneField.Text = settings.PhoneNumber ?? VeltenexApplication.Logic.UserInfo.PhoneNumber;
				_emailField.Text = settings.Email ?? VeltenexApplication.Logic.UserInfo.Email;
				// With a first name but null last name, Format yields "First " and Trim removes
				// the trailing space.
				_nameField.Text = settings.Customer ?? String.Format ("{0} {1}", VeltenexApplication.Logic.UserInfo.FirstName, VeltenexApplication.Logic.UserInfo.LastName).Trim ();
			}
		}

		void UpdatePrice()
		{
			// Total is the unit price times the quantity, with group separators from the current
			// culture and up to two decimals, plus a fixed suffix character. For example, 1500 × 2
			// gives "3,000" followed by the suffix.
			_priceLabel.Text = ((_product.OnlinePrice.Value * _product.CountInBasket).ToString("#,#0.##' \uF888'"));
		}
		/// <summary>
		/// Shows a minus/count/plus dialog. The product is changed only when OK runs accept, so
		/// edits in the dialog are discarded otherwise.
		/// </summary>
		void HandleCountClick(ProductDetails product)
		{
			var stack = new LinearLayout (Context);
			stack.SetHorizontalGravity (GravityFlags.CenterHorizontal);

			var buttonMinus = new Button (Context);
			buttonMinus.PaintFlags |= PaintFlags.FakeBoldText;
			buttonMinus.SetBackgroundResource (Resource.Drawable.btn_info_normal);
			buttonMinus.Text = "-";
			stack.AddViewWithMarginsInDp (buttonMinus,43,43, 7);

			var editCount = new EditText (Context);
			editCount.Text = product.CountInBasket.ToString ();
			editCount.InputType = InputTypes.ClassNumber;
			editCount.Gravity = GravityFlags.Center;
			editCount.Typeface = FontsHelper.RobotoMedium;
			editCount.SetTextSize (ComplexUnitType.Dip, 18);
			// Two digits at most, so a typed count can't exceed 99, the same cap ChangeCount
			// applies.
			editCount.SetFilters (new IInputFilter[] { new InputFilterLengthFilter(2) });
			stack.AddViewWithMarginsInDp (editCount, 55,43, 7);

			var buttonPlus = new Button (Context);
			buttonPlus.PaintFlags |= PaintFlags.FakeBoldText;
			buttonPlus.SetBackgroundResource (Resource.Drawable.btn_info_normal);
			buttonPlus.Text = "+";
			stack.AddViewWithMarginsInDp (buttonPlus,43,43, 7);

			buttonMinus.Click += (sender, e) => ChangeCount(editCount, -1);
			buttonPlus.Click += (sender, e) => ChangeCount(editCount, +1);

			Action accept = () => 
			{
				int count;
				// A failed parse of empty or odd text leaves count at 0, which the next line
				// raises to 1.
				Int32.TryParse(editCount.Text, out count);
				count = Math.Max(count, 1);
				product.CountInBasket = count;
				// Reassigning Product is what makes the cell show the new count.
				_productView.Product = product;
				UpdatePrice();
			};
			AlertHelper.ShowAlert(null, accept, "OK", "Количество товара", null, null, stack);
		}
		/// <summary>
		/// Steps the count in the dialog's text field within 1..99. Unparsable text counts as 0, so
		/// "+" gives 1 and "-" is clamped to 1.
		/// </summary>
		void ChangeCount(EditText editText, int inc)
		{
			int count = 0;
			Int32.TryParse (editText.Text, out count);
			count += inc;
			count = Math.Max (1, count);
			count = Math.Min (99, count);
			editText.Text = count.ToString ();
		}

		/// <summary>
		/// Each Check method sets or clears the field's error text as a side effect and returns
		/// whether the field passed. They run on focus loss and again on confirm.
		/// </summary>
		bool CheckPhone()
		{
			if (!FormatHelper.IsCorrectPhone (_phoneField.Text)) {
				_phoneField.Error = IncorrectPhoneNumberMessage;
				return false;
			}
			_phoneField.Error = null;
			return true;
		}

		bool CheckName()
		{
			// Whitespace-only names fail here, unlike the email check below, which only rejects
			// null or empty before its format check.
			if (String.IsNullOrWhiteSpace(_nameField.Text))
			{
				_nameField.Error = NameNotSetMessage;
				return false;
			}
			_nameField.Error = null;
			return true;
		}
		bool CheckMail()
		{
			if (String.IsNullOrEmpty(_emailField.Text)) {
				_emailField.Error = EmailNotSetMessage;
				return false;
			}
			if (!FormatHelper.IsCorrectEmail(_emailField.Text))
			{
				_emailField.Error = IncorrectEmailMessage;
				return false;
			}
			_emailField.Error = null;
			return true;
		}

		void HandleConfirmClick(object sender, EventArgs e)
		{
			// The non-short-circuit | runs all three checks, so every invalid field shows its
			// error at once rather than only the first.
			if (!CheckPhone() | !CheckMail() | !CheckName())
				return;

			// Entered values are persisted before the request is sent, so they prefill the form
			// next time even if the order fails.
			VeltenexApplication.Logic.SettingsRepository.Customer = _nameField.Text;
			VeltenexApplication.Logic.SettingsRepository.PhoneNumber = _phoneField.Text;
			VeltenexApplication.Logic.SettingsRepository.Email = _emailField.Text;

			var orderItem = new OrderItem
			{
				ProductId = _product.Id,
				Qty = _product.CountInBasket
			};
			var customer = new CustomerInfo
			{
				Name = _nameField.Text,
				Email = _emailField.Text,
				PhoneNumber = _phoneField.Text
			};
			// The wait indicator stays up until HandleExpressOrderComplete stops it.
			StartWait (true);
			_requestHandle = VeltenexApplication.Logic.CommunicationController.PlaceExpressOrder (VeltenexApplication.Logic.UserRegion.Id, orderItem, customer, HandleExpressOrderComplete, null);
		}

		void HandleExpressOrderComplete(Response<ExpressOrder> response, object state)
		{
			// Posted rather than called directly, and the alerts below use the OnUiThread
			// variants, so the view is touched from the UI thread even when this callback is not
			// on it.
			Post (StopWait);
			if (response.Error != null)
			{
				String message;
				// Any code not found in the map, including a new server code, shows the generic
				// unknown-error message.
				if (!_errorMessages.TryGetValue (response.Error, out message))
					message = UnknownErrorMessage;
				AlertHelper.ShowAlertOnUiThread (message, null, "Закрыть", "Ошибка");
			}
			else
			{
				VeltenexApplication.Logic.AnalyticsController.TrackFastBuy(_product.NameWithBrand, String.Empty, (_product.CountInBasket * _product.OnlinePrice.Value).ToString (), _product.CountInBasket.ToString ());
				// Shows the server's own success message. The navigation to the orders list
				// happens only when that alert is closed.
				AlertHelper.ShowAlertOnUiThread (response.Result.Message, () =>
				{
					VeltenexApplication.NavigationController.SwitchToScreen<Veltenex.Client.Android.Phone.Screens.Orders.MyOrdersView>(true);
				}, "Закрыть", "Информация");
			}
		}

		protected override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();
			VeltenexApplication.Logic.AnalyticsController.TrackFastBuyScreen(VeltenexApplication.Logic.UserId);
		}

		protected override void OnLeftButtonClick ()
		{
			base.OnLeftButtonClick ();
			// Aborting stops the completion callback from acting on a screen that has been left.
			// Nulling the handle prevents a second abort.
			if (_requestHandle != null)
			{
				_requestHandle.Abort ();
				_requestHandle = null;
			}
			NavigateBack();
		}

		public override void OnBackPressed ()
		{
			base.OnBackPressed ();
			if (_requestHandle != null)
			{
				_requestHandle.Abort ();
				_requestHandle = null;
			}
			NavigateBack();
		}
	}
}
