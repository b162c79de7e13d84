/*
 * Shows one product's reviews in a scrolling list, with the review entry row, the rating summary
 * and the "Отзывы" heading in a header that scrolls with the rows. The screen is its own
 * IListAdapter: the ListView pulls the row count, ids and row views straight from the review list
 * handed to the constructor, and it registers its observers with the screen's DataSetObservable.
 * LoadEnded refreshes the summary, tells those observers to redraw and then stops the wait
 * indicator. Tapping the entry row or its stars opens AddReviewView, and each attach to a window
 * sends an analytics event.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Catalog
{
    public class ProductReviewsView : CustomScreenView, IListAdapter
    {
        private const string DataLoadErrorMessage = "Не удалось загрузить отзывы";
        private const string AddReviewButtonTitle = "Оставить отзыв";
        private const string ResultRatingTitle = "Итоговая оценка: ";

        private ReviewsStatsView _resultRatingLayer;

        private ListView _listView;
        private ProductDetails _product;
        private List<Review> _reviews;
        /// <summary>
        /// Holds the ListView's observers; NotifyChanged makes the list read Count again and
        /// rebuild its visible rows through GetView.
        /// </summary>
        private DataSetObservable _dataSetObservable;

        /// <summary>
        /// Keeps the given product and review list by reference, so any later change to that list
        /// shows up the next time observers are notified.
        /// </summary>
        public ProductReviewsView(ProductDetails product, List<Review> reviews) : base(LeftButtonTypes.Back, false)
        {
            Title = product.NameWithBrand;

            _product = product;
            _reviews = reviews;
            _dataSetObservable = new DataSetObservable();

            var topLayout = new LinearLayout(Context)
                {
                    Orientation = Orientation.Vertical
                };
            topLayout.SetBackgroundColor(Color.White);

            var reviewsAddReviewLayout = new LinearLayout(Context)
                {
                    Orientation = Orientation.Horizontal
                };
            reviewsAddReviewLayout.SetVerticalGravity(GravityFlags.Center);
            // The row and its rating bar both send touches to the same handler, so tapping
            // anywhere on the entry row starts a review.
            reviewsAddReviewLayout.Touch += HandleAddReviewClick;
            UiHelper.AddViewWithMarginsInDp(topLayout, reviewsAddReviewLayout, ViewGroup.LayoutParams.MatchParent, 38, 7, 0);

            var yourReviewLabel = new TextView(Context)
                {
                    Text = "Ваш отзыв",
                    Typeface = FontsHelper.RobotoLightItalic
                };
            yourReviewLabel.SetTextSize(ComplexUnitType.Sp, 16);
            UiHelper.AddViewWithMarginsAndWeightInDp(reviewsAddReviewLayout, yourReviewLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 1);

            var ratingBar = new RatingBar(Context, null, Resource.Attribute.ratingButtonStyle)
                {
                    NumStars = 5
                };
            ratingBar.Touch += HandleAddReviewClick;
            UiHelper.AddViewWithMarginsInDp(reviewsAddReviewLayout, ratingBar, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7);

            var divider = new View(Context);
            divider.SetBackgroundColor(new Color(200, 200, 200));
            UiHelper.AddViewInDp(topLayout, divider, ViewGroup.LayoutParams.MatchParent, 1);

            var resultRatingTitle = new TextView(Context)
                {
                    Text = "Отзывы",
                    Typeface = FontsHelper.RobotoLightItalic,
                    Gravity = GravityFlags.Bottom
                };
            resultRatingTitle.SetHeight(UiHelper.DpToPixels(30));
            resultRatingTitle.SetTextSize(ComplexUnitType.Sp, 16);
            UiHelper.AddViewWithMarginsAndWeightInDp(topLayout, resultRatingTitle, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 14, 0, 1);

            _resultRatingLayer = new ReviewsStatsView(Context);
            // The summary is worked out once here from the starting list. LoadEnded works it out
            // again.
            _resultRatingLayer.CalcStat(_reviews);
            UiHelper.AddViewWithMarginsInDp(topLayout, _resultRatingLayer, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

            _listView = new ListView(Context)
                {
                    ChoiceMode = ChoiceMode.None,
                    VerticalFadingEdgeEnabled = false,
                    CacheColorHint = Color.Transparent,
                    Divider = null,
                    DividerHeight = 0
                };
            // The header is not selectable, and it is added before Adapter is set, which ListView
            // on this Android level needs. ListView wraps the adapter so the header is not
            // counted, and position 0 in the adapter methods below is the first review.
            _listView.AddHeaderView(topLayout, null, false);
            _listView.Adapter = this;

            UiHelper.SetPaddingInDp(_listView, 14);
            // Turning off clipping lets rows scroll under the 14dp padding instead of being cut
            // off at its edge.
            _listView.SetClipToPadding(false);
            _listView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;

            UiHelper.AddViewInDpWithWeight(ContentView, _listView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);
        }

        public int Count
        {
            get
            {
                return _reviews.Count;
            }
        }

        /// <summary>
        /// Ids come from Review.Id in GetItemId, so the list can match rows across data changes by
        /// id.
        /// </summary>
        public bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return Count == 0;
            }
        }

        /// <summary>
        /// With one view type and GetItemViewType always 0, every recycled view passed back to
        /// GetView comes from this adapter's rows.
        /// </summary>
        public int ViewTypeCount
        {
            get
            {
                return 1;
            }
        }

        private void HandleAddReviewClick(object sender, View.TouchEventArgs e)
        {
           // Only the finger-up event acts. Other actions return without marking the event
           // handled.
           if (e.Event.Action != MotionEventActions.Up)
                return;
               
           // The new AddReviewView is not stored. It gets the product and this screen through its
           // constructor.
           new AddReviewView(_product, this);
           e.Handled = true;
        }

        /// <summary>
        /// The summary is recalculated before observers are notified, so the header and the rows
        /// show the same data when the list redraws.
        /// </summary>
        private void LoadEnded()
        {
            _resultRatingLayer.CalcStat(_reviews);
            _dataSetObservable.NotifyChanged();
            StopWait();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Runs on every attach, so the screen visit is reported again each time the view
            // returns to a window.
            VeltenexApplication.Logic.AnalyticsController.TrackReviewsScreen();
        }

        /// <summary>
        /// Together with IsEnabled, this marks every review row as disabled, so rows can't be
        /// selected or clicked.
        /// </summary>
        public bool AreAllItemsEnabled()
        {
            return false;
        }

        public bool IsEnabled(int position)
        {
            return false;
        }

        /// <summary>
        /// Rows carry no item object. Review data is reached only by indexing _reviews in GetItemId
        /// and GetView.
        /// </summary>
        public Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public long GetItemId(int position)
        {
            // Position must be from 0 to Count - 1. A position outside that range throws
            // ArgumentOutOfRangeException from the list indexer.
            return _reviews[position].Id;
        }

        public int GetItemViewType(int position)
        {
            return 0;
        }

        public View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled view is reused when it is a ReviewCellView; otherwise a new cell is made.
            // Setting Review then overwrites every field, so nothing from the previous row stays.
            var view = convertView as ReviewCellView ?? new ReviewCellView(Context);
            view.Review = _reviews[position];

            return view;
        }

        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            _dataSetObservable.RegisterObserver(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            _dataSetObservable.UnregisterObserver(observer);
        }

        /// <summary>
        /// The toolbar back button and the hardware back key both run the base handling first and
        /// then NavigateBack.
        /// </summary>
        protected override void OnLeftButtonClick()
        {
            base.OnLeftButtonClick();

            NavigateBack();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();

            NavigateBack();
        }

        #region ReviewCellView

        /// <summary>
        /// One review row. The header line holds the stars, the author and the date, and the review
        /// text sits below it, because _comment is added to the cell itself after headerLayout.
        /// </summary>
        public class ReviewCellView : LinearLayout
        {
            private TextView _comment;
            private TextView _author;
            private TextView _date;
            private RatingBar _rating;
            private Review _review;

            public ReviewCellView(Context context) : base(context)
            {
                Orientation = Orientation.Vertical;
                SetBackgroundColor(Color.White);

                UiHelper.SetPaddingInDp(this, 7, 7, 7, 0);

                var headerLayout = new LinearLayout(Context)
                    {
                        Orientation = Orientation.Horizontal
                    };
                headerLayout.SetVerticalGravity(GravityFlags.CenterVertical);
                UiHelper.AddViewWithMarginsInDp(this, headerLayout, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 7, 0);

                _comment = new TextView(Context)
                    {
                        Typeface = FontsHelper.RobotoRegular
                    };
                _comment.SetTextSize(ComplexUnitType.Sp, 12);
                _comment.SetTextColor(new Color(80, 80, 80));
                UiHelper.AddViewWithMarginsInDp(this, _comment, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 7, 0, 7, 7);

                _rating = new RatingBar(Context)
                    {
                        NumStars = 5,
                        IsIndicator = true
                    };
                UiHelper.AddViewInDp(headerLayout, _rating, ViewGroup.LayoutParams.WrapContent, 11);

                _author = new TextView(Context)
                    {
                        Gravity = GravityFlags.Left | GravityFlags.CenterVertical,
                        Typeface = FontsHelper.RobotoMedium
                    };
                _author.SetTextSize(ComplexUnitType.Sp, 14);
                UiHelper.SetPaddingInDp(_author, 10, 0);
                _author.SetSingleLine();
                _author.Ellipsize = TextUtils.TruncateAt.End;
                // Weight 1 gives the author the width left after the stars and the date. A long
                // name is cut with an ellipsis at the end, so the date stays visible on the right.
                UiHelper.AddViewInDpWithWeight(headerLayout, _author, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);

                _date = new TextView(Context)
                    {
                        Gravity = GravityFlags.Right | GravityFlags.CenterVertical,
                        Typeface = FontsHelper.RobotoItalic
                    };
                _date.SetTextSize(ComplexUnitType.Sp, 14);
                _date.SetSingleLine();
                // The date is added last, so it sits at the right end of the header after the
                // author's weighted space.
                headerLayout.AddView(_date, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            }

            public Review Review
            {
                get
                {
                    return _review;
                }
                set
                {
                    // The field is stored before Update runs. A null review makes Update throw a
                    // NullReferenceException.
                    _review = value;
                    Update();
                }
            }

            private void Update()
            {
                _comment.Text = _review.Text;
                _author.Text = _review.Author;
                // The review's rating is cast to float for the five-star bar.
                _rating.Rating = (float)_review.Rating;
                // Only the date is shown, formatted by the current culture's short date pattern.
                _date.Text = _review.PlacedAt.ToShortDateString();
            }
        }

        #endregion
    }
}
