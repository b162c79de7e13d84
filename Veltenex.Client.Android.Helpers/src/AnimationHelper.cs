/*
 * Builds short Android view animations for screen transitions: slides in or out along each edge,
 * scaling in or out from the centre, a combined scale-and-fade, and one animation that changes
 * nothing visible. Each factory returns a new Animation with the shared duration and a z-order
 * already set. Callers can start it at once or pair an entering animation with a leaving one. No
 * state is kept between calls.
 */
using Android.Views.Animations;

namespace Veltenex.Client.Android.Helpers
{
	public static class AnimationHelper
	{
		/// <summary>
		/// Duration in milliseconds used by every factory below, so changing it speeds up or slows
		/// down all transitions together.
		/// </summary>
		private const long AnimationsDuration = 100;

		public static Animation CreateSlideFromRigthAnimation()
		{
			// The arguments come in the order fromX type/value, toX type/value, fromY type/value,
			// toY type/value. RelativeToParent +1.0 starts the view one full parent width to the
			// right, and Absolute 0 ends it at its own position.
			var inFromRight = new TranslateAnimation(Dimension.RelativeToParent, +1.0f, Dimension.Absolute, 0.0f,
				Dimension.Absolute, 0.0f, Dimension.Absolute, 0.0f);
			inFromRight.Duration = AnimationsDuration;
			// Top draws the animated content above other content while it runs, so an entering
			// view covers the one that is leaving.
			inFromRight.ZAdjustment = ContentZorder.Top;
			return inFromRight;
		}

		public static Animation CreateSlideToRigthAnimation()
		{
			// Mirror of the slide-in: it starts at zero offset and ends one parent width to the
			// right, off screen.
			var outToRight = new TranslateAnimation(Dimension.Absolute, 0.0f, Dimension.RelativeToParent, +1.0f,
				Dimension.Absolute, 0.0f, Dimension.Absolute, 0.0f);
			outToRight.Duration = AnimationsDuration;
			outToRight.ZAdjustment = ContentZorder.Top;
			return outToRight;
		}

		public static Animation CreateSlideFromLeftAnimation()
		{
			var inFromLeft = new TranslateAnimation(Dimension.RelativeToParent, -1.0f, Dimension.Absolute, 0.0f,
				Dimension.Absolute, 0.0f, Dimension.Absolute, 0.0f);
			inFromLeft.Duration = AnimationsDuration;
			inFromLeft.ZAdjustment = ContentZorder.Top;
			return inFromLeft;
		}

		public static Animation CreateSlideToLeftAnimation()
		{
			var outToLeft = new TranslateAnimation(Dimension.Absolute, 0.0f, Dimension.RelativeToParent, -1.0f,
				Dimension.Absolute, 0.0f, Dimension.Absolute, 0.0f);
			outToLeft.Duration = AnimationsDuration;
			outToLeft.ZAdjustment = ContentZorder.Top;
			return outToLeft;
		}

		public static Animation CreateSlideFromTopAnimation()
		{
			// Vertical slides put the parent-relative value in the Y slots instead. Here -1.0
			// starts the view one parent height above its place, and +1.0 (below) starts it one
			// parent height beneath.
			var inFromTop = new TranslateAnimation(Dimension.Absolute, 0.0f, Dimension.Absolute, 0.0f,
				Dimension.RelativeToParent, -1.0f, Dimension.Absolute, 0.0f);
			inFromTop.Duration = AnimationsDuration;
			inFromTop.ZAdjustment = ContentZorder.Top;
			return inFromTop;
		}

		public static Animation CreateSlideToTopAnimation()
		{
			var outToTop = new TranslateAnimation(Dimension.Absolute, 0.0f, Dimension.Absolute, 0.0f,
				Dimension.Absolute, 0.0f, Dimension.RelativeToParent, -1.0f);
			outToTop.Duration = AnimationsDuration;
			outToTop.ZAdjustment = ContentZorder.Top;
			return outToTop;
		}

		public static Animation CreateSlideFromBottomAnimation()
		{
			var inFromBottom = new TranslateAnimation(Dimension.Absolute, 0.0f, Dimension.Absolute, 0.0f,
				Dimension.RelativeToParent, +1.0f, Dimension.Absolute, 0.0f);
			inFromBottom.Duration = AnimationsDuration;
			inFromBottom.ZAdjustment = ContentZorder.Top;
			return inFromBottom;
		}

		public static Animation CreateSlideToBottomAnimation()
		{
			var outToBottom = new TranslateAnimation(Dimension.Absolute, 0.0f, Dimension.Absolute, 0.0f,
				Dimension.Absolute, 0.0f, Dimension.RelativeToParent, +1.0f);
			outToBottom.Duration = AnimationsDuration;
			outToBottom.ZAdjustment = ContentZorder.Top;
			return outToBottom;
		}

		public static Animation CreateScaleInAnimation()
		{
			// Scales both axes from 0 to 1 around a pivot at half of the parent's width and
			// height.
			var scale = new ScaleAnimation(0, 1, 0, 1, Dimension.RelativeToParent, .5f, Dimension.RelativeToParent, .5f);
			scale.Duration = AnimationsDuration;
			scale.ZAdjustment = ContentZorder.Top;
			return scale;
		}

		public static Animation CreateScaleOutAnimation()
		{
			var scale = new ScaleAnimation(1, 0, 1, 0, Dimension.RelativeToParent, .5f, Dimension.RelativeToParent, .5f);
			scale.Duration = AnimationsDuration;
			scale.ZAdjustment = ContentZorder.Top;
			return scale;
		}

		public static Animation CreateFadeInAnimation()
		{
			var scale = new ScaleAnimation(0, 1, 0, 1,
				Dimension.RelativeToParent, .5f, Dimension.RelativeToParent, .5f);
			var alpha = new AlphaAnimation(0, 1);
			// Passing true makes the scale and the alpha share the set's interpolator, so the view
			// grows and fades in step.
			var anim = new AnimationSet(true);
			anim.AddAnimation(scale);
			anim.AddAnimation(alpha);
			// The set's duration is passed down to its children, so both the scale and the alpha
			// take the same 100 ms.
			anim.Duration = AnimationsDuration;
			anim.ZAdjustment = ContentZorder.Top;
			return anim;
		}

		public static Animation CreateFadeOutAnimation()
		{
			var scale = new ScaleAnimation(1, 0, 1, 0,
				Dimension.RelativeToParent, .5f, Dimension.RelativeToParent, .5f);
			var alpha = new AlphaAnimation(1, 0);
			var anim = new AnimationSet(true);
			anim.AddAnimation(scale);
			anim.AddAnimation(alpha);
			anim.Duration = AnimationsDuration;
			anim.ZAdjustment = ContentZorder.Top;
			return anim;
		}

		public static Animation CreateNoAnimation()
		{
			// Alpha stays at 1 for the whole duration, so the view looks unchanged but the
			// animation still lasts as long as the other transitions.
			var alpha = new AlphaAnimation(1, 1);
			alpha.Duration = AnimationsDuration;
			// Bottom keeps this content beneath any animation that runs at the same time with the
			// Top z-order.
			alpha.ZAdjustment = ContentZorder.Bottom;
			return alpha;
		}
	}
}
