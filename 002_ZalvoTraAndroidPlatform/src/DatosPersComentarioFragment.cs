/*
 * Full-screen dialog where the user sends a comment with a contact email and phone, prefilled from
 * a RelFam when one was given. Pressing send runs the request on a thread-pool thread, and a
 * loading view replaces the send button meanwhile. The result is stored in pendingResult and shown
 * on the UI thread by DeliverPendingResult, which both the worker and OnResume call. OnPause sets
 * haveToCancelTasks and OnResume clears it, so a result is held back until the dialog is resumed
 * and the alert can be shown.
 */
using System;
using System.Threading;
using Android.OS;
using Android.Text.Method;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

using Google.Android.Material.Button;

namespace ZalvoTra.AndroidPlatform
{
    public class DatosPersComentarioFragment : AppCompatDialogFragment, View.IOnClickListener
    {
        string className = "DatosPersComentarioFragment.";
        RelFam relFam;
        string fullName = "";
        string email = "";
        string phone = "";
        bool haveToCancelTasks = false;
        bool? pendingResult = null;
        private string screenName = "DatosPersComentarioFragment";

        private EditText et_frag_comment_comment;
        private EditText et_frag_comment_email;
        private EditText et_frag_comment_phone;

        LinearLayout ll_animation_loading;
        MaterialButton btn_frag_comment_send;

        /// <summary>
        /// The parameterless constructor leaves relFam null, so the contact fields start empty.
        /// </summary>
        public DatosPersComentarioFragment()
        {
        }

        public DatosPersComentarioFragment(RelFam relFam)
        {
            this.relFam = relFam;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.frag_comment, container);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            view.FindViewById<ImageButton>(Resource.Id.btn_frag_comment_close).SetOnClickListener(this);
            btn_frag_comment_send = view.FindViewById<MaterialButton>(Resource.Id.btn_frag_comment_send);
            btn_frag_comment_send.SetOnClickListener(this);

            var et_frag_comment_fullname = view.FindViewById<EditText>(Resource.Id.et_frag_comment_fullname);
            et_frag_comment_email = view.FindViewById<EditText>(Resource.Id.et_frag_comment_email);
            et_frag_comment_phone = view.FindViewById<EditText>(Resource.Id.et_frag_comment_phone);
            et_frag_comment_comment = view.FindViewById<EditText>(Resource.Id.et_frag_comment_comment);
            ll_animation_loading = view.FindViewById<LinearLayout>(Resource.Id.ll_animation_loading);
            if (relFam != null)
            {
                // NombreCompleto is preferred; Nombres is used only when NombreCompleto is null.
                et_frag_comment_fullname.Text = relFam.NombreCompleto != null ? relFam.NombreCompleto : relFam.Nombres;
                et_frag_comment_email.Text = relFam.Email;
                et_frag_comment_phone.Text = relFam.Celular;
            }
        }
        public override void OnStart()
        {
            base.OnStart();
            var dialog = Dialog;
            if (dialog != null)
            {
                // Runs in OnStart, once the dialog and its window exist, and makes the dialog fill
                // the screen in both directions.
                dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }
        }
        public override void OnResume()
        {
            base.OnResume();
            UtilesFirebase utilesFirebase = new UtilesFirebase();
            utilesFirebase.trackFirebaseAnalytics(this.Context, this.Activity, screenName);
            // Clearing the flag before DeliverPendingResult lets a result that arrived while the
            // dialog was paused be shown now.
            haveToCancelTasks = false;
            DeliverPendingResult();
        }

        public override void OnPause()
        {
            haveToCancelTasks = true;
            base.OnPause();
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btn_frag_comment_close:
                    Dialog.Dismiss();
                    break;
                case Resource.Id.btn_frag_comment_send:
                    // The request blocks, so it runs off the UI thread. Each tap queues another
                    // request.
                    ThreadPool.QueueUserWorkItem(o => callCommentService());
                    break;
                default:
                    break;
            }
        }

        void callCommentService()
        {
            Activity.RunOnUiThread(() => { ShowLoading(true); });
            DatosPersonalesController datosPersonalesController = new DatosPersonalesController();
            // sendComment gets the comment, email and phone texts and returns whether it
            // succeeded.
            bool success = datosPersonalesController.sendComment(et_frag_comment_comment.Text, et_frag_comment_email.Text, et_frag_comment_phone.Text);
            // When the dialog paused during the request, the result is kept and shown when the
            // dialog resumes.
            pendingResult = success;
            if (haveToCancelTasks)
                return;

            Activity.RunOnUiThread(DeliverPendingResult);
        }

        void DeliverPendingResult()
        {
            // Does nothing while paused or when no result is pending. Clearing pendingResult
            // before building the alert means each result is shown only once.
            if (haveToCancelTasks || !pendingResult.HasValue)
                return;
            bool success = pendingResult.Value;
            pendingResult = null;
            ShowLoading(false);

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogTheme);
            // The alert cannot be closed with back or an outside tap, so the user must press its
            // button.
            alert.SetCancelable(false);
            if (success)
            {
                alert.SetMessage(Resources.GetString(Resource.String.dialog_response_comment_success));
            }
            else
            {
                alert.SetMessage(Resources.GetString(Resource.String.api_err_cobros_advice));
            }

            // Accepting closes the alert. Only on success does the comment dialog itself close, so
            // after a failure the user can edit the text and send again.
            alert.SetPositiveButton(Resource.String.button_dialog_accept, (a, c) =>
            {
                alert.Dispose();
                if (success)
                    Dialog.Dismiss();
            });
            alert.Show();
        }

        void ShowLoading(bool show)
        {
            // While paused, no views change. When DeliverPendingResult runs after resume, it hides
            // the loading view.
            if (haveToCancelTasks)
                return;
            if (show)
            {
                ll_animation_loading.Visibility = ViewStates.Visible;
                btn_frag_comment_send.Visibility = ViewStates.Gone;
            }
            else
            {
                ll_animation_loading.Visibility = ViewStates.Gone;
                btn_frag_comment_send.Visibility = ViewStates.Visible;
            }
        }
    }
}
