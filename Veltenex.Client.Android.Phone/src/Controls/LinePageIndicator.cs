/*
 * Row of short lines under a ViewPager, one per page, the current page's line in the fill colour
 * and the others in the page colour. The indicator takes the pager's page-change listener and
 * hands every callback on to the listener given through SetOnPageChangeListener. The lines are
 * rebuilt when the pager's adapter reports new pages and when a page is selected.
 */
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using ViewPager = global::Android.Support.V4.View.ViewPager;

namespace Veltenex.Client.Android.Phone.Controls
{
    /// <summary>
    /// Each line is a plain View coloured through its background. Its size comes from _lineLength
    /// and _strokeWidth through UiHelper, with fixed margins.
    /// </summary>
    public class LinePageIndicator : LinearLayout, ViewPager.IOnPageChangeListener
    {
        private class PagesObserver : DataSetObserver
        {
            private LinePageIndicator _indicator;

            public PagesObserver(LinePageIndicator indicator)
            {
                _indicator = indicator;
            }

            public override void OnChanged()
            {
                _indicator.UpdateLines();
            }
        }

        /// <summary>
        /// Null until SetViewPager runs. Until then UpdateLines only clears the row.
        /// </summary>
        private ViewPager _viewPager;
        private ViewPager.IOnPageChangeListener _listener;
        private int _strokeWidth;
        private int _lineLength;
        private Color _pageColor;
        private Color _fillColor;

        public LinePageIndicator(Context context) : base(context)
        {
            SetGravity(GravityFlags.Center);
        }

        #region public api

        /// <summary>
        /// The pager needs its adapter set before this call, because Adapter is used here to
        /// register the observer.
        /// </summary>
        public void SetViewPager(ViewPager viewPager)
        {
            _viewPager = viewPager;
            // This takes the pager's single listener slot and replaces any listener set on it
            // before. Other code should use SetOnPageChangeListener instead.
            _viewPager.SetOnPageChangeListener(this);
            _viewPager.Adapter.RegisterDataSetObserver(new PagesObserver(this));
            UpdateLines();
        }

        public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            _listener = listener;
        }

        /// <summary>
        /// Each style setter rebuilds every line at once. Called before SetViewPager, it only
        /// stores the value, which applies at the first rebuild.
        /// </summary>
        public void SetStrokeWidth(int strokeWidth)
        {
            _strokeWidth = strokeWidth;
            UpdateLines();
        }

        public void SetLineLength(int lineLength)
        {
            _lineLength = lineLength;
            UpdateLines();
        }

        public void SetPageColor(Color pageColor)
        {
            _pageColor = pageColor;
            UpdateLines();
        }

        public void SetFillColor(Color fillColor)
        {
            _fillColor = fillColor;
            UpdateLines();
        }

        #endregion

        /// <summary>
        /// Lines are made anew rather than recoloured. For example, with 3 pages and CurrentItem 1,
        /// the middle line gets the fill colour and the outer two get the page colour.
        /// </summary>
        private void UpdateLines()
        {
            RemoveAllViews();
            if (_viewPager == null || _viewPager.Adapter == null)
                return;

            for (int i = 0; i < _viewPager.Adapter.Count; i++)
            {
                var line = new View(Context);
                line.SetBackgroundColor(i == _viewPager.CurrentItem ? _fillColor : _pageColor);
                UiHelper.AddViewWithMarginsInDp(this, line, _lineLength, _strokeWidth, 2, 7);
            }
        }

        #region ViewPager.IOnPageChangeListener

        /// <summary>
        /// Scroll callbacks only pass through. The lines change colour only when a page is
        /// selected, not while the user drags.
        /// </summary>
        public void OnPageScrollStateChanged(int state)
        {
            if (_listener != null)
                _listener.OnPageScrollStateChanged(state);
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            if (_listener != null)
                _listener.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        public void OnPageSelected(int position)
        {
            // The colours come from the pager's CurrentItem, not from position, and are redrawn
            // before the outside listener hears of the change.
            UpdateLines();
            if (_listener != null)
                _listener.OnPageSelected(position);
        }

        #endregion
    }
}
