/*
 * Starts the app: registers the Syncfusion license, loads the XAML and creates the shared Database
 * for PelbeTia.db under local application data. It then shows MainPage inside a NavigationPage
 * with the bar and back button hidden.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    public partial class App : Application
    {
        static Database database;

        /// <summary>
        /// If the constructor has not yet set the field, this creates the Database on first access.
        /// Both paths use the same file, so callers get one shared instance.
        /// </summary>
        public static Database Database
        {
            get
            {
                if (database == null)
                {
                    database = new Database(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelbeTia.db"));
                }
                return database;
            }
        }

        public App()
        {
            // Runs before InitializeComponent and before any page is built.
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            InitializeComponent();

            database = new Database(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelbeTia.db"));

            MainPage _MainPage = new MainPage();

            NavigationPage.SetHasNavigationBar(_MainPage, false);
            NavigationPage.SetHasBackButton(_MainPage, false);

            // The root starts as an empty NavigationPage, and MainPage is pushed onto it
            // afterwards through Current, which is this App. The push is not awaited. With the bar
            // and back button hidden, MainPage shows as a plain root page.
            MainPage = new NavigationPage();
            ((NavigationPage)Current.MainPage).PushAsync(_MainPage);
        }    

        

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
