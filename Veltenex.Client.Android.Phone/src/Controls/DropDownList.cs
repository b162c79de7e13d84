/*
 * Shows a list of strings in a popup placed just below an anchor view and passes the tapped row's
 * index to a callback. The constructor builds the ListView, its adapter and the focusable
 * PopupWindow once. Show resizes and positions that same popup each time it is called. Anchor must
 * be set before Show, because Show and the dismiss handler both read it. The anchor is marked
 * selected while the popup is open and unselected when it is dismissed.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class DropDownList
    {
        /// <summary>
        /// Serves the item list by index and uses each row's position as its id, so the index given
        /// to the callback indexes straight into the list passed to the constructor.
        /// </summary>
        private class DropDownMenuAdapter : BaseAdapter<string>
        {
            private IList<string> _items;

            public DropDownMenuAdapter(IList<string> items)
            {
                _items = items;
            }

            public override int Count
            {
                get { return _items.Count; }
            }

            public override string this[int index]
            {
                get { return _items[index]; }
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Builds one fixed-height, single-line row, and text that is too long is ellipsized at
            /// its end.
            /// </summary>
            TextView NewRow(Context context)
            {
                var view = new TextView(context);
                view.Typeface = FontsHelper.RobotoRegular;
                view.SetSingleLine();
                view.Ellipsize = TextUtils.TruncateAt.End;
                view.Gravity = GravityFlags.CenterVertical;
                UiHelper.SetPaddingInDp(view, 14, 0);
                view.SetHeight(UiHelper.DpToPixels(47));
                view.SetBackgroundResource(Resource.Drawable.Mainpage_InformationRow);
                return view;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A recycled row is reused when it is a TextView, so NewRow only runs for rows the
                // list has not created yet.
                var view = convertView as TextView ?? NewRow(parent.Context);
                view.Text = this[position];
                return view;
            }
        }

        private Context _context;
        private ListView _listView;
        private PopupWindow _popup;
        private Action<int> _onItemSelected;

        public View Anchor { get; set; }
        public int HorizontalOffset { get; set; }
        public int VerticalOffset { get; set; }
        public int Width { get; set; }

        public DropDownList(Context context, IList<string> items, Action<int> onItemSelected)
        {
            _context = context;
            _onItemSelected = onItemSelected;

            // WrapContent works as a marker here: Show replaces it with a width derived from the
            // anchor.
            Width = ViewGroup.LayoutParams.WrapContent;

            _listView = new ListView(_context);
            _listView.Adapter = new DropDownMenuAdapter(items);
            _listView.SetBackgroundResource(Resource.Drawable.PopupBackground);
            _listView.VerticalFadingEdgeEnabled = false;
            _listView.CacheColorHint = Color.Transparent;
            _listView.Divider = new ColorDrawable(UiHelper.RgbColor(0xD2D2D2));
            _listView.DividerHeight = UiHelper.DpToPixels(1);
            _listView.ItemClick += HandleItemClick;

            // The popup takes focus, and the BitmapDrawable background together with
            // OutsideTouchable lets a tap outside it dismiss the popup, which raises DismissEvent.
            _popup = new PopupWindow(_listView, Width, ViewGroup.LayoutParams.WrapContent, true);
            _popup.SetBackgroundDrawable(new BitmapDrawable());
            _popup.OutsideTouchable = true;
            _popup.DismissEvent += HandleDismiss;
        }

        private void HandleDismiss(object sender, EventArgs e)
        {
            Anchor.Selected = false;
        }

        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Dismissing first runs HandleDismiss, so the anchor is already unselected when the
            // callback runs.
            _popup.Dismiss();
            _onItemSelected(e.Position);
        }

        public void Show()
        {
            Anchor.Selected = true;
            // Example: an anchor 400 px wide with HorizontalOffset 10 gives a popup 380 px wide,
            // and the x shift below centres it under the anchor.
            if (Width == ViewGroup.LayoutParams.WrapContent)
                _popup.Width = Anchor.Width - HorizontalOffset * 2;
            else
                _popup.Width = Width;

            // Window coordinates are used because ShowAtLocation positions the popup in window
            // space, and adding Anchor.Height puts the popup's top at the anchor's bottom edge
            // plus VerticalOffset.
            var location = new int[2];
            Anchor.GetLocationInWindow(location);

            _popup.ShowAtLocation(Anchor, GravityFlags.Top | GravityFlags.Left | GravityFlags.ClipVertical,
                location[0] + HorizontalOffset, location[1] + VerticalOffset + Anchor.Height);
        }
    }
}
