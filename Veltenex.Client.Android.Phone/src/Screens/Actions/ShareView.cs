/*
 * Provides a row of three tappable labels that share a product on VKontakte, Facebook or Twitter.
 * Each tap first sends a share analytics event with the product's prices and the user's region. It
 * then raises ClickShare and asks the social service to present a share. The shared text is built
 * from the product name and online price, and the product URL is passed with it.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Actions
{
    public class ShareView : LinearLayout
    {
        /// <summary>
        /// Выызвается при нажатии кнопки share
        /// </summary>
        public event Action ClickShare;

        /// <summary>
        /// Source of the name, prices and URL used both for the share text and for analytics; it is
        /// set once in the constructor.
        /// </summary>
        private ProductDetails _product;

        public ShareView(Context context, ProductDetails product)
            : base(context)
        {
            // Centers the labels horizontally within the row.
            SetHorizontalGravity(GravityFlags.CenterHorizontal);
            this.SetPaddingInDp(0, 14);

            _product = product;

            // Each label places its network icon above the text as the top compound drawable, with
            // a 5 dp gap. All three labels are built the same way and differ only in icon, text
            // and click handler.
            var vkont = new TextView(Context);
            vkont.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.vkont_icon, 0, 0);
            vkont.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.vkont_icon, 0, 0);
            vkont.CompoundDrawablePadding = UiHelper.DpToPixels(5);
            vkont.Typeface = FontsHelper.RobotoRegular;
            vkont.SetTextSize(ComplexUnitType.Sp, 10);
            vkont.Gravity = GravityFlags.CenterHorizontal;
            vkont.Text = "ВКонтакте";
            vkont.Click += OnVkontakteClicked;
            this.AddViewWithMarginsInDp(vkont, ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent, 20, 7);

            var face = new TextView(Context);
            face.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.face_icon, 0, 0);
            face.CompoundDrawablePadding = UiHelper.DpToPixels(5);
            face.Typeface = FontsHelper.RobotoRegular;
            face.SetTextSize(ComplexUnitType.Sp, 10);
            face.Gravity = GravityFlags.CenterHorizontal;
            face.Text = "Facebook";            
            face.Click += OnFacebookClicked;
            this.AddViewWithMarginsInDp(face, ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent, 20, 7);

            var twitter = new TextView(Context);
            twitter.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.twitter_icon, 0, 0);
            twitter.CompoundDrawablePadding = UiHelper.DpToPixels(5);
            twitter.Typeface = FontsHelper.RobotoRegular;
            twitter.SetTextSize(ComplexUnitType.Sp, 10);
            twitter.Gravity = GravityFlags.CenterHorizontal;
            twitter.Text = "Twitter";
            twitter.Click += OnTwitterClicked;
            this.AddViewWithMarginsInDp(twitter, ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent, 20, 7);
        }

        private void ShareOnNetwork(SocialNetwork network)
        {
            // ClickShare subscribers are notified before the share is presented. The null check
            // avoids invoking an event that has no handlers.
            if (ClickShare != null)
            {
                ClickShare();
            }
            // The share text joins NameWithBrand and OnlinePrice, with the price formatted by its
            // default ToString in the current culture.
            var name = string.Format("{0} по цене {1} руб.", _product.NameWithBrand, _product.OnlinePrice);
            VeltenexApplication.Logic.SocialService.PresentShare(name, _product.Url, network);
        }

        private void OnVkontakteClicked(object sender, EventArgs e)
        {
            // Tracking runs before sharing, so the event is recorded before the share is
            // presented. Each handler passes its own network label and SocialNetwork value.
            TrackShare("VKontakte");
            ShareOnNetwork(SocialNetwork.Vkontakte);
        }

        private void OnTwitterClicked(object sender, EventArgs e)
        {
            TrackShare("Twitter");
            ShareOnNetwork(SocialNetwork.Twitter);
        }

        private void OnFacebookClicked(object sender, EventArgs e)
        {
            TrackShare("Facebook");
            ShareOnNetwork(SocialNetwork.Facebook);
        }

        private void TrackShare(string socialNetwork)
        {
            // The reported discount is OldPrice minus OnlinePrice as text: 1500 and 1200 give
            // "300". Without an old price it stays "0".
            decimal? oldPrice = _product.OldPrice;
            string delta = "0";
            if (oldPrice != null)
            {
                delta = (oldPrice - _product.OnlinePrice).ToString();
            }

            // The second argument is always sent empty. The region name is read from the app's
            // logic layer at the moment of tracking.
            VeltenexApplication.Logic.AnalyticsController.TrackShare(_product.NameWithBrand,
                    string.Empty,
                    _product.OnlinePrice.ToString(),
                    delta,
                    VeltenexApplication.Logic.UserRegion.Name,
                    socialNetwork);
        }
    }
}
