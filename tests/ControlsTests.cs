using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Xunit;

namespace Veltenex.Tests
{
	// The rules of 007's own controls that the catalogue screens rest on.
	public class ControlsTests
	{
		static IEnumerable<string> Texts(View view)
		{
			if (view is TextView text)
				return new[] { text.Text };
			var group = view as ViewGroup;
			return group == null ? Enumerable.Empty<string>() : Enumerable.Range(0, group.ChildCount).SelectMany(i => Texts(group.GetChildAt(i)));
		}

		static List<Review> Reviews(params int[] ratings)
		{
			return ratings.Select((rating, i) => new Review { Id = i, Rating = rating }).ToList();
		}

		[Fact]
		public void ReviewsStatsShowAverageCountAndCountPerStarAndAreRebuiltEachTime()
		{
			if (UiHelper.CurrentActivity == null)
				UiHelper.CurrentActivity = new Activity();
			var stats = new ReviewsStatsView(Application.Context);

			stats.CalcStat(Reviews(5, 5, 2));
			Assert.Equal(new[] { "Итоговая оценка: 4", "Всего отзывов: 3", "2", "0", "0", "1", "0" }, Texts(stats));

			stats.CalcStat(Reviews(3, 4));
			Assert.Equal(new[] { "Итоговая оценка: " + 3.5.ToString("0.#"), "Всего отзывов: 2", "0", "1", "1", "0", "0" }, Texts(stats));
			Assert.Equal(ViewStates.Visible, stats.Visibility);

			stats.CalcStat(new List<Review>());
			Assert.Equal(ViewStates.Gone, stats.Visibility);
		}

		static MotionEvent Touch(MotionEventActions action, float x)
		{
			var e = new MotionEvent(action, 0, 0);
			e.OffsetLocation(x - e.GetX(), 0);
			return e;
		}

		[Fact]
		public void RangeSliderKeepsThumbsOrderedWithinMaxAndRaisesTheirEvents()
		{
			var slider = new RangeSliderView(Application.Context);
			int lower = 0, upper = 0;
			slider.ProgressChanged += () => lower++;
			slider.SecondaryProgressChanged += () => upper++;

			slider.Max = 10;
			slider.SecondaryProgress = 20;
			slider.Progress = 12;
			Assert.Equal((10, 10, 1, 1), (slider.Progress, slider.SecondaryProgress, lower, upper));

			slider.Progress = 2;
			slider.SecondaryProgress = 8;
			slider.SecondaryProgress = 8;
			Assert.Equal((2, 8, 2, 2), (slider.Progress, slider.SecondaryProgress, lower, upper));

			// A touch takes the nearer thumb, which stops at the other one.
			slider.DispatchTouchEvent(Touch(MotionEventActions.Down, slider.Width * 0.3f));
			Assert.Equal((3, 8), (slider.Progress, slider.SecondaryProgress));
			slider.DispatchTouchEvent(Touch(MotionEventActions.Move, slider.Width * 0.9f));
			slider.DispatchTouchEvent(Touch(MotionEventActions.Up, slider.Width * 0.9f));
			Assert.Equal((8, 8), (slider.Progress, slider.SecondaryProgress));
			slider.DispatchTouchEvent(Touch(MotionEventActions.Down, slider.Width * 0.9f));
			Assert.Equal((8, 9, 4, 3), (slider.Progress, slider.SecondaryProgress, lower, upper));

			slider.Max = 5;
			Assert.Equal((5, 5, 5, 4), (slider.Progress, slider.SecondaryProgress, lower, upper));
		}
	}
}
