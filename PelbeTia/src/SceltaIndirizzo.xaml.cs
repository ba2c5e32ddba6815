using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Syncfusion.SfDataGrid.XForms;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SceltaIndirizzo : ContentPage
    {
        public string CodiceAnagrafica = "";
        public string Codice = "";
        public string Indirizzo = "";

        public SceltaIndirizzo()
        {
            InitializeComponent();

            SceltaIndirizzo_DataGrid.GridStyle = new MyGridStyle();
        }

        /// <summary>
        /// Returning true swallows the hardware back button, so the page can only be left through
        /// the confirm path, which always sets Codice before removing the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        public void SceltaIndirizzo_Appearing(object sender, EventArgs args)
        {
            // Codice set by the caller acts as the initial search text, so the page opens filtered
            // on the current address.
            List<IndirizziSpedizioneTable> IndirizziSpedizioneList = App.Database.CercaIndirizziSpedizioneTable(CodiceAnagrafica, Codice);

            if (IndirizziSpedizioneList.Count > 0)
            {
                // Setting Text also fires TextChanged, which runs the search again with the
                // description as filter.
                SceltaIndirizzo_Ricerca_Entry.Text = IndirizziSpedizioneList[0].Descrizione;
                SceltaIndirizzo_Ricerca_Entry.CursorPosition = 0;
                SceltaIndirizzo_Ricerca_Entry.SelectionLength = SceltaIndirizzo_Ricerca_Entry.Text.Length;

                SceltaIndirizzo_DataGrid.ItemsSource = IndirizziSpedizioneList;
                SceltaIndirizzo_DataGrid.SelectedItem = IndirizziSpedizioneList[0];
            }

            //---------- Metodo obbligato ----------
            //Cambiando la pagina, perchè richiamata da codice, quindi non c'è un evento specifico di una maschera,
            //devo aspettare che la pagina sia caricata poi posso espormi verso il testo e la griglia
            //Fondamentale anche il metodo Task async dove faccio provvisoriamente un pausa di 100 millisecondi
            //poi istantaneamente lascio il controllo di funzionamento alla maschera

            SceltaIndirizzo_Ricerca_Entry.Focus();

            //---------- Fine Metodo obbligatorio ----------
        }

        public void SceltaIndirizzo_Scegli_Button_Click(object sender, EventArgs args)
        {
            if (SceltaIndirizzo_DataGrid.SelectedItem != null)
            {
                Codice = ((IndirizziSpedizioneTable)SceltaIndirizzo_DataGrid.SelectedItem).Codice;

                Indirizzo = ((IndirizziSpedizioneTable)SceltaIndirizzo_DataGrid.SelectedItem).Descrizione;
            }
            else
            {
                // With no selection the code is cleared but Indirizzo keeps its previous value, so
                // callers should test Codice first.
                Codice = "";
            }

            // RemovePage returns to the caller without re-running its constructor; the caller
            // reads Codice and Indirizzo from this instance.
            Navigation.RemovePage(this); //in questo modo torna indietro senza forzare una ricarica nel costruttore
        }

        void SceltaIndirizzo_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        {
            SceltaIndirizzo_Scegli_Button_Click(null, null);
        }

        public void SceltaIndirizzo_Ricerca_Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            List<IndirizziSpedizioneTable> IndirizziSpedizioneList = new List<IndirizziSpedizioneTable>();

            // Trim keeps leading or trailing spaces from changing the match; an empty filter is
            // passed through as is.
            IndirizziSpedizioneList = App.Database.CercaIndirizziSpedizioneTable(CodiceAnagrafica, SceltaIndirizzo_Ricerca_Entry.Text.Trim());

            SceltaIndirizzo_DataGrid.ItemsSource = IndirizziSpedizioneList;

            if (IndirizziSpedizioneList.Count > 0)
            {
                // The first match is preselected so Enter or Scegli confirms it without touching
                // the grid.
                SceltaIndirizzo_DataGrid.SelectedItem = IndirizziSpedizioneList[0];
            }
        }

        public void SceltaIndirizzo_Ricerca_Entry_Completed(object sender, EventArgs args)
        {
            SceltaIndirizzo_Scegli_Button_Click(null,null);
        }

        //http://forums.xamarin.com/discussion/13675/how-to-selectall-in-the-entry-when-enter-the-page-xamarin-forms
        //non riesco a gestire il focus della entry con il fatto che arrivo dalla pagina delle selezioni
        //quindi provo a mettere un tempo di attesa da un evento che non so quale sia, poi rimetto il focus su di me stesso
        //readme resta comunque l'evento focused dell'entry
        async void SceltaIndirizzo_Ricerca_Entry_Focused(object sender, FocusEventArgs e)
        {
            // The short wait lets the page finish appearing before the selection is set; without
            // it the select-all on arrival is not kept.
            await Task.Delay(100); //aspetta il tempo di caricamento della pagina a cui viene il focus
            SceltaIndirizzo_Ricerca_Entry.CursorPosition = 0;
            // Selecting the whole text means the first keystroke replaces the preselected address
            // instead of appending to it.
            SceltaIndirizzo_Ricerca_Entry.SelectionLength = SceltaIndirizzo_Ricerca_Entry.Text.Length;
        }

        /// <summary>
        /// Thicker grid border than the default; the 1.77 width is applied to every cell line of
        /// this grid only.
        /// </summary>
        public class MyGridStyle : DataGridStyle
        {
            public override float GetBorderWidth()
            {
                return 1.77f;
            }
        }
    }
}
