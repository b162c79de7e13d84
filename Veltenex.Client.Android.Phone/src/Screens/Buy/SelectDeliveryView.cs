/*
 * Builds a screen where the user picks how to receive an order: pickup at one of the given stores,
 * or courier delivery to a saved address within a delivery zone. The constructor lays out two
 * tabs, a store list and an address list, and chooses the starting tab from the allowed
 * delivery-type flags. The class also serves as the address list's adapter over _addresses. On
 * first load it requests the region's stores and then the user's address book; each callback posts
 * its UI work back to the view and clears _requestHandle, which back navigation aborts. Adding an
 * address goes through a dialog and an upsert request, and an invalid-address error leads to a
 * validation request whose messages land on the fields. Accepting fills DeliveryAddress, raises
 * Accept and navigates back, while GetState and SetState snapshot the chosen values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Communication = Veltenex.Client.Common.Logic.Services.Communication;

namespace Veltenex.Client.Android.Phone.Screens.Buy
{
	/// <summary>
	/// Экран выбора пункта выдачи
	/// </summary>
	public class SelectDeliveryView : CustomScreenView, IListAdapter
	{
		#region Constructors

		/// <summary>
		/// Создает экран выбора пункта выдачи
		/// </summary>
		/// <param name="deliveryTypes">Доступные типы доставки</param>
		/// <param name="storesIds">Идентификаторы пунктов выдачи</param>
		/// <param name="deliveryType">Выбранных тип доставки</param>
		/// <param name="pickUpZones">Зоны пункта выдачи</param>
		/// <param name="zoneId">Зона выбранного адреса доставки</param>
		/// <param name="storeId">Отмеченный по умолчанию пункт самовывоза</param>
		/// <param name="address">Отмеченый по умолчанию адрес</param> 
		public SelectDeliveryView(DeliveryType deliveryTypes, IEnumerable<int> storesIds, DeliveryType deliveryType = DeliveryType.None,
			IEnumerable<ShippingOption> pickUpZones = null, int zoneId = -1, int? storeId = null, LooseAddress address = null)
			: base(false)
		{
			// StoreId, DeliveryDetailAddress and ZoneId start as the caller's defaults. Later
			// steps may replace them once the zones, stores and addresses are known.
			_storesIds = storesIds;
			StoreId = storeId;
			DeliveryDetailAddress = address;
			ZoneId = zoneId;
			// A null zone list becomes an empty list, so later code can use _zones.Count and
			// indexing without null checks.
			if (pickUpZones != null)
				_zones = pickUpZones.ToList();
			else
				_zones = new List<ShippingOption>();
			Title = ScreenTiltle;
			// Half the screen width, converted by UiHelper.PixelsToDp, minus one for the 1-wide
			// separator added between the two halves.
			int width = UiHelper.PixelsToDp(UiHelper.AppScreenSize.X / 2) - 1;

			_tabsLayout = new LinearLayout(Context);
			_tabsLayout.SetGravity(GravityFlags.Center);
			_tabsLayout.SetBackgroundDrawable(UiHelper.CreateRectDrawable(UiHelper.RgbColor(0x3C3C3C), UiHelper.RgbColor(0x282828), 0, 0, 0, 0, 1));
			UiHelper.AddViewInDp(ContentView, _tabsLayout, LinearLayout.LayoutParams.MatchParent, 40);
			
			FrameLayout layout1 = new FrameLayout(Context);
			UiHelper.AddViewInDp(_tabsLayout, layout1, width, LinearLayout.LayoutParams.MatchParent);
			View tabsSeparator = new View(Context);
			tabsSeparator.SetBackgroundColor(UiHelper.RgbColor(0xB4B4B4));
			UiHelper.AddViewInDp(_tabsLayout, tabsSeparator, 1, 20);
			FrameLayout layout2 = new FrameLayout(Context);
			UiHelper.AddViewInDp(_tabsLayout, layout2, width, LinearLayout.LayoutParams.MatchParent);

			_pickupTabButton = new TextView(Context, null, Resource.Attribute.VeltenexTextView);
			_pickupTabButton.Text = PickupTabTitle;
			// Pickup starts selected, but the DeliveryType assignment at the end of the
			// constructor resets the Selected flag on both tabs.
			_pickupTabButton.Selected = true;
			_pickupTabButton.Typeface = FontsHelper.RobotoMedium;
			_pickupTabButton.SetTextSize(ComplexUnitType.Sp, 12);
			_pickupTabButton.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Center);
			// Tab clicks only go through the DeliveryType setter, which swaps which list is
			// visible.
			_pickupTabButton.Click += (sender, e) => DeliveryType = DeliveryType.StorePickup;
			layout1.AddView(_pickupTabButton);

			_deliveryTabButton = new TextView(Context, null, Resource.Attribute.VeltenexTextView) { Text = DeliveryTabTitle };
			_deliveryTabButton.Typeface = FontsHelper.RobotoMedium;
			_deliveryTabButton.SetTextSize(ComplexUnitType.Sp, 12); 
			_deliveryTabButton.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Center);
			_deliveryTabButton.Click += (sender, e) => DeliveryType = DeliveryType.Courier;
			layout2.AddView(_deliveryTabButton);

			var pickupInfoView = new LinearLayout(Context);
			pickupInfoView.Orientation = Orientation.Vertical;
			pickupInfoView.SetPaddingInDp(14, 14, 14, 10);
			CultureInfo proposalDateFormatter = (CultureInfo) CultureInfo.CurrentCulture.Clone();
			proposalDateFormatter.DateTimeFormat.MonthNames = MonthNames;
			CultureInfo selectionDateFormatter = (CultureInfo) CultureInfo.CurrentCulture.Clone();
			selectionDateFormatter.DateTimeFormat.DayNames = DayNames;
			selectionDateFormatter.DateTimeFormat.MonthNames = MonthNames;

			var pickupInformation = new TextView(Context) {Text = StoresListTitle,
				Typeface = FontsHelper.RobotoLightItalic};
			pickupInformation.SetTextSize(ComplexUnitType.Sp, 16);
			UiHelper.AddViewWithMarginsInDp(pickupInfoView, pickupInformation, LinearLayout.LayoutParams.MatchParent,
				LinearLayout.LayoutParams.WrapContent, 14, 0);

			var pickupInfoFooterView = new LinearLayout(Context) {Orientation = Orientation.Vertical};

			_acceptPickUpButton = new Button(Context) {Text = "Принять", Typeface = FontsHelper.RobotoRegular};
			_acceptPickUpButton.SetTextSize(ComplexUnitType.Sp, 16);
			// Stays disabled until HandleOnSelect records a store, so accepting pickup needs a
			// chosen store first.
			_acceptPickUpButton.Enabled = false;
			_acceptPickUpButton.SetHeight(UiHelper.DpToPixels(42));
			_acceptPickUpButton.Click += (sender, e) => OnAcceptButtonClick();
			UiHelper.AddViewWithMarginsInDp(pickupInfoFooterView, _acceptPickUpButton, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent, 28, 20);

			// The store list gets its own header (title) and footer (accept button) views.
			_storeList = new StoreListView(Context, true, pickupInfoView, pickupInfoFooterView);
			UiHelper.AddViewInDpWithWeight(ContentView, _storeList, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 1);

			_addressList = new ListView(Context);
			_addressList.VerticalFadingEdgeEnabled = false;
			_addressList.Divider = null;
			_addressList.DividerHeight = 0;
			_addressList.CacheColorHint = Color.Transparent;
			_addressList.ItemClick += HandleAddressClick;
			_addressList.SetClipToPadding(false);
			_addressList.SetPaddingInDp(14);
			_addressList.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
			// Single choice makes SetItemChecked clear any previously checked row.
			_addressList.ChoiceMode = ChoiceMode.Single;

			// Both lists take weight 1 in ContentView, but the DeliveryType setter hides one of
			// them.
			UiHelper.AddViewInDpWithWeight(ContentView, _addressList, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 1);

			var deliveryInfoView = new LinearLayout(Context);
			deliveryInfoView.Orientation = Orientation.Vertical;
			deliveryInfoView.SetPaddingInDp(0, 0, 0, 14);
			var deliveryInfo = new TextView(Context);
			deliveryInfo.TextFormatted = Html.FromHtml(DeliveryInformation);
			deliveryInfo.Typeface = FontsHelper.RobotoRegular;
			deliveryInfo.SetTextSize(ComplexUnitType.Sp, 12);
			deliveryInfo.SetTextColor(UiHelper.RgbColor(0x505050));
			UiHelper.AddViewWithMarginsInDp(deliveryInfoView, deliveryInfo, LinearLayout.LayoutParams.MatchParent,
				LinearLayout.LayoutParams.WrapContent, 0, 0, 0, 10);

			var deliveryInfo2 = new TextView(Context) {Text = "Адрес доставки:",
				Typeface = FontsHelper.RobotoLightItalic};
			deliveryInfo2.SetTextSize(ComplexUnitType.Sp, 16);
			UiHelper.AddViewWithMarginsInDp(deliveryInfoView, deliveryInfo2, LinearLayout.LayoutParams.MatchParent,
				LinearLayout.LayoutParams.WrapContent, 14, 0);

			var deliveryInfoFooterView = new LinearLayout(Context);
			deliveryInfoFooterView.Orientation = Orientation.Vertical;

			var addAddressButton = new Button(Context) {Text = "Добавить новый",
				Typeface = FontsHelper.RobotoRegular};
			addAddressButton.SetTextSize(ComplexUnitType.Sp, 16);
			addAddressButton.SetHeight(UiHelper.DpToPixels(42));
			addAddressButton.Click += HandleAddAddressClick;
			UiHelper.AddViewWithMarginsInDp(deliveryInfoFooterView, addAddressButton, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent, 14);

			var zoneView = new LinearLayout(Context);
			zoneView.Orientation = Orientation.Horizontal;
			UiHelper.AddViewWithMarginsInDp(deliveryInfoFooterView, zoneView, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, -14, 0);

			var zonesTitle = new TextView(Context) {Text = "Зона доставки:",
				Typeface = FontsHelper.RobotoRegular};
			zonesTitle.SetTextSize(ComplexUnitType.Sp, 15);
			zonesTitle.SetTextColor(UiHelper.RgbColor(0x646464));
			UiHelper.AddViewWithMarginsInDp(zoneView, zonesTitle, LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent, 14, 0);

			_zoneField = new TextView(Context);

			_zoneField.SetSingleLine();
			_zoneField.Ellipsize = TextUtils.TruncateAt.End;
			
			// Opens a dialog listing zone titles in _zones order, so the tapped index picks both
			// the shown title and ZoneId from the same position.
			_zoneField.Click += (sender, e) =>
			{
				var zoneNames = _zones.Select(zone => zone.Title).ToList();

				var zonesAdapter = new ZonesAdapter(zoneNames);

				var builder = new AlertDialog.Builder(UiHelper.CurrentActivity);
				builder.SetCancelable(true);
				builder.SetAdapter(zonesAdapter, (s, ev) =>
				{
					_zoneField.Text = zoneNames[ev.Which];
					ZoneId = _zones[ev.Which].ZoneId;
				});

				builder.Show();
			};
			_zoneField.SetBackgroundResource(Resource.Drawable.Common_Spinner_TextBox);
			_zoneField.SetPaddingInDp(5, 0, 10, 4);
			_zoneField.Typeface = FontsHelper.RobotoRegular;
			_zoneField.SetTextSize(ComplexUnitType.Sp, 15);

			// Preselects the zone matching the caller's zoneId and falls back to the first zone,
			// overwriting ZoneId. For example, zones with ids 5 and 7 and zoneId -1 show zone 5's
			// title and set ZoneId to 5. With no zones the field stays blank and ZoneId keeps the
			// passed value.
			if (_zones.Count > 0)
			{
				var zone = _zones.Find(z => z.ZoneId == ZoneId);
				_zoneField.Text = (zone ?? _zones[0]).Title;
				if (zone == null)
				{
					ZoneId = _zones[0].ZoneId;
				}
			}

			UiHelper.AddViewWithMarginsAndWeightInDp(zoneView, _zoneField, LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent, 14, 0, 1);

			_acceptDeliveryButton = new Button(Context)
			{
				Text = "Принять", Typeface = FontsHelper.RobotoRegular
			};
			_acceptDeliveryButton.SetTextSize(ComplexUnitType.Sp, 16);
			// Enabled only after an address is tapped, or after a reload finds
			// DeliveryDetailAddress in the list, so courier accept has an address to format.
			_acceptDeliveryButton.Enabled = false;
			_acceptDeliveryButton.SetHeight(UiHelper.DpToPixels(42));
			_acceptDeliveryButton.Click += (sender, e) => OnAcceptButtonClick();
			UiHelper.AddViewWithMarginsInDp(deliveryInfoFooterView, _acceptDeliveryButton, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent, 14);
			
			// Header and footer are added as non-selectable, and before the adapter is set, as
			// older Android versions require. The header shifts list positions by one relative to
			// _addresses, which HandleAddressClick and HandleAdressesLoaded correct for.
			_addressList.AddHeaderView(deliveryInfoView, null, false);
			_addressList.AddFooterView(deliveryInfoFooterView, null, false);

			// The screen itself is the adapter. Its rows come from _addresses and refresh through
			// _dataSetObservable.
			_addressList.Adapter = this;

			// Pickup is dropped from the allowed flags when no store ids were given, which also
			// hides the tabs below.
			if (!_storesIds.Any())
				deliveryTypes &= ~DeliveryType.StorePickup;
			// Tabs show only when both pickup and courier remain allowed; otherwise the user sees
			// just one list.
			if (!deliveryTypes.HasFlag(DeliveryType.StorePickup) || !deliveryTypes.HasFlag(DeliveryType.Courier))
			{
				_tabsLayout.Visibility = ViewStates.Gone;
			}

			// The requested type wins if it is allowed. Otherwise the first set flag in
			// Enum.GetValues order (ascending numeric), skipping None, is used. If no flag is set,
			// DeliveryType is not assigned here.
			if (deliveryType != DeliveryType.None && deliveryTypes.HasFlag(deliveryType))
			{
				DeliveryType = deliveryType;
			}
			else
			{
				foreach (DeliveryType availableType in Enum.GetValues(deliveryTypes.GetType()))
				{
					if (deliveryTypes.HasFlag(availableType) && availableType != DeliveryType.None)
					{
						DeliveryType = availableType;
						break;
					}
				}
			}
		}

		#endregion

		#region Event handlers
		/// <summary>
		/// Возникает при согласии выбрать один из пунктов выдачи.
		/// </summary>
		public event Action Accept;
		#endregion

		#region Properties
		/// <summary>
		/// Идентификатор выбранного пункта выдачи
		/// </summary>
		public int? StoreId { get; private set; }

		/// <summary>
		/// Тип выбранной доставки
		/// </summary>
		public DeliveryType DeliveryType {
			// Derived from which list is visible rather than stored, so it returns only
			// StorePickup or Courier, never None.
			get
			{
				if (_addressList.Visibility == ViewStates.Gone)
				{
					return DeliveryType.StorePickup;	
				}
				return DeliveryType.Courier;
			}
			set
			{
				_deliveryTabButton.Selected = value == DeliveryType.Courier;
				_pickupTabButton.Selected = value == DeliveryType.StorePickup;

				// Any value other than StorePickup, including None, shows the address list and so
				// reads back as Courier.
				if (value == DeliveryType.StorePickup)
				{
					_addressList.Visibility = ViewStates.Gone;
					_storeList.Visibility = ViewStates.Visible;
				}
				else
				{
					_addressList.Visibility = ViewStates.Visible;
					_storeList.Visibility = ViewStates.Gone;
				}
			}
		}

		/// <summary>
		/// Идентификатор зоны доставки
		/// </summary>
		public int ZoneId { get; private set; }

		/// <summary>
		/// Сформированная строка адреса доставки
		/// </summary>
		public string DeliveryAddress { get; private set; }

		/// <summary>
		/// Реквизиты выбранного адреса
		/// </summary>
		public LooseAddress DeliveryDetailAddress { get; private set; }

		#endregion

		#region Protected methods

		/// <summary>
		/// Вызывается после первой загрузки экрана
		/// </summary>
		protected override void OnFirstLoad()
		{
			base.OnFirstLoad();
			// Store loading starts only here. The address book follows from HandleStoresLoaded
			// after the stores arrive.
			BeginLoadStores();
		}

		#endregion

		#region Private methods

		private void HandleAddressClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// e.Position counts the header row as 0, so the first address is at position 1. For
			// example, tapping position 3 picks _addresses[2].
			LooseAddress address = _addresses[e.Position - 1];
			DeliveryDetailAddress = address;
			_acceptDeliveryButton.Enabled = true;
			// SetItemChecked takes the list position, header included.
			_addressList.SetItemChecked(e.Position, true);
		}

		private void HandleAddAddressClick(object sender, EventArgs e)
		{
			ShowAddAddressDialog();
		}

		/// <summary>
		/// Applies the shared look and postal-address input type to a field, and hooks validation
		/// on focus loss through HandleFocusChange.
		/// </summary>
		void InitAddressField(EditTextWithError field)
		{
			field.SetBackgroundResource(Resource.Drawable.Common_Controls_TextBox);
			field.SetPaddingInDp(14, 0, 14, 5);
			field.InputType = InputTypes.ClassText | InputTypes.TextVariationPostalAddress;
			field.SetSingleLine();
			field.FocusChange += HandleFocusChange;
			field.Typeface = FontsHelper.RobotoRegular;
			field.SetTextSize(ComplexUnitType.Sp, 15);
			field.SetTextColor(UiHelper.RgbColor(0x646464));
		}

		private void ShowAddAddressDialog()
		{
			// Builds fresh fields on every call and stores them in _cityField, _streetField,
			// _houseField and _roomField, which OnAddButtonClick and the validation callback read
			// afterwards.
			var addView = new LinearLayout(Context);
			addView.Orientation = Orientation.Vertical;
			addView.SetPaddingInDp(7);

			_cityField = new EditTextWithError(Context);
			_cityField.Hint = CityFieldHint;
			// City is prefilled with the current user region name.
			_cityField.Text = VeltenexApplication.Logic.UserRegion.Name;
			InitAddressField(_cityField);
			UiHelper.AddViewWithMarginsInDp(addView, _cityField, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 7);

			_streetField = new EditTextWithError(Context);
			_streetField.Hint = StreetFieldHint;
			InitAddressField(_streetField);
			UiHelper.AddViewWithMarginsInDp(addView, _streetField, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 7);

			_houseField = new EditTextWithError(Context);
			_houseField.Hint = HouseFieldHint;
			InitAddressField(_houseField);
			UiHelper.AddViewWithMarginsInDp(addView, _houseField, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 7);

			_roomField = new EditTextWithError(Context);
			_roomField.Hint = RoomFieldHint;
			InitAddressField(_roomField);
			// The room field is optional, so it alone skips validation on losing focus.
			_roomField.FocusChange -= HandleFocusChange;
			UiHelper.AddViewWithMarginsInDp(addView, _roomField, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 7);

			// OnAddButtonClick runs for the OK button. The returned dialog handle is kept so
			// callbacks can toggle its wait state or dismiss it.
			_addAddressDialog = AlertHelper.ShowDialog(null, "Добавить адрес", addView, "ОК", OnAddButtonClick, "Отмена", null, false);
		}

		void HandleFocusChange(object sender, View.FocusChangeEventArgs e)
		{
			// Validation runs when a field loses focus, not on each keystroke.
			if (!e.HasFocus)
			{
				VerifyEmptyField((EditText) sender);
			}
		}

		private bool VerifyEmptyField(EditText field)
		{
			// Whitespace-only text counts as empty. A field other than city, street or house gets
			// no message but still returns false.
			if (string.IsNullOrWhiteSpace(field.Text))
			{
				if (field == _cityField)
				{
					field.Error = "Не введено название города";
				}
				else if (field == _houseField)
				{
					field.Error = "Не введен номер дома";
				}
				else if (field == _streetField)
				{
					field.Error = "Не введено название улицы";
				}
				return false;
			}
			// Clearing Error removes any message set earlier, including ones placed by
			// HandleValidateUserAddress.
			field.Error = null;
			return true;
		}

		protected void OnAddButtonClick()
		{
			// All three checks run without short-circuiting, so every empty required field shows
			// its error at once.
			bool cityEmpty = !VerifyEmptyField(_cityField);
			bool streetEmpty = !VerifyEmptyField(_streetField);
			bool homeEmpty = !VerifyEmptyField(_houseField);
			bool result = !cityEmpty && !streetEmpty && !homeEmpty;
			ISettingsRepository settings = VeltenexApplication.Logic.SettingsRepository;
			// Contact fields come from saved settings; the flat number may be empty.
			var address = new LooseAddress
			{
				City = _cityField.Text,
				Street = _streetField.Text,
				HouseNumber = _houseField.Text,
				FlatNumber = _roomField.Text,
				Customer = settings.Customer,
				PhoneNumber = settings.PhoneNumber,
				Email = settings.Email
			};
			// Returns without a request if any required field is empty, and the dialog stays open.
			if (!result)
				return;
			// Wait is set before the request. Each callback path below either clears it or
			// dismisses the dialog.
			_addAddressDialog.Wait = true;
			// The address is passed as state so the callback gets the same object back, to attach
			// the new id or revalidate it.
			_requestHandle = VeltenexApplication.Logic.CommunicationController.UpsertUserAddress(address, HandleUpsertUserAddress, address);
		}

		private void HandleUpsertUserAddress(Communication.Auxiliaries.Response<AddressIdentifier> response, object state)
		{
			// The request has finished, so back navigation has nothing to abort until the next
			// handle is stored.
			_requestHandle = null;
			var newAddress = (LooseAddress) state;
			// An invalid-address error triggers a validation request whose result tells which
			// fields are wrong. The dialog keeps waiting meanwhile.
			if (response.Error == InvalidAddressErrorCode)
			{
				_requestHandle = VeltenexApplication.Logic.CommunicationController.ValidateUserAddress(newAddress, HandleValidateUserAddress, newAddress);
			}
			else if (response.Error != null)
			{
				// The callback may arrive off the UI thread, so view changes go through Post.
				Post(() =>
				{
					_addAddressDialog.Wait = false;
				});
				AlertHelper.ShowAlertOnUiThread(FailedCreateAddressMessage);
			}
			else // Всё хорошо
			{
				//обязательно в потоке =)
				Post(_addAddressDialog.DismissFull);
				// The server-issued id goes onto the local object, which becomes the selected
				// address. The reload then finds it by field equality and checks its row.
				newAddress.Id = response.Result.AddressId;
				DeliveryDetailAddress = newAddress;
				BeginLoadAddresses();
			}
		}

		private void HandleValidateUserAddress(Communication.Auxiliaries.Response<ValidateUserAddressResult> response, object state)
		{
			_requestHandle = null;
			// Wait is cleared on both outcomes so the user can edit and retry.
			Post(() =>
			{
				_addAddressDialog.Wait = false;
			});
			if (response.Error != null)
			{
				AlertHelper.ShowAlertOnUiThread(FailedValidateAddressMessage);
			}
			else
			{
				Post(() =>
				{
					// Per-field server messages replace the field errors, and a null entry clears
					// that field's error.
					AddressValidationResult result = response.Result.Address;
					if (result != null)
					{
						_cityField.Error = result.City;
						_streetField.Error = result.Street;
						_houseField.Error = result.HouseNumber;
						_roomField.Error = result.FlatNumber;
					}
				});
			}
		}

		private void BeginLoadAddresses()
		{
			// Only one request handle is tracked, so this replaces any handle stored before.
			_requestHandle = VeltenexApplication.Logic.CommunicationController.GetAddressBook(HandleAdressesLoaded);
		}

		private void HandleAdressesLoaded(Communication.Auxiliaries.Response<AddressBook> response, object state)
		{
			_requestHandle = null;
			// Ends the wait started in BeginLoadStores, whether or not the load succeeded.
			Post(StopWait);

			if (response.Error != null)
			{
				// Passes BeginLoadAddresses to the alert as the action to run again, so only the
				// address book is re-requested.
				AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, BeginLoadAddresses);
			}
			else
			{
				Post(() =>
				{
					var equalityComparer = new AddressEqualityComparer();
					_addresses.Clear();
					// Duplicates by city, street, house and flat are dropped, keeping the first,
					// and entries without city, street or house number are skipped. For example,
					// two identical entries plus one with no street leave one row.
					_addresses.AddRange(response.Result.Addresses.Distinct(equalityComparer).Where(address =>
						address.City != null && address.Street != null && address.HouseNumber != null));
					// Tells the ListView to re-read Count and rebuild its rows from the new
					// _addresses.
					_dataSetObservable.NotifyChanged();
					if (DeliveryDetailAddress != null)
					{
						// The previous selection, or a just-added address, is matched by field
						// values rather than by id. Its row is index + 1 because of the header. If
						// it is gone, the selection and the accept button are cleared.
						int index = _addresses.FindIndex(a => equalityComparer.Equals(a, DeliveryDetailAddress));
						if (index != -1)
						{
							_addressList.SetItemChecked(index + 1, true);
							_acceptDeliveryButton.Enabled = true;
						}
						else
						{
							DeliveryDetailAddress = null;
							_acceptDeliveryButton.Enabled = false;
						}
					}
				});
			}
		}

		private void BeginLoadStores()
		{
			// Starts the wait indicator that HandleAdressesLoaded stops.
			StartWait(false);
			var region = VeltenexApplication.Logic.UserRegion;
			// Stores are fetched for the whole region and narrowed to _storesIds on arrival.
			_requestHandle = VeltenexApplication.Logic.GetStores(region.Id, HandleStoresLoaded);
		}

		private void HandleStoresLoaded(Communication.Auxiliaries.Response<StoreList> response, object state)
		{
			_requestHandle = null;

			if (response.Error != null)
			{
				AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, BeginLoadStores);
			}
			else
			{
				// Addresses are requested only after the stores succeed, so a store failure
				// retries the stores alone.
				BeginLoadAddresses();
				Post(() =>
				{
					// Only stores whose id is in the constructor's list are offered.
					IEnumerable<StoreInfo> stores = response.Result.Stores.Where(store => _storesIds.Contains(store.Id));
					if (stores.Any())
					{
						// SetStores receives StoreId so the list can mark the default store.
						_storeList.SetStores(stores, StoreId);
						_storeList.StoreSelect += HandleOnSelect;

						if (StoreId != null)
						{
							// A default StoreId that is not among the offered stores is dropped. A
							// matching one goes through HandleOnSelect, so the pickup address is
							// filled and accept is enabled as if the store were tapped.
							StoreInfo store = stores.FirstOrDefault(s => s.Id == (int)StoreId);
							if (store == null)
							{
								StoreId = null;
							}
							else
							{
								HandleOnSelect(store);
							}
						}
					}
					else
					{
						// With no offered store, courier is forced and the tabs are hidden,
						// whatever flags the constructor allowed.
						DeliveryType = DeliveryType.Courier;
						_tabsLayout.Visibility = ViewStates.Gone;
					}
				});
			}
		}

		private void HandleOnSelect(StoreInfo selectedStore)
		{
			StoreId = selectedStore.Id;
			// The pickup address string is built now and copied into DeliveryAddress only on
			// accept.
			_storeDeliveryAddress = selectedStore.GetAddressWithOutIndexAndCity(VeltenexApplication.Logic.UserRegion.Name);
			_acceptPickUpButton.Enabled = true;
		}

		/// <summary>
		/// Вызывается при нажатии на кнопку принятия выбранного пункта выдачи.
		/// </summary>
		protected void OnAcceptButtonClick()
		{
			// DeliveryType is read from list visibility, so the visible tab decides which address
			// is published.
			if (DeliveryType == DeliveryType.Courier)
			{
				LooseAddress address = DeliveryDetailAddress;
				// DeliveryDetailAddress is expected to be set here, since the courier accept
				// button is enabled only after an address is chosen.
				DeliveryAddress = FormatHelper.FormatAddress(address.City, address.Street, address.HouseNumber, address.FlatNumber);
			}
			else
			{
				DeliveryAddress = _storeDeliveryAddress;
			}
			// Accept handlers run before navigation, while StoreId, ZoneId, DeliveryAddress and
			// DeliveryDetailAddress hold the final choice.
			if (Accept != null)
				Accept();
			NavigateBack();
		}

		/// <summary>
		/// Вызывается при нажатии на кнопку "Назад" в верхней части экрана.
		/// </summary>
		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();
			// Aborts the pending request so its callback does not act on a screen that has been
			// left.
			if (_requestHandle != null)
			{
				_requestHandle.Abort();
				_requestHandle = null;
			}
			NavigateBack();
		}

		/// <summary>
		/// Вызывается при нажатии на физическую кнопку "Назад" на устройстве.
		/// </summary>
		public override void OnBackPressed()
		{
			// Same cleanup as the top-left back button: abort any pending request, then leave.
			base.OnBackPressed();
			if (_requestHandle != null)
			{
				_requestHandle.Abort();
				_requestHandle = null;
			}
			NavigateBack();
		}

		/// <summary>
		/// Вызывается при отображении экрана пользователю.
		/// </summary>
		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			// Logs a screen view each time the view is attached to a window.
			VeltenexApplication.Logic.AnalyticsController.TrackSelectDeliveryScreen(VeltenexApplication.Logic.UserId);
		}

		#endregion

		#region IListAdapter members

		public bool AreAllItemsEnabled()
		{
			// Every address row is selectable. Header and footer selectability is set separately
			// in AddHeaderView and AddFooterView.
			return true;
		}

		public bool IsEnabled(int position)
		{
			return true;
		}

		public Java.Lang.Object GetItem(int position)
		{
			// Rows read _addresses directly, so no item object is exposed.
			return null;
		}

		public long GetItemId(int position)
		{
			// Ids are positions, which shift when the list reloads; hence HasStableIds is false.
			return position;
		}

		public int GetItemViewType(int position)
		{
			return 0;
		}

		public View GetView(int position, View convertView, ViewGroup parent)
		{
			// Position here excludes the header, because ListView wraps the adapter to handle
			// header and footer rows. With a single view type, any recycled view is a
			// CheckedTextView created here.
			var view = (CheckedTextView) convertView ?? new CheckedTextView(Context);
			LooseAddress address = _addresses[position];
			view.Text = FormatHelper.FormatAddress(address.City, address.Street, address.HouseNumber, address.FlatNumber);
			view.SetBackgroundResource(Resource.Drawable.Common_ProfileActivity_ListView_AddressItem);
			view.SetSingleLine();
			view.SetHeight(UiHelper.DpToPixels(47));
			view.Typeface = FontsHelper.RobotoRegular;
			view.SetTextSize(ComplexUnitType.Sp, 15);
			// The check mark is removed, while the checked state set by the list stays on the
			// view.
			view.SetCheckMarkDrawable(null);
			view.Gravity = GravityFlags.CenterVertical;
			view.SetPaddingInDp(14, 0);
			return view;
		}

		public void RegisterDataSetObserver(DataSetObserver observer)
		{
			// ListView registers here, and NotifyChanged on _dataSetObservable reaches it.
			_dataSetObservable.RegisterObserver(observer);
		}

		public void UnregisterDataSetObserver(DataSetObserver observer)
		{
			_dataSetObservable.UnregisterObserver(observer);
		}

		public int Count
		{
			get { return _addresses.Count; }
		}
		public bool HasStableIds
		{
			get { return false; }
		}

		public bool IsEmpty
		{
			get { return _addresses.Count == 0; }
		}

		public int ViewTypeCount
		{
			get { return 1; }
		}

		#endregion

		/// <summary>
		/// Serializable snapshot of the user's choice, used by GetState and SetState.
		/// </summary>
		[Serializable]
		public class State : ViewState
		{
			public DeliveryType DeliveryType { get; set; }
			public int? StoreId { get; set; }
			public int ZoneId { get; set; }
			public string DeliveryAddress { get; set; }
			public LooseAddress DeliveryDetailAddress { get; set; }
		}

		public override ViewState GetState()
		{
			return new State {DeliveryType = DeliveryType, DeliveryAddress = DeliveryAddress, DeliveryDetailAddress = DeliveryDetailAddress, StoreId = StoreId, ZoneId = ZoneId};
		}

		public override void SetState(ViewState state)
		{
			// A state of another type is ignored, and the current values stay.
			var localState = state as State;
			if (localState != null)
			{
				// Assigning DeliveryType also swaps the visible list.
				DeliveryType = localState.DeliveryType;
				DeliveryAddress = localState.DeliveryAddress;
				DeliveryDetailAddress = localState.DeliveryDetailAddress;
				StoreId = localState.StoreId;
				ZoneId = localState.ZoneId;
			}
		}

		/// <summary>
		/// Compares addresses by city, street, house and flat number only, ignoring id and contact
		/// fields.
		/// </summary>
		private class AddressEqualityComparer : IEqualityComparer<LooseAddress>
		{
			public bool Equals(LooseAddress x, LooseAddress y)
			{
				return x.City == y.City && x.Street == y.Street && x.HouseNumber == y.HouseNumber && x.FlatNumber == y.FlatNumber;
			}

			public int GetHashCode(LooseAddress obj)
			{
				// Null parts hash as empty strings. The sum may overflow and wraps in the default
				// unchecked context. Equal addresses still get equal hashes, which is all Distinct
				// needs.
				return (obj.City ?? string.Empty).GetHashCode() + (obj.Street ?? string.Empty).GetHashCode() + (obj.HouseNumber ?? string.Empty).GetHashCode() + (obj.FlatNumber ?? string.Empty).GetHashCode();
			}
		}

		/// <summary>
		/// DateTimeFormatInfo.DayNames needs exactly seven names, Sunday first.
		/// </summary>
		private static readonly String[] DayNames = new []
		{
			"воскресенье",
			"понедельник",
			"вторник",
			"среду",
			"четверг",
			"пятницу",
			"субботу"
		};
		/// <summary>
		/// DateTimeFormatInfo.MonthNames needs thirteen entries, the last one empty for
		/// twelve-month calendars.
		/// </summary>
		private static readonly String[] MonthNames = new []
		{
			"января",
			"февраля",
			"марта",
			"апреля",
			"мая",
			"июня",
			"июля",
			"августа",
			"сентября",
			"октября",
			"ноября",
			"декабря",
			String.Empty
		};
		private TextView _pickupTabButton;
		private TextView _deliveryTabButton;
		/// <summary>
		/// Notifies the address ListView when _addresses changes.
		/// </summary>
		private DataSetObservable _dataSetObservable = new DataSetObservable();
		private List<LooseAddress> _addresses = new List<LooseAddress>();
		/// <summary>
		/// Store ids offered for pickup; an empty sequence removes pickup in the constructor.
		/// </summary>
		private IEnumerable<int> _storesIds;
		private string _storeDeliveryAddress;
		private List<ShippingOption> _zones;

		private const string ScreenTiltle = "Способ получения";
		private const string DataLoadErrorMessage = "Ошибка загрузки списка магазинов";
		private const string PickupTabTitle = "ЗАБЕРУ САМ";
		private const string DeliveryTabTitle = "ДОСТАВКА";
		private const string FieldCanNotBeEmptyText = "Поле не может быть пустым";
		private const string FailedValidateAddressMessage = "Не удалось проверить адрес";
		private const string FailedCreateAddressMessage = "Не удалось создать адрес";
		private const string InvalidAddressErrorCode = "InvalidAddress";
		private const string CityFieldHint = "Город";
		private const string StreetFieldHint = "Улица";
		private const string HouseFieldHint = "Дом";
		private const string RoomFieldHint = "Квартира/офис";
		private const string PickupInformation = "Бесплатно забрать товар из магазина с завтрашнего дня <b>({0})</b> по {1:dddd, '<b>'dd MMMM}</b>.";
		private const string StoresListTitle = "Где удобнее забрать заказ?";
		private const string DeliveryInformation = "Оператор свяжется с вами после оформления заказа и уточнит дату и время доставки.";

		private StoreListView _storeList;
		private ListView _addressList;
		private TextView _zoneField;
		private Button _acceptPickUpButton;
		private Button _acceptDeliveryButton;
		/// <summary>
		/// Handle of the one request in flight. Each callback clears it, and back navigation aborts
		/// it.
		/// </summary>
		private Communication.Auxiliaries.IRequestAsyncHandle _requestHandle;
		private EditTextWithError _cityField;
		private EditTextWithError _streetField;
		private EditTextWithError _houseField;
		private EditTextWithError _roomField;
		/// <summary>
		/// Dialog handle from ShowAddAddressDialog, used by the upsert and validate callbacks.
		/// </summary>
		private AlertHelper.AlertInfo _addAddressDialog;
		private LinearLayout _tabsLayout;

		/// <summary>
		/// Adapter for the zone picker dialog: one text row per zone title, in the given order.
		/// </summary>
		public class ZonesAdapter : BaseAdapter
		{
			List<string> _zones; 

			public ZonesAdapter(List<string> zones)
			{
				_zones = zones;
			}

			public override int Count
			{
				get { return _zones.Count; }
			}

			public override Java.Lang.Object GetItem(int position)
			{
				return null;
			}

			public override long GetItemId(int position)
			{
				return position;
			}

			TextView NewRow(Context context)
			{
				var newView = new TextView(context);
				newView.Typeface = FontsHelper.RobotoRegular;
				newView.SetPaddingInDp(14, 7);
				newView.SetBackgroundResource(Resource.Drawable.Common_DropDown_Row);
				return newView;
			}

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				// Recycled rows are reused only when they are TextViews; otherwise a new styled
				// row is created.
				var view = convertView as TextView ?? NewRow(parent.Context);
				view.Text = _zones[position];
				return view;
			}
		}
	}
}
