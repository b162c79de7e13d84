/*
 * Vertical panel with a centered title and three full-width sign-in buttons, stacked VKontakte,
 * Facebook, Twitter. Each button's Click goes to a private handler that re-raises the matching
 * public event, so screens subscribe to this view instead of to the buttons.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class SocialLoginSelectView : LinearLayout
    {
        /// <summary>
        /// Raised with the tapped Button as sender, not this panel. Nothing happens while no
        /// handler is attached.
        /// </summary>
        public event EventHandler VKontakteClick;
        public event EventHandler FacebookClick;
        public event EventHandler TwitterClick;

        const string TitleSocialAuthLabelText = "Войти через социальную сеть";
        /// <summary>
        /// Public, so other code can reuse the same button captions.
        /// </summary>
        public const string VKontakteButtonText = "ВКонтакте";
        public const string FacebookButtonText = "Facebook";
        public const string TwitterButtonText = "Twitter";
        
        public SocialLoginSelectView(Context context) : base(context)
        {
            // Children are added in construction order, which sets their top-to-bottom order on
            // screen.
            Orientation = Orientation.Vertical;
            var titleSocialAuthLabel = new TextView(context)
            {
                Gravity = GravityFlags.Center,
                Text = TitleSocialAuthLabelText
            };

            // The title gets 10 dp padding. Each button below is added with FillParent width and
            // margin values of 10 and 5 in dp.
            titleSocialAuthLabel.SetPaddingInDp(10);
            AddView(titleSocialAuthLabel, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

            var vkontakteButton = new Button(context)
            {
                Text = VKontakteButtonText
            };
            vkontakteButton.Click += OnVKontakteClick;
            this.AddViewWithMarginsInDp(vkontakteButton, ViewGroup.LayoutParams.FillParent,
                ViewGroup.LayoutParams.WrapContent, 10, 5);

            var facebookButton = new Button(context)
            {
                Text = FacebookButtonText
            };
            facebookButton.Click += OnFacebookClick;
            this.AddViewWithMarginsInDp(facebookButton, ViewGroup.LayoutParams.FillParent,
                ViewGroup.LayoutParams.WrapContent, 10, 5);

            var twitterButton = new Button(context)
            {
                Text = TwitterButtonText
            };
            twitterButton.Click += OnTwitterClick;
            this.AddViewWithMarginsInDp(twitterButton, ViewGroup.LayoutParams.FillParent,
                ViewGroup.LayoutParams.WrapContent, 10, 5);
        }

        /// <summary>
        /// Forwards the original sender and arguments unchanged. The three handlers differ only in
        /// which event they raise.
        /// </summary>
        void OnVKontakteClick(object sender, EventArgs e)
        {
            if (VKontakteClick != null)
                VKontakteClick(sender, e);
        }

        void OnFacebookClick(object sender, EventArgs e)
        {
            if (FacebookClick != null)
                FacebookClick(sender, e);
        }

        void OnTwitterClick(object sender, EventArgs e)
        {
            if (TwitterClick != null)
                TwitterClick(sender, e);
        }
    }
}
