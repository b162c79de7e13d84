/*
 * Text field whose validation message, set through Error, stays shown with the field whether or
 * not the field has focus, until Error is set to null (an empty message clears it too). EditPhone
 * builds on it.
 */
using System;
using Android.Content;
using Android.Widget;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class EditTextWithError : EditText
    {
        public EditTextWithError(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public EditTextWithError(Context context)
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
