/*
 * Shares text with a link on Facebook, Twitter or Vkontakte through Xamarin.Social services,
 * signing the user in first when no account is held for that network. Initialize builds the three
 * services from client ids, secrets, scope and callback URL held by the settings repository, so it
 * must run before PresentShare. Accounts are kept only in memory, one field per network, and are
 * set from the authentication callback. Both the sign-in and share screens are started as
 * activities from UiHelper's current activity, and the share callbacks do nothing with their
 * result.
 */
using System;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Veltenex.Client.Common.Logic.Services.Social;
using Xamarin.Auth;
using Xamarin.Social;
using Xamarin.Social.Services;

namespace Veltenex.Client.Android.Logic.Services.Social
{
    public class AndroidSocialService : BaseSocialService
    {
        /// <summary>
        /// One account per network, null until the user authenticates during this process; nothing
        /// here persists them.
        /// </summary>
        private Account _fbAccount;
        private Account _twitterAccount;
        private Account _vkAccount;

        private FixedFacebookService _facebookService;
        private TwitterService _twitterService;
        private VkontakteService _vkontakteService;

        public AndroidSocialService()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            _facebookService = new FixedFacebookService
                                   {
                                       ClientId = _settingsRepository.FacebookClientId
                                   };
            _vkontakteService = new VkontakteService
                                    {
                                        ClientId = _settingsRepository.VkontakteClientId,
                                        ClientSecret = _settingsRepository.VkontakteClientSecret,
                                        Scope = _settingsRepository.VkontakteScope
                                    };
            _twitterService = new TwitterService
                                  {
                                      ConsumerKey = _settingsRepository.TwitterConsumerKey,
                                      ConsumerSecret = _settingsRepository.TwitterConsumerSecret,
                                      CallbackUrl = new Uri(_settingsRepository.TwitterCallbackUrl)
                                  };
        }

        /// <summary>
        /// Maps a network to its configured service, or returns null for any other value.
        /// </summary>
        private Service GetServiceForNetwork(SocialNetwork network)
        {
            switch (network)
            {
                case SocialNetwork.Facebook:
                    return _facebookService;
                case SocialNetwork.Twitter:
                    return _twitterService;
                case SocialNetwork.Vkontakte:
                    return _vkontakteService;
                default:
                    return null;
            }
        }

        private Account GetAccountForNetwork(SocialNetwork network)
        {
            switch (network)
            {
                case SocialNetwork.Facebook:
                    return _fbAccount;
                case SocialNetwork.Twitter:
                    return _twitterAccount;
                case SocialNetwork.Vkontakte:
                    return _vkAccount;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unknown networks are ignored, so nothing is stored for them.
        /// </summary>
        private void SetAccountForNetwork(SocialNetwork network, Account account)
        {
            switch (network)
            {
                case SocialNetwork.Facebook:
                    _fbAccount = account;
                    break;
                case SocialNetwork.Twitter:
                    _twitterAccount = account;
                    break;
                case SocialNetwork.Vkontakte:
                    _vkAccount = account;
                    break;
            }
        }

        /// <summary>
        /// new Uri throws if url is null or is not an absolute URI.
        /// </summary>
        private Item CreateShareItem(string text, string url)
        {
            var result = new Item();

            result.Text = text;
            result.Links.Add(new Uri(url));

            return result;
        }

        /// <summary>
        /// Opens the share screen for an item on the current activity with request code 1. The
        /// completion callback is empty.
        /// </summary>
        private void ShareItem(Service service, Item shareItem)
        {
            var intent = service.GetShareUI(
                UiHelper.CurrentActivity,
                shareItem,
                result =>
                {
                    
                });
            UiHelper.CurrentActivity.StartActivityForResult(intent, 1);
        }

        /// <summary>
        /// Resolves the service and account, then either shares at once or signs in first and
        /// shares from the authentication callback.
        /// </summary>
        public override void PresentShare(string text, string url, SocialNetwork network)
        {
            var service = GetServiceForNetwork(network);
            var account = GetAccountForNetwork(network);

            var shareItem = CreateShareItem(text, url);
            // Captured now, so the deferred share after sign-in starts from the same activity that
            // launched the sign-in screen.
            var activity = UiHelper.CurrentActivity;
            // Reads the captured local account. The auth callback assigns that local before
            // invoking this action, so after a successful sign-in the guard passes.
            Action shareAction = () =>
            {
                if (account != null)
                {
                    var intent = service.GetShareUI(
                        activity,
                        shareItem,
                        result =>
                        {
                    
                        });
                    activity.StartActivityForResult(intent, 1);
                }
            };


            if (account == null)
            {
                var intent = service.GetAuthenticateUI(
                    activity,
                    a =>
                    {
                        // The captured local guards against repeated callbacks, so only the first
                        // non-null account is stored and triggers the share. If null is delivered,
                        // account stays null, shareAction does nothing, and a later callback can
                        // still proceed.
                        if (account == null)
                        {
                            account = a;
                            SetAccountForNetwork(network, a);
                            shareAction();
                        }
                    });
                // Request code 1 is used for every screen this class launches.
                activity.StartActivityForResult(intent, 1);
            }
            else
            {
                shareAction();
            }
        }
    }
}
