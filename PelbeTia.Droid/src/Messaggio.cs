/*
 * Android side of iMessage, registered with DependencyService by the assembly attribute;
 * shortAlert shows a short toast.
 */
using Android.Widget;
using LibSQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(PelbeTia.Droid.Messaggio))]
namespace PelbeTia.Droid
{
    public class Messaggio : iMessage
    {
        public void shortAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
