/*
 * Phone-number field that rewrites its text through FormatHelper.FormatPhone on every edit and
 * keeps the caret right after the last digit.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views.InputMethods;

namespace Veltenex.Client.Android.Phone.Controls
{
    using Helpers;

    public class EditPhone : EditTextWithError
    {
        public EditPhone(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            InputType = InputTypes.ClassPhone;
        }

        public EditPhone(Context context)
            : base(context)
        {
            InputType = InputTypes.ClassPhone;
        }

        /// <summary>
        /// Guards against re-entry: assigning Text raises OnTextChanged again, and that inner call
        /// goes to the base instead of formatting a second time.
        /// </summary>
        bool _phoneInFormatting;
        protected override void OnSelectionChanged(int selStart, int selEnd)
        {
            var pos = Text.Length - 1;
            // Scans back over trailing non-digits and stops below index 4, so an 8-character text
            // ending in two non-digits puts the caret at 6.
            while (!((pos < 4) || char.IsDigit(Text[pos])))
                pos--;

            if (selStart != pos + 1)
                SetSelection(selEnd = selStart = pos + 1);

            base.OnSelectionChanged(selStart, selEnd);
        }
        
        protected override void OnTextChanged(Java.Lang.ICharSequence text, int start, int before, int after)
        {
            if (!_phoneInFormatting)
            {
                _phoneInFormatting = true;
                Text = FormatHelper.FormatPhone(text.ToString());
                _phoneInFormatting = false;
            }
            else
                base.OnTextChanged(text, start, before, after);
        }
    }
}
