/*
 * Enables or disables something through a ValidarEditTextListener based on the length of text
 * typed into a watched view. On each change, OnTextChanged checks the id of the view given to the
 * constructor. For edit_text or edit_text2, it calls Disable below 4 characters and Enable from 4
 * upward. Views with any other id produce no callback. The watcher should be attached to the same
 * view it was built with, because the id comes from that view, not from the text.
 */
using System;
using Android.Text;
using Android.Views;

namespace ZalvoTra.AndroidPlatform
{
    public class GenericTextWatcher : Java.Lang.Object, ITextWatcher
    {
        private View _view;

        /// <summary>
        /// The implementer decides what Enable and Disable act on. They are called on every text
        /// change, so the same call can repeat many times.
        /// </summary>
        public interface ValidarEditTextListener
        {
            void Enable();
            void Disable();
        }

        private ValidarEditTextListener _validarEditTextListener;

        public GenericTextWatcher(View view, ValidarEditTextListener listener)
        {
            _view = view;
            _validarEditTextListener = listener;
        }
        #region ITextWatcher implementation  
        public void AfterTextChanged(IEditable s)
        {
            
            Console.WriteLine("hace algo despues");
            var id = _view.Id;

        }
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            Console.WriteLine("hace algo antes");
        }
        /// <summary>
        /// Example: "abc" has length 3 and calls Disable, while "abcd" has length 4 and calls
        /// Enable. The text is the full current content, not just the changed part.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            var str = s.ToString();

            var id = _view.Id;

            // Both ids apply the same 4-character rule. Any other id leaves the listener
            // untouched.
            switch (id)
            {
                case Resource.Id.edit_text:
                    if (str.Length < 4){
                        _validarEditTextListener.Disable();
                    }else{
                        _validarEditTextListener.Enable();
                    }
                    break;
                case Resource.Id.edit_text2:
                    if (str.Length < 4){
                        _validarEditTextListener.Disable();
                    }
                    else{
                        _validarEditTextListener.Enable();
                    }
                    break;

            }


        }
        #endregion
    }
}
