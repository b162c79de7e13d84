/*
 * Builds a read-only screen that lists a product's specifications. The constructor adds the views
 * once, in order: each specification gets an underlined group heading and then one text block of
 * "name: value" lines, both appended to ContentView. Attaching the view to a window reports a
 * specifications-screen analytics event. The left button and the system back press both run their
 * base handler first and then call NavigateBack.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Logic;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Catalog
{
    public class ProductPropertiesView : CustomScreenView
    {
        private const string ScreenTitle = "Характеристики";
        /// <summary>
        /// Both format strings are assigned to TextView.Text as plain strings, so the row format's
        /// trailing "\n" produces a real line break between properties.
        /// </summary>
        private const string HtmlGroupTitle = "{0}:";
        private const string HtmlPropertyRow = "{0}: {1}\n";

        private ProductDetails _product;

        public ProductPropertiesView(ProductDetails product) : base(true)
        {
            Title = ScreenTitle;

            _product = product;

            // With null Specifications the constructor adds nothing, and the screen shows only its
            // title.
            if (_product.Specifications != null)
            {
                foreach (var specification in _product.Specifications)
                {
                    var htmlText = string.Empty;

                    // A null, empty or whitespace-only group name gets the fixed fallback label,
                    // so every block still has a heading.
                    if (!string.IsNullOrWhiteSpace(specification.Group))
                    {
                        htmlText += string.Format(HtmlGroupTitle, specification.Group);
                    }
                    else
                    {
                        htmlText += string.Format(HtmlGroupTitle, "Общее");
                    }

                    var specificationGroup = new TextView(Context);
                    specificationGroup.Typeface = FontsHelper.RobotoMedium;
                    specificationGroup.PaintFlags |= PaintFlags.UnderlineText;
                    specificationGroup.SetTextSize(ComplexUnitType.Sp, 13f);
                    specificationGroup.SetTextColor(UiHelper.RgbColor(0x505050));
                    specificationGroup.Text = htmlText;
                    // The heading has no bottom margin, so it sits directly above its property
                    // list.
                    UiHelper.AddViewWithMarginsInDp(ContentView, specificationGroup, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7, 14, 0);

                    var properties = string.Empty;

                    foreach (var property in specification.Properties)
                    {
                        properties += string.Format(HtmlPropertyRow, property.Name, property.Value);
                    }

                    var specificationPropertiesList = new TextView(Context);
                    specificationPropertiesList.Typeface = FontsHelper.RobotoRegular;
                    specificationPropertiesList.SetTextSize(ComplexUnitType.Sp, 12f);
                    specificationPropertiesList.SetTextColor(UiHelper.RgbColor(0x505050));
                    // This drops the newline after the last row. For example, "A: 1\nB: 2\n"
                    // becomes "A: 1\nB: 2". An empty string is kept as it is, so Remove is never
                    // called with -1.
                    specificationPropertiesList.Text = properties.Length > 0 ? properties.Remove(properties.Length - 1) : properties;
                    UiHelper.AddViewWithMarginsInDp(ContentView, specificationPropertiesList, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);
                }
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // This runs on every attach, so each time the view is attached it is tracked again.
            VeltenexApplication.Logic.AnalyticsController.TrackSpecificationsScreen();
        }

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
    }
}
