/*
 * Builds a product review form with a rating bar and name, email and multi-line review fields, and
 * hosts it in a dialog that the constructor opens. The dialog's button runs OnAcceptButtonClick,
 * which sets the dialog to its waiting state and sends the review through the communication
 * controller. The reply comes back through the parent screen's UiResponseHandler to
 * HandleReviewResponse. That method turns the server's error string into an enum value and shows
 * either an error on the matching field or an alert; on success it shows a thank-you alert and
 * closes the dialog.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Veltenex.Client.Common.Helpers;

namespace Veltenex.Client.Android.Phone.Screens.Catalog
{
	public class AddReviewView : LinearLayout
	{
		/// <summary>
		/// Member names must match the server's error strings exactly, because HandleReviewResponse
		/// parses response.Error with Enum.TryParse, which is case-sensitive by default. Renaming a
		/// member changes which errors are recognized.
		/// </summary>
		private enum AddReviwError
		{
			InvalidProductId,
			InvalidDisplayName,
			InvalidEmail,
			InvalidText,
			InvalidRatingValue
		}
		#region Constants

		private const string ScreenTitle = "Оставить отзыв";
		private const string SuccesfulAdd = "Большое спасибо за Ваше внимание. Ваш отзыв будет рассмотрен в ближайшее время.";

		private const string ReviewFieldHint = "Отзыв";
		private const string UserNameFieldHint = "Имя";
		private const string EmailFieldHint = "Электронная почта";

		private const string UnknownErrorMessage = "Не удалось добавить отзыв из за неизвестной ошибки.";
		/// <summary>
		/// Every enum member needs an entry here. A parsed code with no entry would make the
		/// indexer in HandleReviewResponse throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<AddReviwError, string> _errorMessages = new Dictionary<AddReviwError, string> {
		    {AddReviwError.InvalidProductId, "Указан идентификатор несуществующего продукта"},
		    {AddReviwError.InvalidDisplayName, "Указано некорректное значение отображаемого имени"},
		    {AddReviwError.InvalidEmail, "Указан некорректный Email"},
            {AddReviwError.InvalidText, "Указан некорректный текст отзыва"},
		    {AddReviwError.InvalidRatingValue, "Указана некорректная оценка"}
		};

		#endregion

		#region Fields

		private RatingBar _ratingBar;
		private EditTextWithError _nameField;
		private EditTextWithError _emailField;
		private EditTextWithError _reviewField;

		private ProductDetails _product;
		private CustomScreenView _parent;
		/// <summary>
		/// Created by the constructor's ShowDialog call with this view as content; its Wait flag is
		/// set while a request is in flight.
		/// </summary>
		private AlertHelper.AlertInfo _dialog;

		#endregion

		#region Ctor

		public AddReviewView(ProductDetails product, CustomScreenView parent) :
			base(parent.Context)
		{
			_product = product;
			_parent = parent;

			SetHorizontalGravity(GravityFlags.CenterHorizontal);
			Orientation = Orientation.Vertical;
			this.SetPaddingInDp(7);

		    _ratingBar = new RatingBar(Context, null, Resource.Attribute.RatingBarStyle) {
                NumStars = 5, StepSize = 1, Rating = 5
            };
		    // A RatingBar lets the user drag down to zero stars, so this handler raises such a
		    // value back to 1. Setting Rating from code raises the event with FromUser false, so
		    // the reset does not re-enter the branch.
		    _ratingBar.RatingBarChange += (sender, e) => {
                //гарантированно минимальная оценка - 1
            	if (e.FromUser)
                {
                    if (e.Rating < 1)
                    {
                        _ratingBar.Rating = 1;
                    }
                }
		    };
            this.AddViewWithMarginsInDp(_ratingBar, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7);

			_nameField = new EditTextWithError(Context);
			_nameField.Hint = UserNameFieldHint;
			_nameField.InputType = InputTypes.ClassText | InputTypes.TextVariationPersonName;
            InitAddressField(_nameField);
            this.AddViewWithMarginsInDp(_nameField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 7);

			_emailField = new EditTextWithError(Context);
			_emailField.Hint = EmailFieldHint;
			_emailField.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
            InitAddressField(_emailField);
            this.AddViewWithMarginsInDp(_emailField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 7);

			_reviewField = new EditTextWithError(Context);
			_reviewField.Hint = ReviewFieldHint;
            _reviewField.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
			InitAddressField(_reviewField);
			// This must come after InitAddressField, which makes every field single-line; calling
			// it earlier would be overridden.
			_reviewField.SetSingleLine(false);
			_reviewField.SetHeight(65.DpToPixels());
			_reviewField.VerticalScrollBarEnabled = true;
			_reviewField.SetScroller(new Scroller(Context));
			_reviewField.MovementMethod = new ScrollingMovementMethod();
			_reviewField.Gravity = GravityFlags.Top;
    		_reviewField.SetPaddingInDp(14, 0, 14, 2);
            this.AddViewWithMarginsInDp(_reviewField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 7);

			// Called last, so the dialog opens with all child views already added.
			_dialog = AlertHelper.ShowDialog(null, ScreenTitle, this, "ОК", OnAcceptButtonClick);
		}

		#endregion

		#region Private methods

		private void InitAddressField(EditTextWithError field)
		{
            field.SetBackgroundResource(Resource.Drawable.Catalog_Address_BackgroundSelector);
            field.SetPaddingInDp(14, 0, 14, 5);
			field.SetSingleLine();
            field.Typeface = FontsHelper.RobotoRegular;
            field.SetTextSize(ComplexUnitType.Sp, 15);
            field.SetTextColor(UiHelper.RgbColor(0x646464));
        }

		private void OnAcceptButtonClick()
		{
			UiHelper.HideKeyboard();
			_dialog.Wait = true;
			// With StepSize 1 the rating is always whole, so the int cast drops nothing; for
			// example, 4 stars sends 4.
			VeltenexApplication.Logic.CommunicationController.PlaceProductReview(
                _product.Id, _nameField.Text, _emailField.Text, _reviewField.Text, (int)_ratingBar.Rating, _parent.UiResponseHandler(new RequestCallback<object>(HandleReviewResponse)));
		}

		/// <summary>
		/// Wait is cleared before any branch, so the dialog becomes usable again after both success
		/// and error.
		/// </summary>
		private void HandleReviewResponse(Response<object> response, object state) {
			_dialog.Wait = false;
			if (response.Error != null)
			{
				var message = UnknownErrorMessage;
				AddReviwError errorCode;
				// For example, "InvalidEmail" puts the message on the email field and returns with
				// no alert. "InvalidProductId" and "InvalidRatingValue" fall through the switch
				// into the alert with their mapped message. A string that doesn't parse keeps
				// UnknownErrorMessage.
				if (Enum.TryParse(response.Error, out errorCode)) {
					message = _errorMessages[errorCode];
					switch (errorCode) {
						case AddReviwError.InvalidDisplayName:
							ShowError(_nameField, message);
							return;
						case AddReviwError.InvalidEmail:
							ShowError(_emailField, message);
							return;
						case AddReviwError.InvalidText:
							ShowError(_reviewField, message);
							return;
					}
				}
				AlertHelper.ShowAlert(message, null, AlertHelper.DefaultButtonTitle, AlertHelper.ErrorTitle);
			}
			else 
			{
				// The dialog is dismissed only here; after an error it stays open so the user can
				// correct the input.
				AlertHelper.ShowAlert(SuccesfulAdd);
				_dialog.DismissFull();
			}
		}

		/// <summary>
		/// Brings up the keyboard for the field, then sets Error, which displays Android's error
		/// indicator on that field.
		/// </summary>
		private void ShowError(EditText edit, string error) {
			UiHelper.ShowKeyboard(edit);
			edit.Error = error;
		}

		#endregion

        /// <summary>
        /// Runs on every attach to a window, so the screen is tracked again if the view is
        /// reattached.
        /// </summary>
        protected override void OnAttachedToWindow() {
            base.OnAttachedToWindow();
            VeltenexApplication.Logic.AnalyticsController.TrackAddReviewScreen();
        }
    }
}
