/*
 * Implements IRenderer by reading a whole stream as text and showing it in an EditText after a
 * fixed heading. The read and both writes run on the activity's UI thread.
 */
using System.IO;
using Android.App;
using Android.Widget;
using HttpPortable;

namespace HttpClient
{
    public class Renderer : IRenderer
    {
        private Activity activity;
        private EditText text;
        public Renderer(Activity context, EditText text)
        {
            this.activity = context;
            this.text = text;
        }

        public void RenderStream(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            
            activity.RunOnUiThread(() =>
            {
                text.Text = "The HTML returned by the server:";
                text.Text += reader.ReadToEnd();
            });
           
        }
    }
}
