/*
 * Two-thumb range slider over 0..Max: Progress is the lower thumb and SecondaryProgress the upper
 * one. The thumbs never cross and never leave 0..Max; each change of a thumb, by touch or by code,
 * raises its event once both values are in place. A touch takes the nearer thumb on Down and
 * moves it until Up.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class RangeSliderView : View
    {
        int _max = 100;
        int _progress;
        int _secondaryProgress;
        bool _movingLowerThumb;

        public event Action ProgressChanged;
        public event Action SecondaryProgressChanged;

        public RangeSliderView(Context context) : base(context)
        {
        }

        public Drawable ProgressDrawable { get; set; }

        public Drawable Thumb { get; set; }

        /// <summary>
        /// Distance in pixels between each end of the track and the farthest place of a thumb.
        /// </summary>
        public int ThumbPadding { get; set; }

        public int Max
        {
            get { return _max; }
            set
            {
                _max = Math.Max(0, value);
                var secondaryProgress = Math.Min(_secondaryProgress, _max);
                SetThumbs(Math.Min(_progress, secondaryProgress), secondaryProgress);
            }
        }

        public int Progress
        {
            get { return _progress; }
            set { SetThumbs(Math.Max(0, Math.Min(value, _secondaryProgress)), _secondaryProgress); }
        }

        public int SecondaryProgress
        {
            get { return _secondaryProgress; }
            set { SetThumbs(_progress, Math.Max(_progress, Math.Min(value, _max))); }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var value = ValueAt(e.GetX());
            if (e.Action == MotionEventActions.Down)
            {
                var toLower = Math.Abs(value - _progress);
                var toUpper = Math.Abs(value - _secondaryProgress);
                _movingLowerThumb = toLower < toUpper || (toLower == toUpper && value < _progress);
            }
            else if (e.Action != MotionEventActions.Move && e.Action != MotionEventActions.Up)
            {
                return true;
            }

            if (_movingLowerThumb)
                Progress = value;
            else
                SecondaryProgress = value;
            return true;
        }

        int ValueAt(float x)
        {
            var start = PaddingLeft + ThumbPadding;
            var length = Width - PaddingRight - ThumbPadding - start;
            if (length <= 0)
                return 0;
            var part = Math.Max(0f, Math.Min(1f, (x - start) / length));
            return (int)Math.Round(part * _max);
        }

        void SetThumbs(int progress, int secondaryProgress)
        {
            var progressChanged = progress != _progress;
            var secondaryProgressChanged = secondaryProgress != _secondaryProgress;
            _progress = progress;
            _secondaryProgress = secondaryProgress;

            if (progressChanged || secondaryProgressChanged)
                PostInvalidate();
            if (progressChanged && ProgressChanged != null)
                ProgressChanged();
            if (secondaryProgressChanged && SecondaryProgressChanged != null)
                SecondaryProgressChanged();
        }
    }
}
