/*
 * Shows a screen for raising the bid on one auction: the constructor builds the layout and fills
 * it from the AuctionInfo it is given, showing the last price and the price one step higher.
 * Tapping the button starts a wait indicator and sends the bet request, keeping its handle in
 * _requestHandle. The response callback clears that handle, stops the wait, and then either shows
 * an error alert or records analytics and goes back. Cancel and the back key abort any pending
 * request through the same handle before navigating back. Server error strings are turned into
 * user messages through the private enum and dictionary.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Actions
{
    public class BetView : CustomScreenView
    {
        private const string ScreenTitle = "Сделать ставку";
        private const string currentPriceText = "Текущая цена: ";
        private const string userPriceText = "Ваша ставка: ";

        private const string LegalMessage = "Делая ставку вы соглашаетесь с";
        private const string LegalMessage2 = "правилами аукциона.";
        private const string UnknownErrorMessage = "Не удалось повысить ставку из за неизвестной ошибки.";

        private WebImageView _productImage;
        private TextView _productName;
        private TextView _currentPrice;
        private TextView _userPrice;
        private Button _doBet;

        /// <summary>
        /// Supplies the product, prices and id for both the display and the bet request. It is set
        /// once in the constructor.
        /// </summary>
        private AuctionInfo _auction;

        /// <summary>
        /// Non-null only while a bet request is in flight. The response callback clears it, and
        /// both exit paths abort it first.
        /// </summary>
        private IRequestAsyncHandle _requestHandle;

        public BetView(AuctionInfo auction) : base(LeftButtonTypes.Cancel, true)
        {
            _auction = auction;

            Title = ScreenTitle;

            // This rounded panel holds only the image and product name. The price labels, button
            // and legal text are added directly to ContentView below it.
            var contentLayout = new LinearLayout(Context) { Orientation = Orientation.Vertical};
            contentLayout.SetBackgroundDrawable(UiHelper.CreateRectDrawable(10));
            contentLayout.SetPaddingInDp(20);
            contentLayout.SetClipToPadding(false);
            ContentView.AddView(contentLayout);

            _productImage = new WebImageView(Context);
            contentLayout.AddView(_productImage, ViewGroup.LayoutParams.MatchParent, UiHelper.DpToPixels(200));

            _productName = new TextView(Context) { Gravity = GravityFlags.Center };
            _productName.PaintFlags |= PaintFlags.FakeBoldText;
            contentLayout.AddViewWithMarginsInDp(_productName, ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent, 10, 5);

            _currentPrice = new TextView(Context) { Gravity = GravityFlags.Center };
            _currentPrice.PaintFlags |= PaintFlags.FakeBoldText;
            _currentPrice.SetPaddingInDp(20);
            _currentPrice.SetBackgroundDrawable(UiHelper.CreateRectDrawable(10));
            ContentView.AddView(_currentPrice, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            _userPrice = new TextView(Context) { Gravity = GravityFlags.Center };
            _userPrice.PaintFlags |= PaintFlags.FakeBoldText;
            _userPrice.SetPaddingInDp(20);
            _userPrice.SetBackgroundDrawable(UiHelper.CreateRectDrawable(10));
            ContentView.AddView(_userPrice, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            _doBet = new Button(Context) { Text = ScreenTitle };
            _doBet.Click += HandleBet;
            ContentView.AddViewWithMarginsInDp(_doBet, ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent, 10, 5);

            var textView1 = new TextView(Context) { Gravity = GravityFlags.Center, Text = LegalMessage };
            ContentView.AddViewWithMarginsInDp(textView1, ViewGroup.LayoutParams.MatchParent,
               ViewGroup.LayoutParams.WrapContent, 10, 0);
            var textView2 = new TextView(Context) { Gravity = GravityFlags.Center, Text = LegalMessage2 };
            textView2.Click += HandleLegalClick;
            textView2.PaintFlags |= PaintFlags.UnderlineText;
            ContentView.AddViewWithMarginsInDp(textView2, ViewGroup.LayoutParams.MatchParent,
               ViewGroup.LayoutParams.WrapContent, 10, 0);


            _productImage.SetImageUrl(_auction.Product.Image.Original);
            _productName.Text = _auction.Product.NameWithBrand;
            // The format groups thousands, keeps at least one integer digit, shows up to two
            // decimals and appends a literal ruble suffix. For example, 1234.5 becomes "1,234.5 Р"
            // with comma grouping; the separator follows the current culture.
            _currentPrice.Text = currentPriceText + _auction.LastPrice.ToString("#,#0.##' Р'");
            // The offered bid is one step above the last price: LastPrice 100 and PriceStep 5 give
            // 105.
            _userPrice.Text = userPriceText + (_auction.LastPrice + _auction.PriceStep).ToString("#,#0.##' Р'");
        }

        private void HandleLegalClick(object sender, EventArgs e)
        {
            var view = new AuctionRulesView();
            view.Navigate();
        }

        private void HandleBet(object sender, EventArgs e)
        {
            // The wait indicator starts before the request so it covers the whole round trip;
            // HandleRaiseAuctionBet stops it.
            StartWait(true);
            // The request carries the auction id and the last price shown on screen. The returned
            // handle is what cancel and back use to abort it.
            _requestHandle = VeltenexApplication.Logic.CommunicationController.RaiseAuctionBet(_auction.Id, _auction.LastPrice, HandleRaiseAuctionBet);
        }

        private void HandleRaiseAuctionBet(Response<object> response, object state)
        {
            // The handle is cleared first so the exit paths do not abort a finished request.
            // StopWait is posted so that UI work runs on the view's thread.
            _requestHandle = null;
            Post(StopWait);
            if (response.Error != null)
            {
                string message = UnknownErrorMessage;
                AuctionBetError error;
                // Enum.TryParse matches the error string against AuctionBetError member names.
                // Text that does not parse keeps the generic unknown-error message.
                if (Enum.TryParse(response.Error, out error))
                {
                    message = _errorMessages[error];
                }
                // On failure NavigateBack is handed to the alert helper, while the success path
                // posts NavigateBack directly.
                AlertHelper.ShowAlertOnUiThread(message, NavigateBack, "Закрыть", "Ошибка");
            }
            else
            {
                // Only a successful bet is tracked, with the user id, product name and the auction
                // id as a string.
                VeltenexApplication.Logic.AnalyticsController.TrackBet(VeltenexApplication.Logic.UserId, 
                    _auction.Product.NameWithBrand, 
                    _auction.Id.ToString());
                
                Post(NavigateBack);
            }
        }

        protected override void OnLeftButtonClick()
        {
            base.OnLeftButtonClick();
            // Any in-flight request is aborted and forgotten before leaving. OnBackPressed repeats
            // the same steps, so both ways out behave alike.
            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }
            NavigateBack();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // The screen view is tracked each time the view is attached to a window, not once per
            // construction.
            VeltenexApplication.Logic.AnalyticsController.TrackBetScreen(VeltenexApplication.Logic.UserId);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }
            NavigateBack();
        }

        /// <summary>
        /// Member names must equal the strings returned in response.Error for TryParse to match
        /// them.
        /// </summary>
        private enum AuctionBetError
        {
            // Не удалось определить ID аукциона
            InvalidAuctionId,
            // Аукцион истек
            AuctionIsExpired,
            // Ставка сделана вторая подряд, нельзя
            AuctionDoubleBet,
            // Нельзя делать ставки чаще, чем раз в N секунд
            AuctionTooFast,
            // Ставка уже была сделана, нельзя еще раз
            AuctionAlreadyRaised
        };

        /// <summary>
        /// Holds one message per AuctionBetError member, looked up by the parsed error in
        /// HandleRaiseAuctionBet.
        /// </summary>
        private static readonly Dictionary<AuctionBetError, string> _errorMessages = new Dictionary<AuctionBetError, string>()
        {
            {AuctionBetError.AuctionAlreadyRaised, "Кто-то уже сделал эту ставку"},
            {AuctionBetError.AuctionDoubleBet, "Нельзя делать две ставки подряд"},
            {AuctionBetError.AuctionIsExpired, "Аукцион уже завершен"},
            {AuctionBetError.AuctionTooFast, "Нельзя делать ставки чаще, чем раз в N минут"},
            {AuctionBetError.InvalidAuctionId, "Указан несуществующий аукцион"}
        };
    }
}
