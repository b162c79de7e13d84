/*
 * Horizontal row of cards built from an IListAdapter: the adapter's rows, asked for through Count
 * and GetView, are the children from left to right, made again whenever the adapter reports a
 * change. Tapping a card selects its position, which raises ItemSelected.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Views;
using Android.Widget;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class HorizontalListView : AdapterView<IListAdapter>
    {
        private class RowsObserver : DataSetObserver
        {
            private HorizontalListView _listView;

            public RowsObserver(HorizontalListView listView)
            {
                _listView = listView;
            }

            public override void OnChanged()
            {
                _listView.UpdateRows();
            }
        }

        private IListAdapter _adapter;
        private RowsObserver _observer;

        public HorizontalListView(Context context) : base(context)
        {
            _observer = new RowsObserver(this);
        }

        public override IListAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                if (_adapter != null)
                    _adapter.UnregisterDataSetObserver(_observer);
                _adapter = value;
                if (_adapter != null)
                    _adapter.RegisterDataSetObserver(_observer);
                UpdateRows();
            }
        }

        private void UpdateRows()
        {
            RemoveAllViews();
            if (_adapter == null)
                return;

            for (int i = 0; i < _adapter.Count; i++)
            {
                var row = _adapter.GetView(i, null, this);
                row.Click += HandleRowClick;
                AddView(row, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
            }
        }

        private void HandleRowClick(object sender, EventArgs e)
        {
            SetSelection(IndexOfChild((View)sender));
        }
    }
}
