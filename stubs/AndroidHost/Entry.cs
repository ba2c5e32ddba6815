// Stand-in for Android's start of the app: compiled into the Droid head, it hands the head to
// the host's text screen, which creates the main activity.
static class Entry
{
    static void Main() => Xamarin.Forms.Platform.Android.Screen.Run(typeof(Entry).Assembly);
}
