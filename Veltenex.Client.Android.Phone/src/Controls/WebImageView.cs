/*
 * Displays an image loaded from a URL and shows a progress spinner while a shared downloader
 * fetches the file. SetImageUrl frees the current bitmap, shows the indicator and subscribes to a
 * download request. On success the cached file is decoded and set on the UI thread; on failure
 * only the indicator is hidden. One request is subscribed at a time, and it is swapped or dropped
 * under a lock on the image view, which Dispose also takes before unsubscribing and recycling the
 * bitmap.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using AsyncImageView;
using AsyncImageView.Common;

using Veltenex.Client.Android.Helpers;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class WebImageView : FrameLayout
    {
        private FrameLayout _waitIndicator;
        private ImageView _image;

        private string _url;
        private FileRequest _request;

        /// <summary>
        /// Static, so every instance shares one downloader and the cache that
        /// OnImageDownloadingSuccess reads from.
        /// </summary>
        private static FilesDownloader _filesDownloader = new FilesDownloader();

        public WebImageView(Context context)
            : base(context)
        {
            _waitIndicator = new FrameLayout(this.Context);
            _waitIndicator.Visibility = ViewStates.Gone;
            this.AddView(_waitIndicator);

            var progressBar = new ProgressBar(this.Context)
            {
                LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent, GravityFlags.Center)
            };
            _waitIndicator.AddView(progressBar);

            _image = new ImageView(context);
            this.AddView(_image);

            HideIndicator();
        }

        /// <summary>
        /// Clears _url as well, so a later SetImageUrl with the same URL downloads again instead of
        /// being skipped. The bitmap is detached from the view before Recycle so the view never
        /// draws a recycled bitmap.
        /// </summary>
        public void FreeImage()
        {
            var drawable = _image.Drawable as BitmapDrawable;
            var image = drawable == null ? null : drawable.Bitmap;

            _image.SetImageBitmap(null);
            _url = null;

            if (image != null)
            {
                image.Recycle();
                image.Dispose();
            }
        }

        public void ShowIndicator()
        {
            _waitIndicator.Visibility = ViewStates.Visible;
        }

        public void HideIndicator()
        {
            _waitIndicator.Visibility = ViewStates.Gone;
            _image.Visibility = ViewStates.Visible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _image != null)
            {
                // Handlers are removed under the same lock the download callbacks take, so a
                // callback arriving during disposal sees either the old request or null.
                lock (_image)
                {
                    if (_request != null)
                    {
                        _request.Process -= OnImageDownloadingProcess;
                        _request.Success -= OnImageDownloadingSuccess;
                        _request.Failure -= OnImageDownloadingFailed;
                        _request = null;
                    }
                }

                FreeImage();
                _image = null;
            }

            base.Dispose(disposing);
        }

        public void SetImageUrl(string imageUrl)
        {
            if (imageUrl == null)
            {
                FreeImage();
            }
            else
            {
                // Same URL as the image already loading or shown, so there is nothing to do.
                if (_url == imageUrl)
                {
                    return;
                }

                #pragma warning disable 612
                OnImageDownloadingStarted(null, new ImageDownloadingStartedEventArgs(imageUrl));
                #pragma warning restore 612
                _url = imageUrl;

                lock (_image)
                {
                    // Unsubscribing from the previous request keeps a late completion for an older
                    // URL from replacing the new image.
                    if (_request != null)
                    {
                        _request.Process -= OnImageDownloadingProcess;
                        _request.Success -= OnImageDownloadingSuccess;
                        _request.Failure -= OnImageDownloadingFailed;
                        _request = null;
                    }

                    _filesDownloader.GetOrCreateFileRequest(imageUrl, out _request);
                    _request.Process += OnImageDownloadingProcess;
                    _request.Success += OnImageDownloadingSuccess;
                    _request.Failure += OnImageDownloadingFailed;
                    _request.Download();
                }
            }
        }

        #region private;

        private void OnImageDownloadingStarted(object sender, ImageDownloadingStartedEventArgs args)
        {
            FreeImage();
            ShowIndicator();
        }

        private void OnImageDownloadingProcess(object sender, ImageDownloadingProcessEventArgs args)
        {
        }

        private void OnImageDownloadingSuccess(object sender, ImageDownloadingSuccessEventArgs args)
        {
            lock (_image)
            {
                _request = null;
            }

            // Decoding runs on the callback's thread; only setting the bitmap and hiding the
            // spinner is posted to the UI thread.
            using (var stream = _filesDownloader.Cache.CreateStreamForReading(args.FileDetails))
            {
                var bitmap = BitmapFactory.DecodeStream(stream);
                UiHelper.RunOnUiThread(() =>
                    {
                        _image.SetImageBitmap(bitmap);
                        HideIndicator();
                    });
            }
        }

        private void OnImageDownloadingFailed(object sender, ImageDownloadingFailureEventArgs args)
        {
            // On failure the image stays empty after FreeImage, and only the spinner is hidden.
            lock (_image)
            {
                _request = null;
            }

            UiHelper.RunOnUiThread(HideIndicator);
        }

        #endregion
    }
}
