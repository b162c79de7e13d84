/*
 * Button that carries an error mark: the message set through Error is shown with the button,
 * though a button in a list row never takes focus, until Error is set to null (an empty message
 * clears it too).
 */
using Android.Content;
using Android.Widget;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class ButtonWithError : Button
    {
        public ButtonWithError(Context context)
            : base(context)
        {
        }

        public override string Error
        {
            get { return base.Error; }
            set { base.Error = string.IsNullOrEmpty(value) ? null : value; }
        }
    }
}
