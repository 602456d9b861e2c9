/*
 * Receives Firebase Cloud Messaging events. It saves refreshed device tokens in the default shared
 * preferences and turns incoming data messages into local notifications. OnMessageReceived routes
 * by package name: two package names use the "message"/"uuid" payload. Every other package reads
 * "tipo" and either syncs news from the server or shows a communication push. Every path that
 * shows something goes through SendNotification, which builds the notification and numbers it from
 * the shared static counter.
 */
using System;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using AndroidX.Core.App;
using Android.Util;
using Android.Preferences;
using System.Linq;
using Java.Lang;
using ZalvoTra;
using static ZalvoTra.AL.LoginController;
using System.Collections.Generic;
using Newtonsoft.Json;
using static ZalvoTra.Novedad;
using Android.Graphics;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Not exported; it is registered only for the Firebase messaging event action.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyGcmListenerService : FirebaseMessagingService
    {
        // Tag used for every Log call in this service.
        public const string className = "MyFirebaseMsgService";
        // Notification ids count up from the millisecond timestamp (truncated to int) at start.
        private static int ultimoIdNotificacion = (int)JavaSystem.CurrentTimeMillis();

        // Builds AppContainer.Container when the service is created, before any token or message
        // callback runs.
        public override void OnCreate()
        {
            base.OnCreate();
            AppContainer.Container = new Setup().CreateContainer();
        }

        // Overwrites the previous token under the "device_token" key; Apply writes the change
        // asynchronously.
        public override void OnNewToken(string p0)
        {
            string token = p0;
            System.Console.WriteLine("Refreshed token received");
            System.Console.WriteLine("RegistrationIntentService - FCM Registration Token updated");
            PreferenceManager.GetDefaultSharedPreferences(this).Edit().PutString("device_token", token).Apply();
        }

        /**
         * Generado cuando hay que enviar una notificacion.
         */
        public override void OnMessageReceived(RemoteMessage message)
        {
            // GetNotification() returns null for data-only messages, so reading Body throws there.
            // The catch only logs, and routing below still runs.
            try
            {
                Android.Util.Log.Debug(className, "From: " + message.From);
                Android.Util.Log.Debug(className, "Notification Message Body: " + message.GetNotification().Body);
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info(className, "Error: " + ex.Message);
            }

            // Two package names take the payload handled by OnMessageReceivedEFFM; every other
            // package takes the "tipo"-based handling.
            if (this.PackageName == "cl.fenbetor.pelrefenfamilia" || this.PackageName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                OnMessageReceivedEFFM(message);
            } 
            else
            {
                OnMessageReceivedSNM(message);
            }
            
        }
        
        // A message without a "tipo" key makes the indexer throw KeyNotFoundException, which is
        // caught and logged below, so nothing is shown. Unknown tipo values are logged and
        // ignored.
        private void OnMessageReceivedSNM(RemoteMessage message)
        {
            try
            {
                string messages = string.Join(";", message.Data);
                string tipo = message.Data["tipo"];

                switch (tipo)
                {
                    case "novedades":
                        {
                            procesaNovedades();
                            break;
                        }
                    case "com":
                        {
                            procesaComunicaciones(message);
                            break;
                        }
                    default:
                        {
                            Android.Util.Log.Info(className, "tipo de notificación desconocida. No se procesa");
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info(className, "Error: " + ex.Message);
            }
        }

        // Both "message" and "uuid" must be present; a missing key throws, is logged, and no
        // notification is sent.
        private void OnMessageReceivedEFFM(RemoteMessage message)
        {
            try
            {
                string notificationMessage = message.Data["message"];
                string uuid = message.Data["uuid"];
                //Enviar notificación
                SendNotificationEFFM(notificationMessage, uuid);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error: " + ex.Message);
            }
        }

        // This is async void and is not awaited by the caller, so it catches its own exceptions;
        // the service may return before the sync finishes.
        private async void procesaNovedades()
        {
            try
            {
                NotificacionDao notiDao = new NotificacionDao();

                // Nothing is synced or shown unless a login session exists.
                var session = ZalvoTra.AL.LoginController.Instance.getSession();
                if (session != null)
                {
                    var novedadesController = new NovedadesController();

                    // Syncs with the server first, so the list read next includes what the push
                    // announced.
                    await novedadesController.SyncNotificaciones(true, true);

                    // One notification is posted per pending item, each with the same fixed title
                    // and the item's Subtitulo1 as text. Afterwards deleteAllNotificaciones clears
                    // the stored notifications.
                    List<Notificacion> notifs = novedadesController.GetNotificacionesParaEnvio2();
                    Android.Util.Log.Debug(className, "Cantidad de novedades encontradas para mostrar: " + notifs.Count.ToString());

                    if (notifs != null)
                    {
                        System.Console.WriteLine("Creando notificacion local...");
                        foreach (Notificacion notif in notifs)
                        {
                            System.Console.WriteLine(1);
                            novedadesController = new NovedadesController();
                            System.Console.WriteLine(2);
                            System.Console.WriteLine(JsonConvert.SerializeObject(notif));
                            NotificacionParaUI nUI = NovedadesController.GetNotificacionParaCategorias(notif);
                            System.Console.WriteLine(3);
                            System.Console.WriteLine("Enviando notificación local...");
                            System.Console.WriteLine(4);
                            SendNotificationSNM("SchoolNet Mobile", nUI.Subtitulo1);
                            System.Console.WriteLine(5);
                            System.Console.WriteLine("Llama enviar notificacion");
                            System.Console.WriteLine(6);
                        }

                        notiDao.deleteAllNotificaciones();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info(className, "Error: " + ex.Message);
            }
        }

        // title and msj are read before the try, so a missing key throws out to the catch in
        // OnMessageReceivedSNM. "push" and the "idcom" value are stored as session variables
        // before the notification is posted.
        private void procesaComunicaciones(RemoteMessage message)
        {
            string title = message.Data["title"];
            string msj = message.Data["msj"];

            try
            {
                ZalvoTra.AL.VariablesSesionController variablesSesionController = new ZalvoTra.AL.VariablesSesionController();
                variablesSesionController.PutString(variablesSesionController.COMUNICACION_ORIGEN_APERTURA, "push");
                variablesSesionController.PutString(variablesSesionController.COMUNICACION_ID_PUSH, message.Data["idcom"]);
                SendNotificationSNM(title, msj);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error al lanzar la notificacion: " + ex);
            }
        }

        /*
         * Create and show a simple notification containing the received message.
         */
        
        private void SendNotificationSNM(string title, string message)
        {

            // A tap opens SplashActivity with ClearTop. Two pairs of package names get their own
            // large icon, and all others get the default icon.
            var intent = new Intent(this, typeof(SplashActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            Bitmap notificationLargeIcon;

            if (this.PackageName.Equals("cl.fenbetor.Fenritro_Digital") || this.PackageName.Equals("com.fenbetor.Fenritro_Digital.huawei"))
            {
                notificationLargeIcon = BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.FenritroNotificationLargeIcon);
            }
            else if (this.PackageName.Equals("cl.fenbetor.VelteDor") || this.PackageName.Equals("com.fenbetor.VelteDor.huawei"))
            {
            notificationLargeIcon = BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.MHNotificationLargeIcon);
            }
            else
            {
                notificationLargeIcon = BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.notificationLargeIcon);
            }
            SendNotification(title, message, intent, notificationLargeIcon);

        }

        // The tapped notification opens ContainerActivity carrying the uuid and the message text
        // as extras.
        private void SendNotificationEFFM(string message, string uuid)
        {
            var intent = new Intent(this, typeof(ContainerActivity));
            intent.PutExtra("NOTIFICACIONDETALLE", uuid);
            intent.PutExtra("NOTIFICACIONMENSAJE", message);
            intent.AddFlags(ActivityFlags.ClearTop);

            var notificationLargeIcon = BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.logo_effm);

            SendNotification("EduFácil Mobile", message, intent, notificationLargeIcon);
        }

        // One timestamp serves as both the PendingIntent request code and the notification's
        // displayed time. On Android 12 (API S) and later, a PendingIntent must declare
        // mutability, hence Immutable there; older versions use OneShot, which makes the intent
        // usable once.
        private void SendNotification(string title, string message, Intent intent, Bitmap largeIcon)
        {
            try
            {
                PendingIntent pendingIntent;
                long timestamp = JavaSystem.CurrentTimeMillis();
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S)
                {
                    // The request code comes from the timestamp, so each notification keeps its
                    // own PendingIntent and extras.
                    pendingIntent = PendingIntent.GetActivity(this, (int)timestamp, intent, PendingIntentFlags.Immutable);
                }
                else
                {
                    pendingIntent = PendingIntent.GetActivity(this, (int)timestamp, intent, PendingIntentFlags.OneShot);
                }

                // Uses the channel id from SplashActivity. On Android 8 and later, that channel's
                // settings decide sound and vibration rather than these builder calls. The vibrate
                // pattern waits 1 s, then vibrates 1 s.
                var notificationBuilder = new NotificationCompat.Builder(this, SplashActivity.CHANNEL_ID)
                                .SetSmallIcon(Resource.Drawable.notificationSmallIcon)
                                .SetLargeIcon(largeIcon)
                                .SetContentTitle(title)
                                .SetContentText(message)
                                .SetAutoCancel(true)
                                .SetVibrate(new long[] { 1000, 1000 })
                                .SetSound(Android.Media.RingtoneManager.GetDefaultUri(Android.Media.RingtoneType.Notification))
                                .SetContentIntent(pendingIntent)
                                .SetWhen(timestamp);

                var notificationManager = NotificationManagerCompat.From(this);
                // Each notification gets a new id and does not replace the previous one, even
                // when several are sent in the same millisecond.
                notificationManager.Notify(System.Threading.Interlocked.Increment(ref ultimoIdNotificacion), notificationBuilder.Build());
            } catch (System.Exception ex)
            {
                // Any failure building or posting is only logged, and that message is dropped.
                System.Console.WriteLine("Error al lanzar la notificacion: " + ex);
            }
        }
    }
}
