// Stand-in for the parts of Android (Mono.Android) that the PelbeTia.Droid head names. Android
// cannot run here: these types only let the head's code run as it would on the device.
using System;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // On Android this fixes the resource ids of the library projects; here the ids are final.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        // Used by the host to start the activity, as Android does.
        internal void Create() => OnCreate(null);
    }

    public static class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    // A toast is shown on the text screen as one line.
    public class Toast
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Xamarin.Forms.Platform.Android.Screen.Event("toast", text);
    }
}
