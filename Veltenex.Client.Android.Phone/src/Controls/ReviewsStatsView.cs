/*
 * Rating summary of a product's reviews: the final rating (the average, with its stars) and the
 * number of reviews, then one row per star value from five down to one with the number of reviews
 * that gave it. CalcStat rebuilds the block from the list it is given each time; with no reviews
 * the block is hidden.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class ReviewsStatsView : LinearLayout
    {
        /// <summary>
        /// Captions shown before the average and the total. The number is appended directly after
        /// the trailing space.
        /// </summary>
        const string ResultRatingTitle = "Итоговая оценка: ";
        const string ReviewsCountTitle = "Всего отзывов: ";

        public ReviewsStatsView(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// The list must not be null. Each call clears every child first, so calling again replaces
        /// the block instead of adding to it. An empty list leaves the block hidden and empty.
        /// </summary>
        public void CalcStat(List<Review> reviews)
        {
            RemoveAllViews();
            Visibility = reviews.Any() ? ViewStates.Visible : ViewStates.Gone;
            if (!reviews.Any())
                return;

            // The average is shown with at most one decimal. Ratings 5, 4 and 4 give 4.333…,
            // printed as 4.3 with the culture's separator, and an average of exactly 4 prints as
            // 4.
            var average = reviews.Average(review => review.Rating);
            var resultLayout = new LinearLayout(Context);
            resultLayout.SetVerticalGravity(GravityFlags.CenterVertical);
            AddView(resultLayout, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            UiHelper.AddViewWithMarginsAndWeightInDp(resultLayout, NewLabel(ResultRatingTitle + average.ToString("0.#"), FontsHelper.RobotoMedium),
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0, 1);
            // Cast to float because RatingBar.Rating takes a float.
            UiHelper.AddViewInDp(resultLayout, NewStars((float)average), ViewGroup.LayoutParams.WrapContent, 11);
            UiHelper.AddViewWithMarginsInDp(this, NewLabel(ReviewsCountTitle + reviews.Count, FontsHelper.RobotoRegular),
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0, 3);

            // Each row counts only the reviews whose Rating equals its star value exactly. A
            // rating outside 1 to 5 shows in no row but still counts in the total and the average.
            for (int stars = 5; stars >= 1; stars--)
            {
                var row = new LinearLayout(Context);
                row.SetVerticalGravity(GravityFlags.CenterVertical);
                AddView(row, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                UiHelper.AddViewInDp(row, NewStars(stars), ViewGroup.LayoutParams.WrapContent, 11);
                // Count scans the whole list for each row, so there are five passes in all.
                var count = NewLabel(reviews.Count(review => review.Rating == stars).ToString(), FontsHelper.RobotoRegular);
                UiHelper.SetPaddingInDp(count, 10, 0);
                row.AddView(count, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            }
        }

        TextView NewLabel(string text, Typeface typeface)
        {
            var label = new TextView(Context)
                {
                    Text = text,
                    Typeface = typeface
                };
            label.SetTextSize(ComplexUnitType.Sp, 14);
            return label;
        }

        RatingBar NewStars(float rating)
        {
            // Every bar has five stars, whatever rating is passed.
            return new RatingBar(Context)
                {
                    NumStars = 5,
                    Rating = rating
                };
        }
    }
}
