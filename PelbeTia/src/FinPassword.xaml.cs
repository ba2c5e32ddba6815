/*
 * Password page that identifies who may continue. On construction it reads the first configuration
 * row and, for the Irdeng layout, translates the label, placeholder and button texts. When the
 * user submits, the trimmed password is checked: if Utente was set to "SystemConfig" beforehand,
 * it is compared with two fixed values; otherwise it is looked up in the users table. On success
 * the page removes itself, sets Attivo to false and leaves the result in Utente.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PelbeTia
{
    //-------------------------------------
    // Verifico se l'utente che accede e' abilitato
    //-------------------------------------
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinPassword : ContentPage
    {
        //-------------------------------------
        // Variabili gestione
        //-------------------------------------
        public Boolean Attivo = true;                                           // abilitazione dell'input
        /// <summary>
        /// Used both ways: "SystemConfig" selects the fixed-password check, and after a successful
        /// submit it holds "SystemConfigOK" or the matched user's name.
        /// </summary>
        public string Utente = ""; //Utente connesso                             // utenza che ha fatto login
        /// <summary>
        /// Stays empty when the configuration table has no rows, and is also passed to the
        /// error-message translation.
        /// </summary>
        private string TipoLayout = "";

        //-------------------------------------
        // Inizializzazione dati
        //-------------------------------------
        public FinPassword()
        {
            InitializeComponent();

            //-------------------------------------
            // Traduzione per Irdeng
            //-------------------------------------
            List<ConfigurazioneTable> Risultato = App.Database.GetConfigurazioneTable();
            if (Risultato.Count > 0)
            {
                // Only the first configuration row is used, even if there are more.
                TipoLayout = Risultato[0].TipoLayout;

                // The match ignores case, so "Irdeng" or "irdeng" also selects the translated
                // texts.
                if (TipoLayout.ToUpper().Equals("IRDENG"))
                {
                    FinPassword_Intestazione_Label.Text = Supporto.Traduzione(TipoLayout, FinPassword_Intestazione_Label.Text);
                    FinPassword_Entry.Placeholder = Supporto.Traduzione(TipoLayout, FinPassword_Entry.Placeholder);
                    FinPassword_Invia_Button.Text = Supporto.Traduzione(TipoLayout, FinPassword_Invia_Button.Text);
                    FinPassword_Chiudi_Button.Text = Supporto.Traduzione(TipoLayout, FinPassword_Chiudi_Button.Text);
                }
            }
        }

        //-------------------------------------
        // Evento dove si disabilita il pulsante back del sistema operativo
        //-------------------------------------
        protected override Boolean OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page stays open until Chiudi
            // or a correct password removes it.
            return true;
        }

        //-------------------------------------
        // Evento visualizzazione della pagina
        //-------------------------------------
        public void FinPassword_Appearing(System.Object sender, EventArgs args)
        {
            FinPassword_Entry.Focus();                                          // Posiziono il cursore
        }

        //-------------------------------------
        // Evento click Invia
        //-------------------------------------
        public void FinPassword_Invia_Button_Click(object sender, EventArgs args)
        {
            // The Invia button and the keyboard's completion share one path; the handler ignores
            // sender and args, so nulls are fine.
            FinPassword_Entry_Completed(null, null);
        }

        //-------------------------------------
        // Evento click Chiudi
        //-------------------------------------
        public void FinPassword_Chiudi_Button_Click(object sender, EventArgs args)
        {
            Navigation.RemovePage(this);                                        // Torno alla home page
            // A close without a password leaves Utente unchanged, so only Attivo records that the
            // page is gone.
            Attivo = false;
        }


        //-------------------------------------
        // Evento invio recupero passsword
        //-------------------------------------
        public async void FinPassword_Entry_Completed(Object sender, EventArgs args)
        {
            string Password;

            Password = FinPassword_Entry.Text.Trim();
            // A blank or spaces-only entry does nothing: no alert is shown and the page stays
            // open.
            if (!Password.Equals(""))
            {
                if (Utente.Equals("SystemConfig"))
                {                                                                      // Password bypass per System Config
                    // These two fixed values are accepted here instead of a database lookup.
                    if (Password.Equals("7777") || Password.Equals("10305"))
                    {
                        // The changed value marks that the System Config check passed.
                        Utente = "SystemConfigOK";                                          // Verificato se la password per il System Config e' esatta

                        Navigation.RemovePage(this);
                        Attivo = false;
                    }
                    else
                    {                                                                               // Password errata
                        String TitoloMsg = "Errore";
                        String TestoMsg = "Password non riconosciuta";

                        TitoloMsg = Supporto.Traduzione(TipoLayout, TitoloMsg);
                        TestoMsg = Supporto.Traduzione(TipoLayout, TestoMsg);

                        await DisplayAlert(TitoloMsg, TestoMsg, "OK");
                        FinPassword_Entry.Text = "";
                        FinPassword_Entry.Focus();
                    }
                }
                else
                {                                                                      // Password per utenti
                    // Cleared first so that a failed lookup leaves Utente empty rather than a
                    // previous user's name.
                    Utente = "";
                    // If several rows share this password, the first one returned is taken as the
                    // user.
                    List<UtentiTable> UtenteNome = App.Database.CercaPasswordUtentiTable(Password);
                    if (UtenteNome.Count > 0)
                    {
                        Utente = UtenteNome[0].Utente;

                        Navigation.RemovePage(this);
                        Attivo = false;
                    }
                    else
                    {                                                                               // Password errata
                        String TitoloMsg = "Errore";
                        String TestoMsg = "Password non riconosciuta";

                        TitoloMsg = Supporto.Traduzione(TipoLayout, TitoloMsg);
                        TestoMsg = Supporto.Traduzione(TipoLayout, TestoMsg);

                        // The await holds the next steps until the alert is dismissed, so the
                        // entry is cleared and refocused only after that.
                        await DisplayAlert(TitoloMsg, TestoMsg, "OK");
                        FinPassword_Entry.Text = "";
                        FinPassword_Entry.Focus();
                    }
                }
            }
        }

    }

}
