/*
 * Lets the user attach aliases, and optionally a storage location, to articles: a scanned barcode
 * is resolved to an article code, the alias and location typed next are saved as a movement row,
 * and the grid of saved rows is reloaded. Settings come from the first configuration record, with
 * the layout type read in the constructor and the rest read on each appearance. Resolution runs
 * when the barcode field loses focus and tries the alias table, then the article code table, then
 * a search page. Inserisci then validates and writes the row. CodiceArticolo is the state shared
 * between the lookup and the insert, and an empty value blocks insertion.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlimentaArticoli : ContentPage
    {
        /// <summary>
        /// Set from the found or chosen article; the search-page path always sets it to false.
        /// </summary>
        public bool CodiceArticoloConLotto;
        public string NumeroOrdine = "";
        public string CodiceArticolo = "";
        public string CodiceMexal = "";
        bool RaggruppaQuantita;
        bool CodiciAPeso;
        bool CodiciGS1_128;
        string TipoLayout = "";
        bool AlimentaUbicazioni;
        /// <summary>
        /// True while a pushed picker or search page is open, so the Appearing that fires when this
        /// page shows again skips reloading settings and the grid and does not move focus.
        /// </summary>
        bool DaSceltaArticolo;
        /// <summary>
        /// Only the layout type used to translate messages is read here; if there is no
        /// configuration record it stays empty.
        /// </summary>
        public AlimentaArticoli()
        {
            InitializeComponent();
            List<ConfigurazioneTable> Configurazione = App.Database.GetConfigurazioneTable();
            if (Configurazione.Count > 0)
            {
                TipoLayout = Configurazione[0].TipoLayout;
            }
        }
        /// <summary>
        /// Returning true swallows the hardware back button, so the page can only be left through
        /// the Chiudi button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        public void AlimentaArticoli_Appearing(Object sender, EventArgs args)
        {
            // A first appearance reloads settings, grid and focus; a return from the picker or
            // search page only clears the flag at the end.
            if (!DaSceltaArticolo)
            {
                List<ConfigurazioneTable> Configurazione = App.Database.GetConfigurazioneTable();
                if (Configurazione.Count > 0)
                {
                    RaggruppaQuantita = Configurazione[0].RaggruppaQuantita;
                    CodiciAPeso = Configurazione[0].CodiciAPeso;
                    CodiciGS1_128 = Configurazione[0].CodiciGS1_128;
                    AlimentaUbicazioni = Configurazione[0].AlimentaUbicazioni;

                    // With locations off, the location input and grid column are hidden, and the
                    // alias field's Completed goes straight to Inserisci.
                    AlimentaArticoli_Ubicazione_Grid.IsVisible = AlimentaUbicazioni;
                    AlimentaArticoli_DataGrid_UbicazioneColumn.IsHidden = !AlimentaUbicazioni;
                }
                AggiornaDataGrid();
                AlimentaArticoli_Barcode_Entry.Focus();
            }
            DaSceltaArticolo = false;
        }
        void AggiornaDataGrid()
        {
            // Reloads the grid from the movements table with fixed filter arguments; called after
            // every insert and delete.
            List<MovimentiTable> Movimenti = App.Database.RiempiGridMovimentiTable("AB", "*", "", "X");
            AlimentaArticoli_DataGrid.ItemsSource = Movimenti;
        }
        public void AlimentaArticoli_Chiudi_Button_Click(Object sender, EventArgs args)
        {
            // Removes this page from the navigation stack directly instead of popping it.
            Navigation.RemovePage(this);
        }
        public void AlimentaArticoli_Barcode_Button_Click(Object sender, EventArgs args)
        {
            // Clearing CodiceArticolo together with the fields makes Inserisci refuse until a new
            // barcode resolves.
            CodiceArticolo = "";
            AlimentaArticoli_Barcode_Entry.Text = "";
            AlimentaArticoli_Descrizione_Entry.Text = "";
            AlimentaArticoli_Alias_Entry.Text = "";
            AlimentaArticoli_Barcode_Entry.Focus();
        }
        void AlimentaArticoli_Barcode_Entry_Completed(object sender, EventArgs e)
        {
            if (AlimentaArticoli_Barcode_Entry.Text.Trim() != "")
            {
                // Moving focus to the alias field makes the barcode field lose focus, which runs
                // the article lookup in the Unfocused handler; an empty barcode keeps focus where
                // it is.
                AlimentaArticoli_Alias_Entry.Focus();
            }
            else
            {
                AlimentaArticoli_Barcode_Entry.Focus();
            }
        }
        void AlimentaArticoli_Alias_Entry_Completed(object sender, EventArgs e)
        {
            // With locations enabled the entry chain is barcode, alias, location, and the insert
            // fires from the location field; otherwise it fires from the alias field.
            if (AlimentaUbicazioni)
            {
                AlimentaArticoli_Ubicazione_Entry.Focus();
            }
            else
            {
                Inserisci();
            }
        }
        void AlimentaArticoli_Ubicazione_Entry_Completed(object sender, EventArgs e)
        {
            Inserisci();
        }
        async void AlimentaArticoli_Barcode_Entry_Unfocused(object sender, FocusEventArgs e)
        {
            string Barcode = AlimentaArticoli_Barcode_Entry.Text.Trim();
            if (Barcode != "")
            {
                // se è un barcode con GS1-128 verrà restituito il Codice Originale
                string Codice = "";
                string Quantita = "";
                string Lotto = "";
                string Scadenza = "";


                // The barcode is parsed according to the weight-code and GS1-128 settings; only
                // the returned code is used here, while quantity, lot and expiry are discarded.
                Supporto.AnalizzaBarcode(Barcode, out Codice, out Quantita, out Lotto, out Scadenza, CodiciAPeso, CodiciGS1_128);
                if (Codice != "")
                {
                    // A non-empty parsed code replaces both the local value and the displayed
                    // text, so the lookups below and the search page see the extracted code.
                    Barcode = AlimentaArticoli_Barcode_Entry.Text = Codice;
                }
                List<ArticoliTable> listArticoli = App.Database.CercaAliasArticoliTable(Barcode);
                if (listArticoli.Count > 0)
                {
                    // A single alias match is taken directly; several matches need the user to
                    // choose one.
                    if (listArticoli.Count == 1)
                    {
                        AlimentaArticoli_Descrizione_Entry.Text = listArticoli[0].Descrizione;
                        CodiceArticolo = listArticoli[0].Codice;
                    }
                    else
                    {
                        DaSceltaArticolo = true;
                        SceltaArticolo sceltaArticolo = new SceltaArticolo();
                        NavigationPage.SetHasNavigationBar(sceltaArticolo, false);
                        NavigationPage.SetHasBackButton(sceltaArticolo, false);
                        sceltaArticolo.Alias = Barcode;
                        await ((NavigationPage)Application.Current.MainPage).PushAsync(sceltaArticolo);
                        // PushAsync returns once the page is shown, not when it closes, so this
                        // polls every 200 ms until the picker is no longer the current page and
                        // has set Chiuso.
                        while (((NavigationPage)Application.Current.MainPage).CurrentPage == sceltaArticolo || sceltaArticolo.Chiuso == false)
                        {
                            await Task.Delay(200);
                        }
                        AlimentaArticoli_Descrizione_Entry.Text = sceltaArticolo.Descrizione;
                        CodiceArticolo = sceltaArticolo.CodiceArticolo;
                        CodiceArticoloConLotto = sceltaArticolo.ConLotto;
                        // An empty code means nothing was chosen, so the barcode is cleared and
                        // Inserisci will refuse.
                        if (CodiceArticolo == "")
                        {
                            AlimentaArticoli_Barcode_Entry.Text = "";
                        }
                        AlimentaArticoli_Alias_Entry.Focus();
                    }
                }
                else
                {
                    // non trovato nella tabella degli alias, provo con la tabella degli articoli
                    List<ArticoliTable> listArticoliCodice = App.Database.CercaCodiceArticoliTable(Barcode);
                    if (listArticoliCodice.Count > 0)
                    {
                        AlimentaArticoli_Descrizione_Entry.Text = listArticoliCodice[0].Descrizione;
                        CodiceArticolo = listArticoliCodice[0].Codice;
                        CodiceArticoloConLotto = listArticoliCodice[0].ConLotto;
                    }
                    else
                    {
                        // non trovato neppure cosi, richiamo la RicercaArticolo che cerca l'Articolo direttamente su Mexal
                        DaSceltaArticolo = true;
                        RicercaArticolo ricercaArticolo = new RicercaArticolo();
                        NavigationPage.SetHasNavigationBar(ricercaArticolo, false);
                        NavigationPage.SetHasBackButton(ricercaArticolo, false);
                        // The search page gets the trimmed entry text, which after parsing is the
                        // extracted code.
                        ricercaArticolo.Articolo = AlimentaArticoli_Barcode_Entry.Text.Trim();
                        await ((NavigationPage)Application.Current.MainPage).PushAsync(ricercaArticolo);
                        while (((NavigationPage)Application.Current.MainPage).CurrentPage == ricercaArticolo || ricercaArticolo.Chiuso == false)
                        {
                            await Task.Delay(200);
                        }
                        // The search page's Articolo becomes the description, and its CodiceMexal
                        // becomes both the article code and the barcode text.
                        AlimentaArticoli_Descrizione_Entry.Text = ricercaArticolo.Articolo;
                        AlimentaArticoli_Barcode_Entry.Text = CodiceArticolo = ricercaArticolo.CodiceMexal;
                        CodiceArticoloConLotto = false;
                        AlimentaArticoli_Alias_Entry.Focus();
                    }
                }
            }
        }
        async void Inserisci()
        {
            string Titolo = "";
            string Messaggio = "";
            // Without a resolved article code nothing is written; the user is warned in the
            // translated language and sent back to the barcode.
            if (CodiceArticolo == "")
            {
                Titolo = "Attenzione";
                Messaggio = "Devi inserire un Barcode valido!";
                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);
                await DisplayAlert(Titolo, Messaggio, "OK");
                AlimentaArticoli_Barcode_Entry.Text = "";
                AlimentaArticoli_Barcode_Entry.Focus();
                return;
            }
            // Blank alias and blank location together return silently, with no message.
            if (AlimentaArticoli_Alias_Entry.Text.Trim() == "" && AlimentaArticoli_Ubicazione_Entry.Text.Trim() == "")
            {
                return;
            }
            List<ArticoliTable> listArticoliAlias = App.Database.CercaAliasArticoliTable(AlimentaArticoli_Alias_Entry.Text.Trim());
            // The loop never passes its first element, because every path returns or breaks, so
            // only the first article already carrying this alias decides. If it is the current
            // article the alias is refused. If it belongs to another article, for example [A1],
            // the user is asked, and only a yes continues to the insert.
            foreach (ArticoliTable Articolo in listArticoliAlias)
            {
                if (Articolo.Codice == CodiceArticolo)
                {
                    Titolo = "Attenzione";
                    Messaggio = "Questo Alias esiste già per questo Articolo!";
                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);
                    await DisplayAlert(Titolo, Messaggio, "OK");
                    return;
                }
                Titolo = "Conferma";
                string Testo1 = "Questo Alias esiste già per l'articolo";
                string Testo2 = "vuoi inserirlo lo stesso ?";
                string Si = "SI";
                string No = "Annulla";
                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Testo1 = Supporto.Traduzione(TipoLayout, Testo1);
                Testo2 = Supporto.Traduzione(TipoLayout, Testo2);
                Messaggio = Testo1 + " [" + Articolo.Codice + "], " + Testo2;
                Si = Supporto.Traduzione(TipoLayout, Si);
                No = Supporto.Traduzione(TipoLayout, No);
                if (await DisplayAlert(Titolo, Messaggio, Si, No))
                {
                    break;
                }
                return;
            }
            // Writes the row with the current code and the trimmed alias, description and
            // location.
            App.Database.InsertMovimentiTablePerAlimentaArticoli("AB", "AB", "X", CodiceArticolo, AlimentaArticoli_Alias_Entry.Text.Trim(), AlimentaArticoli_Descrizione_Entry.Text.Trim(), AlimentaArticoli_Ubicazione_Entry.Text.Trim());
            AggiornaDataGrid();
            AlimentaArticoli_Alias_Entry.Text = "";
            AlimentaArticoli_Ubicazione_Entry.Text = "";
            // With locations on, the next row starts from a new barcode; without them the article
            // stays selected, so several aliases can be added to it in sequence.
            if (AlimentaUbicazioni)
            {
                AlimentaArticoli_Barcode_Entry.Text = "";
                AlimentaArticoli_Descrizione_Entry.Text = "";
                AlimentaArticoli_Barcode_Entry.Focus();
            }
            else
            {
                AlimentaArticoli_Alias_Entry.Focus();
            }
        }
        async void AlimentaArticoli_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        {
            // verifico se è stata evasa
            string Titolo = "";
            string Messaggio = "";
            string Conferma = "SI";
            string Annulla = "Annulla";
            string Attenzione = "Attenzione";
            string Messaggio1 = "";
            Messaggio = "Conferma";
            // Messaggio holds the dialog title and Titolo the question, and the DisplayAlert call
            // below passes them in that order.
            Titolo = "Sei sicuro di voler eliminare la riga selezionata?";
            Messaggio1 = "Solo le righe che hai inserito tu si possono cancellare";
            Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);
            Titolo = Supporto.Traduzione(TipoLayout, Titolo);
            Conferma = Supporto.Traduzione(TipoLayout, Conferma);
            Annulla = Supporto.Traduzione(TipoLayout, Annulla);
            Attenzione = Supporto.Traduzione(TipoLayout, Attenzione);
            // The empty catch discards any exception, such as the one raised when the tapped row
            // data is not a MovimentiTable and the cast yields null.
            try
            {
                // Only rows whose Evaso is "X" can be deleted; after confirmation they are removed
                // by ID and the grid is reloaded, while other rows just get a warning.
                if (((e.RowData) as MovimentiTable).Evaso == "X")
                {
                    int IDDaEliminare = (((e.RowData) as MovimentiTable).ID);
                    if (await DisplayAlert(Messaggio, Titolo, Conferma, Annulla))
                    {
                        App.Database.EliminaRigaMovimentiTable(IDDaEliminare);
                        AggiornaDataGrid();
                    }
                }
                else
                {
                    await DisplayAlert(Attenzione, Messaggio1, "OK");
                }
                // Focus returns to the barcode if it is empty, otherwise to the alias, so entry
                // resumes where it was.
                if (AlimentaArticoli_Barcode_Entry.Text.Trim() == "")
                {
                    AlimentaArticoli_Barcode_Entry.Focus();
                }
                else
                {
                    AlimentaArticoli_Alias_Entry.Focus();
                }
            }
            catch
            {
            }
        }
        void AlimentaArticoli_DataGrid_QueryRowStyle(object sender, QueryRowStyleEventArgs e)
        {
            // Rows with Evaso "X", the same ones the double tap lets the user delete, are painted
            // light green.
            if (e.RowData != null && (((e.RowData) as MovimentiTable).Evaso) == "X")
            {
                e.Style.BackgroundColor = Color.LightGreen;
            }
            // Handled is set for every row, not only the green ones.
            e.Handled = true;
        }
    }
}
