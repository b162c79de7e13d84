/*
 * Builds a screen where the user picks a city from a region list loaded from the server. It has
 * two modes: first-run city selection, with an accept button and automatic city detection, or
 * settings, with a back button and a radar checkbox. Attaching to the window logs analytics and
 * requests regions, and the response fills the parallel lists `_regions` and `_regionsNames` that
 * the drop-down uses. A remembered region id is preselected once data arrives, and detection only
 * fills an empty selection. Accepting, pressing the left button or detaching stores a changed
 * region, and detaching also aborts a pending request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens
{
	public class SettingsView : CustomScreenView
	{
		const string CitySelectScreenTitle = "Выбор города";
		const string SettingsScreenTitle = "Настройки";
		const string DataLoadErrorMessage = "Не удалось загрузить список городов";
		const string ActionButtonTitle = "Да, это так";
		const string LabelText = "Ваш город";
		const string NoSelectedText = "Выберите город";

		TextView _citySelector;
		Button _acceptButton;
        CheckedTextView _radarCheckBox;

		IRequestAsyncHandle _requestHandle;

		/// <summary>
		/// True only in city-select mode; it decides whether detection runs after loading, which
		/// analytics call is made and whether Back finishes the activity.
		/// </summary>
		bool _waitLocation;
		/// <summary>
		/// Region to preselect once the list arrives; `GetState` also falls back to it when nothing
		/// has been selected yet.
		/// </summary>
		int? _regionId;

		List<RegionInfo> _regions;
		/// <summary>
		/// Kept index-aligned with `_regions`; it is readonly and refilled in place, so the list
		/// instance given to each drop-down reflects the latest load.
		/// </summary>
		readonly List<string> _regionsNames;

		public int? SelectedRegionId { get; private set; }

		public SettingsView(bool settingsMode = false)
			: base(false)
		{
			Title = settingsMode ? SettingsScreenTitle : CitySelectScreenTitle;
			LeftButtonVisible = settingsMode;

			_waitLocation = !settingsMode;

			_regionsNames = new List<string>();

			var container = new LinearLayout(Context);
			// Top padding is 100dp in city-select mode and 7dp in settings mode, pushing the
			// picker lower on the first-run screen.
			UiHelper.SetPaddingInDp(container, 10, !settingsMode ? 100 : 7, 10, 5);
			container.SetGravity(GravityFlags.Bottom);
			ContentView.AddView(container, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

			var label = new TextView(Context);
			UiHelper.SetPaddingInDp(label, 0, 0, 0, 4);
			label.Gravity = GravityFlags.Bottom;
			label.Text = LabelText;
			label.SetTextColor(Resources.GetColor(Resource.Color.color_main));
			label.Typeface = FontsHelper.RobotoRegular;
			UiHelper.AddViewWithMarginsAndWeightInDp(container, label, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.FillParent, 10, 7);

			_citySelector = new TextView(Context);
			_citySelector.Click +=
				(sender, e) =>
				{
					var dilog = new DropDownList(
						Context, _regionsNames, HandleSelectCity) { Anchor = _citySelector, HorizontalOffset = UiHelper.DpToPixels(-5) };
					dilog.Show();
				};
			_citySelector.SetBackgroundResource(Resource.Drawable.list_item_bg_normal);
			UiHelper.SetPaddingInDp(_citySelector, 5, 0, 10, 4);
			_citySelector.Gravity = GravityFlags.Bottom;
			_citySelector.Typeface = FontsHelper.RobotoRegular;
			_citySelector.Text = NoSelectedText;
			UiHelper.AddViewWithMarginsAndWeightInDp(container, _citySelector, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.FillParent, 10, 7, 1);

			_acceptButton = new Button(Context);
			_acceptButton.Text = ActionButtonTitle;
			_acceptButton.Click += HandleAcceptClick;
			_acceptButton.Typeface = FontsHelper.RobotoRegular;
			_acceptButton.SetHeight(UiHelper.DpToPixels(42));
			// Stays disabled until a region resolves; in settings mode the button is created but
			// never added to the layout.
			_acceptButton.Enabled = false;
			if (!settingsMode)
			{
				UiHelper.AddViewWithMarginsInDp(
					ContentView, _acceptButton, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 20, 10);
            }

            // The radar section is built in both modes but attached only in settings mode, so it
            // is visible only there.
            LinearLayout settingsLL = new LinearLayout(this.Context) { Orientation = Orientation.Vertical };
            if (settingsMode)
            {
                UiHelper.AddViewWithMarginsInDp(ContentView, settingsLL, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 10, 0);
            }

            var topSeparator = new View(base.Context);
            topSeparator.SetBackgroundColor(UiHelper.RgbColor(0xC8C8C8));
            UiHelper.AddViewInDp(settingsLL, topSeparator, ViewGroup.LayoutParams.FillParent, 1);

            TextView radarLabel = new TextView(this.Context);
            UiHelper.SetPaddingInDp(radarLabel, 10, 10, 10, 0);
            radarLabel.Text = "Радар";
            radarLabel.Typeface = FontsHelper.RobotoRegular;
            settingsLL.AddView(radarLabel);

            _radarCheckBox = new CheckedTextView(this.Context);
            UiHelper.SetPaddingInDp(_radarCheckBox, 10, 0, 7, 10);
            _radarCheckBox.SetCheckMarkDrawable(Resource.Drawable.Checkbox);
            _radarCheckBox.Text = "Разрешить определять моё местоположение для получения скидок, бонусов и интересных предложений от Примертеха.";
            _radarCheckBox.Typeface = FontsHelper.RobotoRegular;
            _radarCheckBox.SetTextColor(UiHelper.RgbColor(0x646464));
            _radarCheckBox.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 11);
            _radarCheckBox.Clickable = true;
            _radarCheckBox.Click += this.HandleRadarClick;
            // Initial state mirrors the stored setting rather than querying the location service.
            _radarCheckBox.Checked = VeltenexApplication.Logic.SettingsRepository.RegionMonitorEnabled;
            settingsLL.AddView(_radarCheckBox);

            var bottomSeparator = new View(base.Context);
            bottomSeparator.SetBackgroundColor(UiHelper.RgbColor(0xC8C8C8));
            UiHelper.AddViewInDp(settingsLL, bottomSeparator, ViewGroup.LayoutParams.FillParent, 1);
        }

        /// <summary>
        /// The check mark is toggled by hand. Unchecking stops monitoring at once. Checking first
        /// requires `CheckRegionMonitorAvailable(true)`, and does nothing if that fails. Otherwise
        /// the box is shown checked while the wait indicator runs, and the result callback sets the
        /// final state.
        /// </summary>
        void HandleRadarClick(object sender, EventArgs e)
        {
            if (_radarCheckBox.Checked)
            {
                _radarCheckBox.Checked = false;
                VeltenexApplication.Logic.LocationService.StopRegionMonitor();
            } 
            else
            {
                if (VeltenexApplication.Logic.LocationService.CheckRegionMonitorAvailable(true))
                {
                    StartWait();
                    _radarCheckBox.Checked = true;
                    VeltenexApplication.Logic.ActivateRegionMonitoring(this.HandleActivateRegionMonitoringResult);
                }
            }
        }

        void HandleActivateRegionMonitoringResult(bool activated)
        {
            // Widget changes are marshalled to the UI thread because the activation result arrives
            // through a callback.
            UiHelper.RunOnUiThread(() =>
            {
                StopWait();
                _radarCheckBox.Checked = activated;
                if (!activated)
                {
                    // On failure the alert offers to open the system location-source settings.
                    AlertHelper.ShowAlert("Не удалось включить радар, проверьте разрешено ли на Вашем устройстве определение местоположения по координатам сети.", this.OpenLocationSettings, "Проверить", "Ошибка", null, "Отмена");
                }
            });
        }

        void OpenLocationSettings()
        {
            Intent intent = new Intent(global::Android.Provider.Settings.ActionLocationSourceSettings);
            UiHelper.CurrentActivity.StartActivity(intent);
        }

		public void OnFilterComplete(int count)
		{
			UpdateSelection();
		}

		/// <summary>
		/// Enables accept only when the selected id is found in `_regions` and its name is present
		/// in `_regionsNames`. Otherwise the selector text is left as it was and the button stays
		/// disabled. It reads `_regions`, so it relies on the list having been loaded.
		/// </summary>
		void UpdateSelection()
		{
			_acceptButton.Enabled = false;
			if (SelectedRegionId.HasValue)
			{
				var region = _regions.Find(r => r.Id == SelectedRegionId.Value);
				if (region != null)
				{
					var regionName = region.Name;
					var index = _regionsNames.IndexOf(regionName);
					if (index != -1)
					{
						_citySelector.Text = regionName;
						_acceptButton.Enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// The drop-down index maps straight into `_regions` because the names were projected from
		/// it in the same order.
		/// </summary>
		void HandleSelectCity(int index)
		{
			SelectedRegionId = _regions[index].Id;
			_citySelector.Text = _regions[index].Name;
			_acceptButton.Enabled = true;
		}

		void BeginLoadRegions()
		{
			// The user's current region becomes the one to preselect after loading.
			_regionId = VeltenexApplication.Logic.UserRegionId;

			StartWait();

			// The handle is kept so `Close` can abort the request if the view detaches first.
			_requestHandle = VeltenexApplication.Logic.CommunicationController.GetRegions(OnRegionsLoad, null);
		}

		/// <summary>
		/// Widget work here goes through `Post` or the on-UI-thread alert helper. On error the
		/// lists stay as they were and detection is not started.
		/// </summary>
		void OnRegionsLoad(Response<RegionList> response, object state)
		{
			_requestHandle = null;

			if (response.Error != null)
			{
				Post(StopWait);
				AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, null, "Закрыть", "Ошибка");
				return;
			}

			_regions = response.Result.Regions;
			VeltenexApplication.Logic.UpdateRegionList(_regions);

			// Names are taken in list order, keeping each name's index equal to its region's
			// index.
			var regionNames = _regions.Select(region => region.Name);

			_regionsNames.Clear();
			_regionsNames.AddRange(regionNames);

			Post(() =>
			{
				if (_regionId.HasValue)
				{
					SelectedRegionId = _regionId;
					UpdateSelection();
				}

				StopWait();

				// Detection is subscribed only after the list is ready, so a detected id can be
				// resolved by `UpdateSelection`.
				if (_waitLocation)
				{
					VeltenexApplication.Logic.RegionDetected += HandleCityDetected;
					VeltenexApplication.Logic.BeginDetectCity();
				}
			});
		}

		void HandleCityDetected(int? regionId)
		{
			// Unsubscribing first makes the handler fire once per detection request.
			VeltenexApplication.Logic.RegionDetected -= HandleCityDetected;
			// An existing selection wins over detection. With a selection of 5 and a detected id
			// of 7, it stays 5; with no selection and 7 detected, it becomes 7.
			SelectedRegionId = SelectedRegionId ?? regionId;
            Post(() => 
            {
                StopWait();
                UpdateSelection();
            });
		}

		#region  State Management

		[Serializable]
		public class State : ViewState
		{
			public int? RegionId { get; set; }
		}

		/// <summary>
		/// Saves the chosen region, or the pending preselection if none was chosen. Example: with
		/// no selection and a pending id of 3, the state holds 3.
		/// </summary>
		public override ViewState GetState()
		{
			var state = new State();

			state.RegionId = SelectedRegionId ?? _regionId;

			return state;
		}

		/// <summary>
		/// The cast throws if another `ViewState` type is passed.
		/// </summary>
		public override void SetState(ViewState state)
		{
			var viewState = (State)state;

			_regionId = viewState.RegionId;
		}

		#endregion

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			if (_waitLocation)
			{
				VeltenexApplication.Logic.AnalyticsController.TrackCitySelectScreen(VeltenexApplication.Logic.UserId);
			}
			else
			{
				VeltenexApplication.Logic.AnalyticsController.TrackSettingScreen();
			}

			// Regions are requested on every attach, so reattaching reloads the list.
			BeginLoadRegions();
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			// Detaching persists any changed selection and cancels a pending load.
			Close();
		}

		void HandleAcceptClick(object sender, EventArgs e)
		{
			// The region is written only when it differs from the stored one, so accepting an
			// unchanged city does not call `SetUserRegionId`.
			if (SelectedRegionId.HasValue && SelectedRegionId != VeltenexApplication.Logic.UserRegionId)
			{
				VeltenexApplication.Logic.SetUserRegionId(SelectedRegionId);
			}

			NavigateBack();
		}

		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();

			if (SelectedRegionId.HasValue && SelectedRegionId != VeltenexApplication.Logic.UserRegionId)
			{
				VeltenexApplication.Logic.SetUserRegionId(SelectedRegionId);
				// Only this path refreshes the sidebar after changing the region.
				VeltenexApplication.NavigationController.UpdateSidebar();
			}

			NavigateBack();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();

			// In city-select mode Back closes the whole activity instead of returning to a
			// previous screen.
			if (_waitLocation)
			{
				UiHelper.CurrentActivity.Finish();
			}
			else
			{
				NavigateBack();
			}
		}

		void Close()
		{
			if (SelectedRegionId.HasValue && SelectedRegionId != VeltenexApplication.Logic.UserRegionId)
			{
				VeltenexApplication.Logic.SetUserRegionId(SelectedRegionId);
			}

			// The handle is cleared after aborting, so a repeated `Close` does not abort again.
			if (_requestHandle != null)
			{
				_requestHandle.Abort();
				_requestHandle = null;
			}
		}
	}
}
