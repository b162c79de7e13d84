/*
 * List row for one store: a name line that may carry a metro-line icon and station name, an
 * address line, and an optional distance line. Assigning Store rebuilds the first two lines
 * through Update, and Distance is set on its own. A row built as selectable can be checked through
 * ICheckable, which swaps between two backgrounds. It also shows a map icon that pushes the store
 * list-and-map screen focused on this store.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Screens;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class StoreInfoCellView : LinearLayout, ICheckable
    {
        /// <summary>
        /// Shared by every row and filled once per process. Keys are positions in the id array
        /// below, so a parsed line number picks an icon by position, not by resource name.
        /// </summary>
        static Dictionary<int, Drawable> _metroIcons = new Dictionary<int, Drawable>();

        static StoreInfoCellView()
        {
            int[] metroIconIds = { 
                                  Resource.Drawable.metro5, Resource.Drawable.metro6, Resource.Drawable.metro9,
                                  Resource.Drawable.metro10, Resource.Drawable.metro11, Resource.Drawable.metro12,
                                  Resource.Drawable.metro13, Resource.Drawable.metro14, Resource.Drawable.metro15,
                                  Resource.Drawable.metro16, Resource.Drawable.metro7, Resource.Drawable.metro8,
                                  Resource.Drawable.metro11
                              };
            for (int i = 0; i < metroIconIds.Length; i++)
            {
                // Loaded from the application context because no row exists yet. Bounds are set to
                // the intrinsic size because an ImageSpan draws with the drawable's bounds.
                var metroIcon = (BitmapDrawable)Application.Context.Resources.GetDrawable(metroIconIds[i]);
                metroIcon.SetBounds(0, 0, metroIcon.IntrinsicWidth, metroIcon.IntrinsicHeight);
                _metroIcons.Add(i, metroIcon);
            }
        }
        readonly TextView _name;
        readonly TextView _address;
        readonly TextView _distance;
        /// <summary>
        /// Null until Store is assigned. Update and the map icon's click both read it.
        /// </summary>
        StoreInfo _store;
        readonly bool _selectable;

        public StoreInfoCellView(Context context, bool selectable = false) : base(context)
        {
            // Fixed at construction: a non-selectable row never shows the map icon and always
            // reports Checked as false.
            _selectable = selectable;

            _uncheckedBackground = UiHelper.CreateRectDrawable(14, 0, 14, 0, 1);
            _checkedBackground = UiHelper.CreateRectDrawable(UiHelper.RgbColor(0xebebeb), UiHelper.RgbColor(0xc8c8c8), 14, 0, 14, 0, 1);

            SetBackgroundDrawable(_uncheckedBackground);
            SetClipToPadding(false);
            this.SetPaddingInDp(28, 7);
            SetGravity(GravityFlags.CenterVertical);

            var leftPart = new LinearLayout(Context)
            {
                Orientation = Orientation.Vertical,
            };
            this.AddViewInDpWithWeight(leftPart, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent,
                1);
            _name = new TextView(Context)
            {
                Typeface = FontsHelper.RobotoMedium
            };
            _name.SetTextSize(ComplexUnitType.Sp, 12);
            _name.SetSingleLine();
            _name.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
            leftPart.AddView(_name, LayoutParams.FillParent, LayoutParams.WrapContent);

            _address = new TextView(Context)
            {
                Typeface = FontsHelper.RobotoRegular
            };
            _address.SetTextSize(ComplexUnitType.Sp, 12);
            _address.SetSingleLine();
            _address.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
            leftPart.AddView(_address, LayoutParams.FillParent, LayoutParams.WrapContent);

            _distance = new TextView(Context)
            {
                Typeface = FontsHelper.RobotoRegular
            };
            _distance.SetTextSize(ComplexUnitType.Sp, 12);
            _distance.SetSingleLine();
            _distance.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
            leftPart.AddView(_distance, LayoutParams.FillParent, LayoutParams.WrapContent);

            if (_selectable)
            {
                var maps = new ImageView(Context);
                maps.SetImageResource(Resource.Drawable.Maps);
                maps.SetPaddingInDp(10, 20, 10, 10);
                maps.Click += (sender, e) =>
                {
                     // Reads whatever Store was last assigned, so Store must be set before the
                     // icon is tapped.
                     VeltenexApplication.NavigationController.PushScreen<StoreListAndMapView>(true).
                            ShowStoreOnMap(_store.Id,false);
                    
                };
                // The negative margins move the icon into the row's padding area, and
                // SetClipToPadding(false) above keeps it from being clipped there.
                this.AddViewWithMarginsInDp(maps, LayoutParams.WrapContent, LayoutParams.WrapContent, -14, -7, GravityFlags.Bottom);
            }
        }

        readonly Drawable _checkedBackground;
        readonly Drawable _uncheckedBackground;

        public StoreInfo Store
        {
            get { return _store; }
            set
            {
                _store = value;
                Update();
            }
        }

        public string Distance
        {
            get { return _distance.Text; }
            set
            {
                _distance.Text = value;
                // Null or whitespace hides the line with Gone, so no blank line is left under the
                // address.
                if (string.IsNullOrWhiteSpace(value))
                    _distance.Visibility = ViewStates.Gone;
                else
                    _distance.Visibility = ViewStates.Visible;
            }
        }

        bool _checked;

        public bool Checked
        {
            get
            {
                return _selectable && _checked;
            }
            set
            {
                // Ignored on a non-selectable row and when the value is unchanged, so the
                // background is swapped only on a real change.
                if (_selectable)
                    if (value != _checked)
                    {
                        _checked = _selectable && value;
                        SetBackgroundDrawable(_checked ? _checkedBackground : _uncheckedBackground);
                        // Padding is set again because replacing the background drawable can
                        // replace the view's padding.
                        this.SetPaddingInDp(28, 7);
                    }
            }
        }

        void Update()
        {
            var text = new SpannableStringBuilder(_store.Name);
            if (_store.Metro != null && _store.Metro.Station != null)
            {
                // Drops the first character of the line image name and parses the rest as the icon
                // key, so "L3" gives 3, the fourth entry in the array. A missing line or image
                // falls back to 0. A non-numeric rest, or a key outside 0–12, throws.
                var idIcon = _store.Metro.Line == null || _store.Metro.Line.Img == null ? 0 : int.Parse(_store.Metro.Line.Img.Substring(1)) ;
                var imageSpan = new ImageSpan(_metroIcons[idIcon], SpanAlign.Baseline);

                // When the name differs from the station, " —   " is appended and the icon
                // replaces its fourth character: "Abc" grows to length 8 and the span covers index
                // 6. Otherwise the icon replaces the whole name, leaving icon, space, station.
                if (_store.Name != _store.Metro.Station)
                {
                    text.Append(" —   ");
                    text.SetSpan(imageSpan, text.Length() - 2, text.Length() - 1, default(SpanTypes));
                }
                else
                {
                    text.SetSpan(imageSpan, 0, text.Length(), default(SpanTypes));
                    text.Append(" ");
                }

                text.Append(_store.Metro.Station);
            }

            _name.TextFormatted = text;
            _address.Text = _store.GetAddressWithOutIndexAndCity(VeltenexApplication.Logic.UserRegion != null ? VeltenexApplication.Logic.UserRegion.Name : null);
        }

        /// <summary>
        /// Goes through Checked, so it does nothing on a non-selectable row.
        /// </summary>
        public void Toggle()
        {
            Checked = !Checked;
        }
    }
}
