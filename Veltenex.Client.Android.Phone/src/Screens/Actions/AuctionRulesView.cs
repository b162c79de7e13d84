/*
 * Shows the auction rules, a fixed block of Russian HTML, in a WebView with a transparent
 * background on a screen with a cancel button. The rules markup is wrapped in a styled page
 * template once, in the constructor. The cancel button and the back key both leave the screen. An
 * analytics event is sent when the view is attached to a window.
 */
using Android.Graphics;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Veltenex.Client.Android.Phone.Screens.Actions
{
    public class AuctionRulesView : CustomScreenView
    {
        /// <summary>
        /// The CSS braces are doubled because the template goes through string.Format: "{{" comes
        /// out as "{", and only {0} is replaced, by the rules markup as the page body.
        /// </summary>
        private const string HtmlTemplate = @"<html><head><style type=""text/css"">body {{background-color: transparent; line-height: 1.2; margin: 0; padding: 3mm; font-size: 12; color: #3c3c3c; text-shadow: 0px 1px 0px rgba(255,255,255,0.5);}}ol, ul {{ background-color: transparent; line-height: 1.2; padding: 0px 0px 0px 20px; font-size: 12; color: #3c3c3c; text-shadow: 0px 1px 0px rgba(255,255,255,0.5);}}</style></head><body>{0}</body></html>";

        /// <summary>
        /// This text is passed as the format argument rather than as the format string, so any
        /// braces in it would be copied as they are.
        /// </summary>
        private const string AuctionRules = @"<div class=""information"">
<div class=""infotext""><a name=""a1""></a>
<h3>Правила участия и проведения аукциона.</h3><ol><li> Участвовать в аукционе могут все зарегистрированные пользователи</li><li>Стартовая цена аукционного товара, минимально возможный размер ставки и временной промежуток задаются перед каждым новым аукционом </li><li>Участник аукциона не может сделать 2 и более ставки подряд </li><li>Победителем становится тот участник, кто успел сделать ставку последним </li></ol><p><b>Внимание!</b> Администрация оставляет за собой право отключить участников от аукциона и чата без предупреждения, если: </p><ul><li> Участники при переписке в чате используют ненормативную лексику, оскорбляют организаторов и\или участников и рекламируют другие компании </li><li> Победитель отказывается от выигранного лота, не имея на это уважительных причин </li></ul><h3> Условия получения выигранного лота.</h3><ol><li> На следующий рабочий день, после завершения аукциона с победителем связывается оператор call центра. Если номер телефона победителя указан в профиле, оператор свяжется по телефону, если нет, то победитель получит письмо на e-mail указанный при регистрации.</li><li> Докупить при необходимости другие товары, можно, когда с победителем аукциона свяжется оператор.</li>
	<li> Если оператору в течение 3-х дней не удаётся связаться с победителем, аукцион считается не состоявшимся.</li><li> Получить и оплатить выигранный лот аукциона можно либо при самовывозе из розничного магазина и pick up пункта, либо при оформлении доставки.</li><li> Победитель может забрать лот в течение 3-х дней.</li><li> При оплате выигранного лота нельзя использовать бонусы.</li><li> Если вы уверены, что в вашем профиле указана верная информация, а в течение 3-х дней не было ни письма, ни звонка. Просьба связаться с нами самостоятельно.Написать вы можете вот сюда Претензии действительны в течение недели, после совершения аукциона. </li></ol></div></div>";

        public AuctionRulesView()
            : base(LeftButtonTypes.Cancel, false)
        {
            // Nothing else keeps a reference to this WebView; it is reached only through
            // ContentView after AddView.
            var rulesWebView = new WebView(Context);

            var fullRulesHtml = string.Format(HtmlTemplate, AuctionRules);

            ContentView.AddView(rulesWebView, LayoutParams.MatchParent, LayoutParams.MatchParent);
            Title = "Правила аукциона";
            // The text encoding is declared as "utf-8" so the Cyrillic text in the page is decoded
            // correctly.
            rulesWebView.LoadDataWithBaseURL(null, fullRulesHtml, "text/html", "utf-8", null);
            // Together with the transparent CSS background in the template, this lets the screen's
            // own background show through behind the text.
            rulesWebView.SetBackgroundColor(Color.Transparent);
        }

        /// <summary>
        /// Runs the base handling first, then navigates back, so the cancel button closes the
        /// screen.
        /// </summary>
        protected override void OnLeftButtonClick()
        {
            base.OnLeftButtonClick();
            NavigateBack();
        }

        /// <summary>
        /// Mirrors the cancel button, so the hardware back key and the cancel button both leave the
        /// screen the same way.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            NavigateBack();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Runs on every attach, so a view that is attached again reports the screen again.
            VeltenexApplication.Logic.AnalyticsController.TrackAuctionRulesScreen();
        }
    }
}
