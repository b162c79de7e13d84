/*
 * Shows one order's details in a scrolling screen and lets the user re-add its products to the
 * basket. When the screen first loads, it requests the order by id. When the order arrives, it
 * builds one ProructCell per item, and each cell requests its product's details on its own. If the
 * order names a pickup store, the store list for the order's region is fetched before the labels
 * are filled in. Once every cell reports loaded details, the retry button is enabled. The pending
 * order or store request is held in _requestHandle so back navigation can abort it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Logic;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Android.Phone.Screens.Buy;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using ZXing;
using ZXing.Common;

namespace Veltenex.Client.Android.Phone.Screens.Orders
{
	public class OrderDetailsView : CustomScreenView
	{
		#region ProructCell

		/// <summary>
		/// Row for one order item: a photo on the left, and the name above the price and quantity.
		/// Assigning Product fills the labels and starts a product-details request, and a
		/// successful response is passed to the owner through the constructor callback.
		/// </summary>
		class ProructCell : LinearLayout
		{
			WebImageView _productPhoto;
			TextView     _productNameLabel;
			TextView     _countLabel;
			TextView     _itemPriceLabel;
			OrderDetailsItem _product;
			/// <summary>
			/// Called on the UI thread with the loaded details, and only when the request succeeds;
			/// a failed item never reaches the owner.
			/// </summary>
			readonly Action<ProductDetails> _onProductLoad;

			public ProructCell(Context context, Action<ProductDetails> onProductLoad) : base(context)
			{
				_onProductLoad = onProductLoad;

				SetBackgroundDrawable(UiHelper.CreateRectDrawable(0, 1));
				SetVerticalGravity(GravityFlags.CenterVertical);

				_productPhoto = new WebImageView(Context);

				UiHelper.SetPaddingInDp(_productPhoto, 14, 7);
				UiHelper.AddViewInDp(this, _productPhoto, 70, 60);

				var container = new LinearLayout(Context);
				container.Orientation = Orientation.Vertical;

				UiHelper.AddViewWithMarginsAndWeightInDp(this, container, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0, 3, 1f);

				_productNameLabel = new TextView(Context);
				_productNameLabel.Typeface = FontsHelper.RobotoRegular;
				_productNameLabel.SetTextSize(ComplexUnitType.Sp, 14);
				UiHelper.AddViewInDpWithWeight(container, _productNameLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1f);

				var priceCountContainer = new LinearLayout(Context);
				container.AddView(priceCountContainer, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

				_itemPriceLabel = new TextView(Context);
				_itemPriceLabel.Typeface = FontsHelper.RobotoBold;
				_itemPriceLabel.SetTextSize(ComplexUnitType.Sp, 14);
				priceCountContainer.AddView(_itemPriceLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

				_countLabel = new TextView(Context);
				_countLabel.Typeface = FontsHelper.RobotoRegular;
				_countLabel.SetTextSize(ComplexUnitType.Sp, 14);
				UiHelper.SetPaddingInDp(_countLabel, 14, 0);
				priceCountContainer.AddView(_countLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			}

			public OrderDetailsItem Product
			{
				get { return _product; }
				// The setter refreshes the row at once, so the row shows whatever was assigned
				// last; a null value would fail inside Update.
				set 
				{ 
					_product = value;
					Update();
				}
			}

			/// <summary>
			/// Shows the unit price net of discount, and treats a null discount as zero. For
			/// example, Price 1500 and Discount 200 give 1300, which the format prints with group
			/// separators, no more than two decimals and a fixed trailing symbol. The loading
			/// indicator stays on until the details callback hides it.
			/// </summary>
			public void Update()
			{
				_productNameLabel.Text = _product.Name;
				_countLabel.Text = "(" + _product.Qty + " шт.)";
				_itemPriceLabel.Text = (_product.Price - (_product.Discount ?? 0)).ToString("#,#0.##' \uF888'");
				_productPhoto.ShowIndicator();

				// Product details are looked up for the user's current region, not the order's
				// region.
				VeltenexApplication.Logic.CommunicationController.GetProductDetails(
					VeltenexApplication.Logic.UserRegion.Id, _product.Id, OnProductDetailsLoaded);
			}

			/// <summary>
			/// Runs on the thread that delivers the response, so all view work is posted back to
			/// the UI thread.
			/// </summary>
			void OnProductDetailsLoaded(Response<ProductDetails> response, object state)
			{
				if (response.Result != null)
				{
					var product = response.Result;
					// Sets the basket quantity to the ordered quantity, so re-adding the order
					// puts back the same count of each item.
					product.CountInBasket = _product.Qty;

					UiHelper.RunOnUiThread(() =>
						{
							_onProductLoad.Invoke(product);
							_productPhoto.HideIndicator();
							_productPhoto.SetImageUrl(product.PreviewSmallPhoto);
						});
				}
				else
				{
					// On failure only the indicator is hidden; the photo stays empty and the owner
					// is not told.
					UiHelper.RunOnUiThread(_productPhoto.HideIndicator);
				}
			}
		}

		#endregion

		/// <summary>
		/// User-visible texts for the labels, buttons and alerts on this screen.
		/// </summary>
		const string OrderFromData = "Заказ от ";
		const string UserOrderTitle = "Ваш заказ";
		const string OrderCostTitle = "Стоимость товаров";
		const string OrderDeliveryTitle = "Доставка";
		const string TotalCostTitle = "Итого:";
		const string RetryOrderDataTitle = "Повторить заказ";
		const string CancelOrderButtonTitle = "Отменить заказ";
		const string UserSaveCost = "Вы сэкономили {0}";

		/// <summary>
		/// Compared with OrderDetails.StatusCode to pick the status text color.
		/// </summary>
		const string OrderStatusReady = "ready";
		const string OrderStatusRejected = "rejected";
		const string OrderStatusCompleted = "completed";

		const string DataLoadErrorMessage = "Невозможно загрузить данные";
		/// <summary>
		/// Shipping method code for which the barcode button is shown.
		/// </summary>
		const string ShippingMethodStorePickup = "StorePickup";
		const string CannotRetryErrorMessage = "Невозможно повторить заказ, т.к. товар отсутствует в акциях указанного города";
		const string UnknownErrorMessage = "Произошла непредвиденная ошибка";
		const string CancelOrderAlertTitle = "Отменить заказ";
		const string CancelOrderAlertYesButtonTitle = "Да";
		const string CancelOrderAlertNoButtonTitle = "Нет";

		const string CancelOrderLabel = "Отменить заказ Вы сможете по телефону 8-800-000-0-000";

		/// <summary>
		/// Maps server error codes from a cancel request to user messages; any code not listed
		/// falls back to UnknownErrorMessage.
		/// </summary>
		readonly Dictionary<string, string> _errorMessages = new Dictionary<string, string>
			{
				{"InvalidOrderId", "Указан идентификатор несуществующего заказа"},
				{"CantCancelOrder", "Невозможно отменить заказ"}
			};

		/// <summary>
		/// Turns shipping method codes into display text. UpdateLabels looks codes up with the
		/// indexer, so a code that is not a key throws.
		/// </summary>
		readonly Dictionary<string, string> _shippingMethods = new Dictionary<string, string>
			{
				{"StorePickup", "самовывоз"},
				{"Courier", "доставка курьером"}
			};

		/// <summary>
		/// Turns billing method codes into display text, with the same indexer lookup and the same
		/// throw for unknown codes.
		/// </summary>
		readonly Dictionary<string, string> _billingMethods = new Dictionary<string, string>
			{
				{"Store", "оплата в магазине"},
				{"CashOnDelivery", "оплата наличными курьеру"},
				{"GiftCard", "оплата подарочной картой"}
			};

		TextView _statusTitle;
		TextView _statusInfo;
		TextView _statusDate;
		TextView _productCost;
		TextView _youOrderTitle;
		TextView _costTitle;
		TextView _shippingTitle;
		TextView _shippingCost;
		TextView _shippingInfo;
		TextView _summaryTitle;
		TextView _summaryCost;
		TextView _billingType;
		Button	 _retryButton;

		/// <summary>
		/// Order id given to the constructor, used for both the load request and the cancel
		/// request.
		/// </summary>
		int				   _orderId;
		/// <summary>
		/// Pickup store found in the region's store list; it stays null when the order has no store
		/// or no store matches.
		/// </summary>
		StoreInfo          _storeInfo;
		OrderDetails       _orderDetails;
		/// <summary>
		/// Details gathered from item cells, in the order their responses arrive; this is the list
		/// handed to the basket on retry.
		/// </summary>
		List<ProductDetails> _products;
		/// <summary>
		/// Latest outstanding order or store request, aborted when the user leaves the screen.
		/// </summary>
		IRequestAsyncHandle _requestHandle;
		/// <summary>
		/// Barcode popup while it exists; its dismiss handler sets it back to null.
		/// </summary>
		PopupWindow        _popup;

		LinearLayout _productsLayout;
		TextView _qrButton;

		/// <summary>
		/// Builds the whole layout from top to bottom: a status row, the barcode button, the
		/// product rows, then the cost, shipping and total rows, the billing line, the retry button
		/// and the cancel note. The views stay empty until the order arrives.
		/// </summary>
		public OrderDetailsView(int orderId) : base(true)
		{
			_orderId = orderId;
			_products = new List<ProductDetails>();

			var statusContainer = new LinearLayout(Context);
			statusContainer.Orientation = Orientation.Horizontal;
			statusContainer.SetBackgroundDrawable(UiHelper.CreateRectDrawable(0, 1));
			UiHelper.SetPaddingInDp(statusContainer, 14, 0);
			statusContainer.SetVerticalGravity(GravityFlags.CenterVertical);
			UiHelper.AddViewWithMarginsInDp(ContentView, statusContainer, ViewGroup.LayoutParams.MatchParent, 30, 14, 14, 14, 0);

			_statusTitle = new TextView(Context);
			_statusTitle.Text = OrderFromData;
			_statusTitle.Typeface = FontsHelper.RobotoRegular;
			_statusTitle.SetTextSize(ComplexUnitType.Sp, 11);
			statusContainer.AddView(_statusTitle);

			_statusDate = new TextView(Context);
			_statusDate.Typeface = FontsHelper.RobotoRegular;
			_statusDate.SetTextSize(ComplexUnitType.Sp, 11);
			UiHelper.AddViewInDpWithWeight(statusContainer, _statusDate, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1f);

			_statusInfo = new TextView(Context);
			_statusInfo.Typeface = FontsHelper.RobotoRegular;
			_statusInfo.SetTextSize(ComplexUnitType.Sp, 11);
			statusContainer.AddView(_statusInfo, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

			_qrButton = new TextView(Context);
			_qrButton.Text = "Штрих-код для самовывоза";
			_qrButton.Typeface = FontsHelper.RobotoRegular;
			_qrButton.SetTextSize(ComplexUnitType.Sp, 11);
			_qrButton.SetBackgroundResource(Resource.Drawable.phoneCell);
			UiHelper.SetPaddingInDp(_qrButton, 14, 0);
			_qrButton.Gravity = GravityFlags.CenterVertical;
			_qrButton.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ImageRightArrow, 0);
			_qrButton.Click += HandleQrButtonClick;
			UiHelper.AddViewWithMarginsInDp(ContentView, _qrButton, ViewGroup.LayoutParams.MatchParent, 30, 14, 0);

			_productsLayout = new LinearLayout(Context);
			_productsLayout.Orientation = Orientation.Vertical;
			UiHelper.SetPaddingInDp(_productsLayout, 14);
			ContentView.AddView(_productsLayout, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			_youOrderTitle = new TextView(Context);
			_youOrderTitle.Text = UserOrderTitle;
			_youOrderTitle.Typeface = FontsHelper.RobotoLightItalic;
			_youOrderTitle.SetTextSize(ComplexUnitType.Sp, 16);
			UiHelper.SetPaddingInDp(_youOrderTitle, 28, 0);
			ContentView.AddView(_youOrderTitle);

			var productCostContainer = new LinearLayout(Context);
			productCostContainer.Orientation = Orientation.Horizontal;
			UiHelper.SetPaddingInDp(productCostContainer, 28, 0);
			ContentView.AddView(productCostContainer);

			_costTitle = new TextView(Context);
			_costTitle.Text = OrderCostTitle;
			_costTitle.Typeface = FontsHelper.RobotoRegular;
			_costTitle.SetTextSize(ComplexUnitType.Sp, 14);
			productCostContainer.AddView(_costTitle);

			_productCost = new TextView(Context);
			_productCost.Typeface = FontsHelper.RobotoBold;
			_productCost.SetTextSize(ComplexUnitType.Sp, 14);
			_productCost.Gravity = GravityFlags.Right;
			UiHelper.AddViewInDpWithWeight(productCostContainer, _productCost, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 1f);

			var shippingContainer = new LinearLayout(Context);
			shippingContainer.Orientation = Orientation.Horizontal;
			UiHelper.SetPaddingInDp(shippingContainer, 28, 0);
			ContentView.AddView(shippingContainer);

			_shippingTitle = new TextView(Context);
			_shippingTitle.Text = OrderDeliveryTitle;
			_shippingTitle.Typeface = FontsHelper.RobotoRegular;
			_shippingTitle.SetTextSize(ComplexUnitType.Sp, 14);
			shippingContainer.AddView(_shippingTitle);

			_shippingCost = new TextView(Context);
			_shippingCost.Typeface = FontsHelper.RobotoBold;
			_shippingCost.SetTextSize(ComplexUnitType.Sp, 14);
			_shippingCost.Gravity = GravityFlags.Right;
			UiHelper.AddViewInDpWithWeight(shippingContainer, _shippingCost, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 1f);

			_shippingInfo = new TextView(Context);
			_shippingInfo.Typeface = FontsHelper.RobotoLight;
			_shippingInfo.SetTextSize(ComplexUnitType.Sp, 12);
			UiHelper.SetPaddingInDp(_shippingInfo, 28, 0);
			ContentView.AddView(_shippingInfo);

            var line = new global::Android.Views.View(Context);
            line.SetBackgroundColor(UiHelper.RgbColor(0x282828));
            UiHelper.AddViewWithMarginsInDp(ContentView, line, ViewGroup.LayoutParams.MatchParent, 1, 28, 7);

			var totalCostContainer = new LinearLayout(Context);
			totalCostContainer.Orientation = Orientation.Horizontal;
			UiHelper.SetPaddingInDp(totalCostContainer, 28, 0);
			ContentView.AddView(totalCostContainer);

			_summaryTitle = new TextView(Context);
			_summaryTitle.Text = TotalCostTitle;
			_summaryTitle.Typeface = FontsHelper.RobotoRegular;
			_summaryTitle.SetTextSize(ComplexUnitType.Sp, 14);
			totalCostContainer.AddView(_summaryTitle);

			_summaryCost = new TextView(Context);
			_summaryCost.Typeface = FontsHelper.RobotoBold;
			_summaryCost.SetTextSize(ComplexUnitType.Sp, 14);
			_summaryCost.Gravity = GravityFlags.Right;
			UiHelper.AddViewInDpWithWeight(totalCostContainer, _summaryCost, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 1f);

			_billingType = new TextView(Context);
			_billingType.Typeface = FontsHelper.RobotoLight;
			_billingType.SetTextSize(ComplexUnitType.Sp, 12);
			UiHelper.SetPaddingInDp(_billingType, 28, 0);
			ContentView.AddView(_billingType);

			_retryButton = new Button(Context);
			_retryButton.SetHeight(UiHelper.DpToPixels(42));
			_retryButton.Text = RetryOrderDataTitle;
			_retryButton.Typeface = FontsHelper.RobotoRegular;
			_retryButton.Click += OnRetryClicked;
			// Stays disabled until HandleLoadProductDetails has a details object for every item.
			_retryButton.Enabled = false;
			UiHelper.AddViewWithMarginsInDp(ContentView, _retryButton, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 28, 14);

			var cancelOrderLabel = new TextView(Context);
			cancelOrderLabel.Text = CancelOrderLabel;
			cancelOrderLabel.Typeface = FontsHelper.RobotoRegular;
			cancelOrderLabel.SetTextSize(ComplexUnitType.Sp, 14);
			cancelOrderLabel.Gravity = GravityFlags.Center;
			// Makes the phone number in the label tappable.
			cancelOrderLabel.AutoLinkMask = MatchOptions.PhoneNumbers;
			UiHelper.AddViewWithMarginsInDp(ContentView, cancelOrderLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 28, 0, 28, 14);
		}

		/// <summary>
		/// Encodes the order's IncrementId as a CODE_128 barcode as wide as the screen and a third
		/// as tall; a 1080 pixel wide screen gives a 1080 by 360 image. The image is shown in a
		/// full-screen popup with a semi-transparent background. Tapping the image dismisses the
		/// popup. Dismissal clears the image before recycling the bitmap, so the view never draws a
		/// recycled bitmap.
		/// </summary>
		void HandleQrButtonClick(object sender, EventArgs e)
		{
			var width = UiHelper.AppScreenSize.X;
			var height = UiHelper.AppScreenSize.Y;
			var options = new EncodingOptions
				               {
					               Width = width,
					               Height = width / 3
				               };
			var writer = new BarcodeWriter
				               {
					               Options = options,
					               Format = BarcodeFormat.CODE_128
				               };

			// Reads _orderDetails, which is set before UpdateLabels makes the button visible.
			var bitmap = writer.Write(_orderDetails.IncrementId);

			var image = new ImageView(Context);
			image.SetImageBitmap(bitmap);

			_popup = new PopupWindow(image, width, height);
			_popup.Focusable = false;
			_popup.SetBackgroundDrawable(new ColorDrawable(new Color(0x7F000000)));
			_popup.OutsideTouchable = true;
			_popup.Touchable = true;
			_popup.DismissEvent += (s, ev) =>
				{
					image.SetImageBitmap(null);
					bitmap.Recycle();
					_popup = null;
				};
			image.Click += (s, ev) => { _popup.Dismiss(); };
			_popup.ShowAtLocation(this, GravityFlags.Bottom, 0, 0);
		}

		protected override void OnFirstLoad()
		{
			base.OnFirstLoad();
			GetOrderDetails();
		}

		 /// <summary>
		 /// Hides the content and shows the wait indicator, then requests the order. It is also the
		 /// retry action of the load-error alert.
		 /// </summary>
		 void GetOrderDetails()
		{
			StartWait(false);
			ContentView.Visibility = ViewStates.Invisible;

			_requestHandle = VeltenexApplication.Logic.CommunicationController.GetOrderDetails(_orderId, OnOrderDetailsReceived);
		}

		/// <summary>
		/// Store lookups use the order's RegionId. The method is also the retry action of its own
		/// error alert.
		/// </summary>
		void GetStoreInfo()
		{
			ContentView.Visibility = ViewStates.Invisible;
			StartWait(false);

			var regionId = _orderDetails.RegionId;

			_requestHandle = VeltenexApplication.Logic.GetStores(regionId, OnStoreListReceived);
		}

		/// <summary>
		/// Fills every label once the order, and the store if one is needed, are known. The address
		/// is the matched store's address, formatted against the user's region name; when no store
		/// was found it is the order's shipping address. The product cost is Subtotal minus
		/// Discount, so 2000 and 300 show 1700, while Total shows GrandTotal as sent. The barcode
		/// button is shown only for store pickup.
		/// </summary>
		void UpdateLabels()
		{
			ContentView.Visibility = ViewStates.Visible;
			Title = _orderDetails.IncrementId;
			VeltenexApplication.NavigationController.UpdateActionBar();
			UpdateStatus();

			var shippingMethod = _shippingMethods[_orderDetails.Shipping.Method];
			var address = _storeInfo != null ? _storeInfo.GetAddressWithOutIndexAndCity(VeltenexApplication.Logic.UserRegion.Name) : _orderDetails.ShippingAddress.ToString();
			_shippingInfo.Text = string.Format("{0} {1}", shippingMethod, address);
			_shippingCost.Text = _orderDetails.ShippingCost.ToString("#,#0.##' \uF888'");
			_summaryCost.Text = _orderDetails.GrandTotal.ToString("#,#0.##' \uF888'");
			var price = _orderDetails.Subtotal - _orderDetails.Discount;
			_productCost.Text = price.ToString("#,#0.##' \uF888'");
			_qrButton.Visibility = _orderDetails.Shipping.Method == ShippingMethodStorePickup ? ViewStates.Visible : ViewStates.Gone;
			UpdateBillingInfo();
		}

		/// <summary>
		/// Shows the placement date and the lower-cased status text. The text color depends on
		/// StatusCode: one color for ready, one for rejected, and a third for every other code.
		/// </summary>
		void UpdateStatus()
		{
			_statusDate.Text = _orderDetails.PlacedAt.ToShortDateString();
			_statusInfo.Text = _orderDetails.Status.ToLower();

			if (_orderDetails.StatusCode == OrderStatusReady)
			{
				_statusInfo.SetTextColor(new Color(unchecked((int)0x80C864C9)));
			}
			else if (_orderDetails.StatusCode == OrderStatusRejected)
			{
				_statusInfo.SetTextColor(new Color(unchecked((int)0x8023EBEC)));
			}
			else
			{
				_statusInfo.SetTextColor(new Color(unchecked((int)0x80646465)));
			}
		}

		/// <summary>
		/// When billing options are present, the card number is appended after " #".
		/// </summary>
		void UpdateBillingInfo()
		{
			_billingType.Text = _billingMethods[_orderDetails.Billing.Method];

			if (_orderDetails.Billing.Options != null)
			{
				_billingType.Text += " #" + _orderDetails.Billing.Options.CardNumber;
			}
		}

		/// <summary>
		/// Posts to the UI thread because the callback can come from another thread. A null result
		/// or any error shows a retry alert and leaves the content hidden. Otherwise the product
		/// rows are built at once, and the labels are filled either now or after the store list
		/// arrives.
		/// </summary>
		void OnOrderDetailsReceived(Response<OrderDetails> response, object state)
		{
			Post(() =>
				{
					if (response.Result == null || response.Error != null)
					{
						AlertHelper.ShowAlert(DataLoadErrorMessage, GetOrderDetails, "Закрыть", "Ошибка");
						StopWait();

						return;
					}

					_orderDetails = response.Result;
					ShowProductList();

					// Reads Shipping.Options without a null check, so it expects every order to
					// carry shipping options.
					if (_orderDetails.Shipping.Options.StoreId != null)
					{
						GetStoreInfo();
					}
					else
					{
						StopWait();
						UpdateLabels();
					}
				});
		}

		/// <summary>
		/// Adds a row for each item. Each row's request starts when its Product is assigned, so
		/// rows fill in independently of the labels.
		/// </summary>
		void ShowProductList()
		{
			foreach (var stub in _orderDetails.Items)
			{
				var cell = new ProructCell(Context, HandleLoadProductDetails);
				cell.Product = stub;
				_productsLayout.AddView(cell, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			}
		}

		/// <summary>
		/// Enables retry when the count of collected details equals the item count. For example,
		/// with three items the third successful callback enables the button. A failed item keeps
		/// the count short, so the button stays disabled.
		/// </summary>
		void HandleLoadProductDetails(ProductDetails product)
		{
			_products.Add(product);

			if (_products.Count == _orderDetails.Items.Count)
			{
				_retryButton.Enabled = true;
			}
		}

		/// <summary>
		/// Only a null result is treated as failure here. A store id with no match leaves
		/// _storeInfo null, and UpdateLabels then falls back to the shipping address.
		/// </summary>
		void OnStoreListReceived(Response<StoreList> response, object state)
		{
			Post(() =>
				{
					if (response.Result == null)
					{
						AlertHelper.ShowAlert(DataLoadErrorMessage, GetStoreInfo, "Закрыть", "Ошибка");
						StopWait();

						return;
					}
					var storeId = _orderDetails.Shipping.Options.StoreId;
					_storeInfo = response.Result.Stores.FirstOrDefault(s => storeId == s.Id);
					StopWait();
					UpdateLabels();
				});
		}

		void OnCancelClicked(object sender, EventArgs e)
		{
			ShowCancelAlert();
		}

		/// <summary>
		/// Asks for confirmation with the order title as the message; choosing the yes button
		/// starts the cancel request.
		/// </summary>
		void ShowCancelAlert()
		{
			AlertHelper.ShowAlert(Title, OnCancelAlertClicked, CancelOrderAlertYesButtonTitle, CancelOrderAlertTitle, null, CancelOrderAlertNoButtonTitle);
		}

		void OnCancelAlertClicked()
		{
			StartWait(false);

			VeltenexApplication.Logic.CommunicationController.CancelOrder(_orderId, OnOrderCanceled);
		}

		/// <summary>
		/// Any error code is shown as an alert and the user stays on the screen; success closes the
		/// screen.
		/// </summary>
		void OnOrderCanceled(Response<object> response, object state)
		{
			Post(() =>
				{
					StopWait();

					if (response.Error != null)
					{
						if (_errorMessages.ContainsKey(response.Error))
						{
							AlertHelper.ShowAlert(_errorMessages[ response.Error ], null, "Закрыть", "Ошибка");
						}
						else
						{
							AlertHelper.ShowAlert(UnknownErrorMessage, null, "Закрыть", "Ошибка");
						}
					}
					else
					{
						NavigateBack();
					}
				});
		}

		/// <summary>
		/// Passes the collected details, whose basket counts equal the ordered quantities, to the
		/// shared basket.
		/// </summary>
		void OnRetryClicked(object sender, EventArgs e)
		{
			BasketView.Instance.AddProducts(_products);
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			// Sends a screen-view event with the user id each time the view is attached to a
			// window.
			VeltenexApplication.Logic.AnalyticsController.TrackOrderInfoScreen(VeltenexApplication.Logic.UserId);
		}

		/// <summary>
		/// Aborts any pending order or store request before going back, so a late response does not
		/// act on a closed screen.
		/// </summary>
		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();

			if (_requestHandle != null)
			{
				_requestHandle.Abort();
				_requestHandle = null;
			}

			NavigateBack();
		}

		/// <summary>
		/// A visible barcode popup takes the back press: it is dismissed and the screen stays.
		/// Otherwise any leftover popup reference is cleared, any pending request is aborted, and
		/// the screen goes back.
		/// </summary>
		public override void OnBackPressed()
		{
			base.OnBackPressed();

			if (_popup != null)
			{
				if (_popup.IsShowing)
				{
					_popup.Dismiss();

					return;
				}

				_popup = null;
			}

			if (_requestHandle != null)
			{
				_requestHandle.Abort();
				_requestHandle = null;
			}

			NavigateBack();
		}
	}
}
