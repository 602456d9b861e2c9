/*
 * Logs the outcome of a Google sign-in request, namely its success flag and status message.
 */
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using AndroidX.AppCompat.App;
using System;


namespace ZalvoTra.AndroidPlatform
{
    public class SignInResultCallback : Java.Lang.Object, IResultCallback
    {

        public Login Activity { get; set; }

        public void OnResult(Java.Lang.Object result)
        {
            try
            {
                // The as cast yields null when the result is not a GoogleSignInResult, and the
                // resulting NullReferenceException is caught by the second handler and logged.
                var signInAccount = result as GoogleSignInResult;
                Console.WriteLine("SignInResultCallback::OnResult:: result.IsSuccess: " + signInAccount.IsSuccess);
                Console.WriteLine("SignInResultCallback::OnResult:: result.Status.StatusMessage: " + signInAccount.Status.StatusMessage);
            }
            catch (Java.Lang.Exception e)
            {
                Console.WriteLine("SignInResultCallback::OnResult:: error: " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("SignInResultCallback::OnResult:: error: " + e.Message);
            }

        }
    }
}
