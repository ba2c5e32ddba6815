/*
 * Runs the page for entering a stock document, which is identified by the number typed in the
 * Numero field. On each appearance that is not a return from article selection, it copies flags
 * and the layout from the first configuration row. It then restores the document header from
 * existing movement rows, or unlocks the header for a new document. The document type (sigla)
 * selects a client or a supplier, shows or hides the order and destination-location fields, and
 * for IN locks the destination warehouse. The two layouts DORLENEX and IRDENG fix the source
 * warehouse from the configured terminal code and limit the sigla choices, and IRDENG also
 * translates the labels.
 */
using System;
using System.Threading.Tasks;

using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using SQLite;
using Syncfusion.SfDataGrid.XForms;

using System.Net.Http;
using Plugin.SimpleAudioPlayer;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class EmissioneDocumenti : ContentPage
    {
        //Controlli lato Android
        public bool CodiceArticoloConLotto = false;
        private bool BarcodeUnfocusedFinita = false;
        private bool BarcodeUnfocusedInCorso = false;

        /// <summary>
        /// Copied from the first configuration row in EmissioneDocumenti_Appearing. This flag and
        /// the others down to CodiciGS1_128, plus BarcodeDa, BarcodeA and the lot-cleaning flag,
        /// are only refreshed when the page does not return from article selection.
        /// </summary>
        private bool LottiObbligatori = false;
        private bool ScadenzeObbligatorie = false;
        private bool UbicazioniObbligatorie = false;
        private bool RaggruppaQuantita = false;
        private bool QuantitaAuto = false;
        private bool CodiciAPeso = false;
        private bool CodiciGS1_128 = false;
        /// <summary>
        /// When true, the next Appearing skips the configuration reload, the grid refresh and the
        /// focus move. Appearing sets it back to false afterwards in every case.
        /// </summary>
        private bool DaSceltaArticolo = false;
        private bool InInserimentoBarcode = false;
        private bool InInserimentoRecord = false;
        private bool bEliminaCaratteriSporchiDaBarcodeLotto = false;
        /// <summary>
        /// Code of the client or supplier chosen for the document. AggiornaDataGrid reloads it from
        /// the first movement row, and the sigla handler clears it when the party type changes
        /// while the header is still editable.
        /// </summary>
        public string CodiceArticolo = "";
        private int BarcodeDa = 0;
        private int BarcodeA = 0;
        public string TagliaArticolo = "";
        /// <summary>
        /// Source and destination warehouse codes. The Entry fields next to them show only the
        /// descriptions.
        /// </summary>
        public string CodiceMagazzino = "";
        public string CodiceAMagazzino = "";
        public string CodiceMexal = "";
        public string Utente = "";

        public string CodiceAnagraficaIndirizzo = "";
        public string CodiceIndirizzo = "";

        /// <summary>
        /// Either "C" or "F". The sigla handler compares it with the new document type to decide
        /// whether to clear the chosen party.
        /// </summary>
        public string TipoCodiceMexal = "C"; //Di default il tipo Codice Mexal è Cliente

        //E quindi devo verificare se stò caricando il campo Siglia doc per la prima volta
        //Sennò ogni volta cambia anche l'ultima sigla in configurazione
        private bool PrimaDiPartire = true;
        private string whitelistCodiciFornitoriUltimiAcquisti = "";

        int ContUnfocus = 0;
        int ContFocus = 0;
        int ContCompleted = 0;

        /// <summary>
        /// Set in the constructor and again on each full Appearing. The values "DORLENEX" and
        /// "IRDENG" switch the warehouse, sigla and translation behaviour.
        /// </summary>
        private string TipoLayout = "";
        /// <summary>
        /// Trimmed on load and used as the warehouse code that is looked up for the DORLENEX and
        /// IRDENG layouts.
        /// </summary>
        private string Terminalino = "";

        /// <summary>
        /// Applies the IRDENG translations once, at construction, to the buttons, labels and grid
        /// headers. Appearing later re-reads the layout but does not translate these again.
        /// </summary>
        public EmissioneDocumenti()
        {
            InitializeComponent();

            // Only the first configuration row is read. If the table is empty, TipoLayout stays ""
            // and nothing is translated.
            List<ConfigurazioneTable> TempConfTable = App.Database.GetConfigurazioneTable();
            if (TempConfTable.Count > 0)
            {
                TipoLayout = TempConfTable[0].TipoLayout;

                if (TipoLayout == "IRDENG")
                {
                    EmissioneDocumenti_Magazzino_Button.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_Magazzino_Button.Text);
                    EmissioneDocumenti_AMagazzino_Button.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_AMagazzino_Button.Text);
                    EmissioneDocumenti_Cliente_Button.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_Cliente_Button.Text);
                    EmissioneDocumenti_Numero_Label.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_Numero_Label.Text);
                    EmissioneDocumenti_DataOrdine_Label.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_DataOrdine_Label.Text);
                    EmissioneDocumenti_Quantita_Label.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_Quantita_Label.Text);
                    EmissioneDocumenti_Chiudi_Button.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_Chiudi_Button.Text);
                    EmissioneDocumenti_Intestazione_Label.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_Intestazione_Label.Text);
                    EmissioneDocumenti_SiglaDoc_Label.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_SiglaDoc_Label.Text);

                    // Each header is replaced by its translation, so the translation step receives
                    // the header text as written in the XAML.
                    foreach (GridColumn column in EmissioneDocumenti_DataGrid.Columns)
                    {
                        column.HeaderText = Supporto.Traduzione(TipoLayout, column.HeaderText);
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the configuration, applies it to the controls, restores the document through
        /// AggiornaDataGrid, and finally puts the cursor on the document number. The whole block is
        /// skipped when DaSceltaArticolo is set, so returning from article selection keeps the
        /// current state.
        /// </summary>
        public async void EmissioneDocumenti_Appearing(object sender, EventArgs args)
        {
            //Solo quando non arrivo da SceltaArticolo.cs
            if (!DaSceltaArticolo)
            {
                //Verifico i parametri di inserimento...!
                List<ConfigurazioneTable> TempConfTable = App.Database.GetConfigurazioneTable();
                // With no configuration row, the flags keep their earlier values and only the IN
                // check and the grid refresh run.
                if (TempConfTable.Count > 0)
                {
                    //Impostazione parametri di configurazione
                    EmissioneDocumenti_Colli_Grid.IsVisible = TempConfTable[0].GestioneColliQuantita;
                    // Grid columns use IsHidden, the inverse of the IsVisible used for the input
                    // grids, so the same flag is negated here.
                    EmissioneDocumenti_DataGrid_ColliColumn.IsHidden = !TempConfTable[0].GestioneColliQuantita;
                    EmissioneDocumenti_DataGrid_UbicazioneColumn.IsHidden = !TempConfTable[0].InserimentoUbicazioni;
                    EmissioneDocumenti_Lotti_Grid.IsVisible = TempConfTable[0].GestioneLotti;
                    EmissioneDocumenti_Ubicazione_Grid.IsVisible = TempConfTable[0].InserimentoUbicazioni;

                    EmissioneDocumenti_Magazzini.IsVisible = TempConfTable[0].SceltaMagazzino;
                    EmissioneDocumenti_Indirizzi.IsVisible = TempConfTable[0].GestioneIndirizziSpedizione;

                    EmissioneDocumenti_DataGrid_LottoColumn.IsHidden = !TempConfTable[0].GestioneLotti;
                    EmissioneDocumenti_DataGrid_ScadenzaColumn.IsHidden = !TempConfTable[0].GestioneLotti;
                    EmissioneDocumenti_GrigliaTotali_Entry.IsVisible = TempConfTable[0].TotaliDocumenti;
                    LottiObbligatori = TempConfTable[0].LottiObbligatori;
                    ScadenzeObbligatorie = TempConfTable[0].ScadenzeObbligatorie;
                    UbicazioniObbligatorie = TempConfTable[0].UbicazioniObbligatorie;
                    RaggruppaQuantita = TempConfTable[0].RaggruppaQuantita;
                    QuantitaAuto = TempConfTable[0].QuantitaAuto;
                    CodiciAPeso = TempConfTable[0].CodiciAPeso;
                    CodiciGS1_128 = TempConfTable[0].CodiciGS1_128; ;
                    BarcodeDa = TempConfTable[0].BarcodeDa;
                    BarcodeA = TempConfTable[0].BarcodeA;
                    TipoLayout = TempConfTable[0].TipoLayout;
                    Terminalino = TempConfTable[0].Terminalino.Trim();

                    bEliminaCaratteriSporchiDaBarcodeLotto = TempConfTable[0].EliminaCaratteriSporchiDaBarcodeLotto;

                    // For these layouts the party field is hidden and only three siglas can be
                    // chosen. The source warehouse comes from Terminalino and cannot be changed by
                    // the user.
                    if (TipoLayout == "DORLENEX" || TipoLayout == "IRDENG")
                    {
                        EmissioneDocumenti_Cliente.IsVisible = false;

                        var Sigle = new List<string>
                        {
                            "BD",
                            "CL",
                            "IN"
                        };

                        // Impostazioni proprietà in SfComboBox
                        EmissioneDocumenti_SiglaDoc_ComboBox.ComboBoxSource = Sigle;
                        EmissioneDocumenti_Magazzino_Button.IsEnabled = false;

                        // If the terminal code matches a warehouse, its code and description are
                        // taken from the first match.
                        List<MagazziniTable> TempMagazzino = App.Database.CercaCodiceMexalMagazziniTable(Terminalino);
                        if (TempMagazzino.Count > 0)
                        {
                            CodiceMagazzino = TempMagazzino[0].Codice;
                            EmissioneDocumenti_Magazzino_Entry.Text = TempMagazzino[0].Descrizione;
                        }
                        else
                        {
                            // With no match, an alert sound plays and a translated message is
                            // shown. CodiceMagazzino keeps whatever value it had before.
                            var MyPlayerAudio = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                            MyPlayerAudio.Load("Alert.mp3");
                            MyPlayerAudio.Play();

                            string Errore = "Errore";
                            string Testo1 = "Magazzino configurato NON trovato in lista";

                            Errore = Supporto.Traduzione(TipoLayout, Errore);
                            Testo1 = Supporto.Traduzione(TipoLayout, Testo1);

                            await DisplayAlert(Errore, Testo1, "OK");
                        }
                    }

                    // Restores the last sigla used. PrimaDiPartire is still true on the first
                    // appearance, so if this assignment raises ValueChanged, the value is not
                    // written back to the configuration.
                    if (TempConfTable[0].UltimaSigla != "")
                    {
                        EmissioneDocumenti_SiglaDoc_ComboBox.Text = TempConfTable[0].UltimaSigla;
                    }
                    else
                    {
                        if (TipoLayout == "DORLENEX" || TipoLayout == "IRDENG")
                        {
                            EmissioneDocumenti_SiglaDoc_ComboBox.Text = "BD";
                        }
                    }
                }

                // IN has no destination warehouse, so its button is locked before the grid
                // refresh.
                if (EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "IN")
                {
                    EmissioneDocumenti_AMagazzino_Button.IsEnabled = false;
                }

                AggiornaDataGrid();

                EmissioneDocumenti_Numero_Entry.Focus();
            }
            DaSceltaArticolo = false;
            PrimaDiPartire = false;
        }

        /// <summary>
        /// Loads the movement rows for the typed document number, with the other filter arguments
        /// fixed, and binds them to the grid. If rows exist, the header is locked and refilled from
        /// the first row. Otherwise it is unlocked for a new document.
        /// </summary>
        private void AggiornaDataGrid()
        {
            List<MovimentiTable> TempMovimentiTable = App.Database.RiempiGridMovimentiTable("MM", "*", EmissioneDocumenti_Numero_Entry.Text.Trim(), "*");
            EmissioneDocumenti_DataGrid.ItemsSource = TempMovimentiTable;

            if (TempMovimentiTable.Count > 0)
            {
                // Once a document has rows, its sigla, warehouses, party, address and order
                // reference can no longer be changed from this page.
                EmissioneDocumenti_SiglaDoc_ComboBox.IsEnabled = false;

                EmissioneDocumenti_Magazzino_Button.IsEnabled = false;
                EmissioneDocumenti_AMagazzino_Button.IsEnabled = false;

                EmissioneDocumenti_Cliente_Button.IsEnabled = false;
                EmissioneDocumenti_Indirizzo_Button.IsEnabled = false;

                EmissioneDocumenti_Ordine_Entry.IsEnabled = false;
                EmissioneDocumenti_DataOrdine_Entry.IsEnabled = false;

                // The first row is the source for the whole header: order reference, date, sigla,
                // party, address and warehouses.
                EmissioneDocumenti_Ordine_Entry.Text = TempMovimentiTable[0].NumeroDocRif;
                EmissioneDocumenti_DataOrdine_Entry.Text = TempMovimentiTable[0].DataDoc;

                EmissioneDocumenti_SiglaDoc_ComboBox.Text = TempMovimentiTable[0].SiglaDoc;

                //Gestione Codice Cliente
                CodiceMexal = TempMovimentiTable[0].CodiceAnagrafica;
                // A null or empty party code is normalised to "", and the client and address
                // descriptions are cleared.
                if (CodiceMexal != null && CodiceMexal != "")
                {
                    List<AnagraficheTable> TempAnagraficheTable = App.Database.CercaCodiceMexalAnagraficheTable(CodiceMexal);
                    if (TempAnagraficheTable.Count > 0)
                    {
                        EmissioneDocumenti_Cliente_Entry.Text = TempAnagraficheTable[0].Descrizione;
                    }
                    else
                    {
                        // A code with no matching record shows a translated "Non Trovato" rather
                        // than leaving the previous description.
                        EmissioneDocumenti_Cliente_Entry.Text = Supporto.Traduzione(TipoLayout, "Non Trovato");
                    }
                }
                else
                {
                    CodiceMexal = "";
                    EmissioneDocumenti_Cliente_Entry.Text = "";
                    EmissioneDocumenti_Indirizzo_Entry.Text = "";
                }

                //Gestione Codice Indirizzi Spedizione
                CodiceIndirizzo = TempMovimentiTable[0].Extra1;
                // Extra1 holds the shipping address code. It is looked up together with the party
                // code, so the same address code under another party does not match.
                if (CodiceIndirizzo != null && CodiceIndirizzo != "")
                {
                    List<IndirizziSpedizioneTable> TempIndirizziSpedizioneTable = App.Database.CercaCodiceIndirizziSpedizioneTable(CodiceMexal, CodiceIndirizzo);
                    if (TempIndirizziSpedizioneTable.Count > 0)
                    {
                        EmissioneDocumenti_Indirizzo_Entry.Text = TempIndirizziSpedizioneTable[0].Descrizione;
                    }
                    else
                    {
                        EmissioneDocumenti_Indirizzo_Entry.Text = Supporto.Traduzione(TipoLayout, "Non Trovato");
                    }
                }
                else
                {
                    CodiceIndirizzo = "";
                    EmissioneDocumenti_Indirizzo_Entry.Text = "";
                }

                //Gestione Codice Magazzino
                CodiceMagazzino = TempMovimentiTable[0].Magazzino;
                // Same rule as the party: a null or empty code becomes "", and a code with no
                // match shows "Non Trovato".
                if (CodiceMagazzino != null && CodiceMagazzino != "")
                {
                    List<MagazziniTable> TempMagazzini = App.Database.CercaCodiceMexalMagazziniTable(CodiceMagazzino);
                    if (TempMagazzini.Count > 0)
                    {
                        EmissioneDocumenti_Magazzino_Entry.Text = TempMagazzini[0].Descrizione;
                    }
                    else
                    {
                        EmissioneDocumenti_Magazzino_Entry.Text = Supporto.Traduzione(TipoLayout, "Non Trovato");
                    }
                }
                else
                {
                    CodiceMagazzino = "";
                    EmissioneDocumenti_Magazzino_Entry.Text = "";
                }

                //Gestione Codice AMagazzino
                CodiceAMagazzino = TempMovimentiTable[0].AMagazzino;
                if (CodiceAMagazzino != null && CodiceAMagazzino != "")
                {
                    List<MagazziniTable> TempAMagazzini = App.Database.CercaCodiceMexalMagazziniTable(CodiceAMagazzino);
                    if (TempAMagazzini.Count > 0)
                    {
                        EmissioneDocumenti_AMagazzino_Entry.Text = TempAMagazzini[0].Descrizione;
                    }
                    else
                    {
                        EmissioneDocumenti_AMagazzino_Entry.Text = Supporto.Traduzione(TipoLayout, "Non Trovato");
                    }
                }
                else
                {
                    CodiceAMagazzino = "";
                    EmissioneDocumenti_AMagazzino_Entry.Text = "";
                }
            }
            else
            {
                // A new document starts with zero totals.
                EmissioneDocumenti_TotaleQTA_Entry.Text = "0";
                EmissioneDocumenti_TotaleEuro_Entry.Text = "0";

                // The source warehouse button is re-enabled only when the layout is neither
                // DORLENEX nor IRDENG.
                EmissioneDocumenti_SiglaDoc_ComboBox.IsEnabled = true;
                // For DORLENEX and IRDENG the source warehouse is fixed by the terminal
                // configuration and stays disabled.
                if (TipoLayout != "DORLENEX")
                {
                    if (TipoLayout != "IRDENG")
                    {
                        EmissioneDocumenti_Magazzino_Button.IsEnabled = true;
                    }
                }
                // IN has no destination warehouse: its button stays locked.
                if (EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() != "IN")
                {
                    EmissioneDocumenti_AMagazzino_Button.IsEnabled = true;
                }

                EmissioneDocumenti_Cliente_Button.IsEnabled = true;

                //Abilitazione selezione indirizzo se c'è il codice Cliente
                if (CodiceMexal != "")
                {
                    // The address button is enabled only when a party code exists. This branch
                    // does not disable it when the code is empty.
                    EmissioneDocumenti_Indirizzo_Button.IsEnabled = true;
                }

                EmissioneDocumenti_Ordine_Entry.IsEnabled = true;
                EmissioneDocumenti_Ordine_Entry.Text = "";

                EmissioneDocumenti_DataOrdine_Entry.IsEnabled = true;
                // A new document defaults to today's date, formatted as the short date of the
                // current culture.
                EmissioneDocumenti_DataOrdine_Entry.Text = DateTime.Today.ToShortDateString();
            }
        }

        /// <summary>
        /// Returns the price of the article found by alias lookup, or 0 when there is no result.
        /// </summary>
        private float GetPrezzoByCodicearticolo(string codiceArticolo)
        {
            try
            {
                List<ArticoliTable> TempArticoliTable = App.Database.CercaAliasArticoliTable(codiceArticolo);
                // A price is returned only when the alias matches exactly one article. No match or
                // several matches give 0.
                if (TempArticoliTable.Count > 0 && TempArticoliTable.Count == 1)
                {
                    // Prezzo is stored as text. Dots are turned into commas before float.Parse,
                    // which reads the value using the current culture. For example, "2.50" becomes
                    // "2,50".
                    return float.Parse(TempArticoliTable[0].Prezzo.Replace(".", ","));
                }
            }
            catch (Exception ex)
            {
                //Gestione Campo Barcode vuoto e Prezzo = 0.0 di sistema.
            }

            // Reached when the lookup did not give a single match, or when the lookup or the parse
            // threw an exception.
            return 0;
        }

        public void EmissioneDocumenti_Chiudi_Button_Click(object sender, EventArgs args)
        {
            // The page is removed directly from the navigation stack. This is the way to leave it,
            // since the hardware back button is swallowed.
            Navigation.RemovePage(this);
        }

        /// <summary>
        /// Adjusts the header to the chosen sigla. It shows the order fields for BF and FF,
        /// switches the party between client and supplier, shows the destination location for BD,
        /// stores the sigla, and locks the destination warehouse for IN.
        /// </summary>
        private void EmissioneDocumenti_SiglaDoc_ComboBox_ValueChanged(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "BF"
                || EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "FF")
            {
                EmissioneDocumenti_Ordine_Grid.IsVisible = true;
            }
            else
            {
                EmissioneDocumenti_Ordine_Grid.IsVisible = false;
            }

            // OF, BF, RF and FF are supplier documents. Every other sigla is treated as a client
            // document.
            if (EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "OF" 
                || EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "BF"
                || EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "RF"
                || EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "FF")
            {
                EmissioneDocumenti_Cliente_Button.Text = "Fornit.";

                // The chosen party is cleared only when the party type actually changes while the
                // sigla is still editable. For example, going from BD to BF clears a selected
                // client, but going from BF to FF keeps the supplier.
                if (TipoCodiceMexal != "F" && EmissioneDocumenti_SiglaDoc_ComboBox.IsEnabled == true)
                {
                    CodiceMexal = "";
                    EmissioneDocumenti_Cliente_Entry.Text = "";
                }
                TipoCodiceMexal = "F";
            }
            else
            {
                EmissioneDocumenti_Cliente_Button.Text = Supporto.Traduzione(TipoLayout, "Cliente");
                if (TipoCodiceMexal != "C" && EmissioneDocumenti_SiglaDoc_ComboBox.IsEnabled == true)
                {
                    CodiceMexal = "";
                    EmissioneDocumenti_Cliente_Entry.Text = "";
                }
                TipoCodiceMexal = "C";
            }

            //Quando la siglia doc e BD e devo fare inserimento ublicazioni 
            //allora appare la colonna A ubicazione..
            if (EmissioneDocumenti_Ubicazione_Grid.IsVisible)
            {
                if (EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "BD")
                {
                    EmissioneDocumenti_DataGrid_AUbicazioneColumn.IsHidden = false;

                    EmissioneDocumenti_AUbicazione_Label.IsVisible = true;
                    EmissioneDocumenti_AUbicazione_Entry.IsVisible = true;
                }
                else
                {
                    EmissioneDocumenti_DataGrid_AUbicazioneColumn.IsHidden = true;

                    EmissioneDocumenti_AUbicazione_Label.IsVisible = false;
                    EmissioneDocumenti_AUbicazione_Entry.IsVisible = false;
                }
            }

            // The sigla is saved to the configuration only after the first Appearing has finished,
            // so the initial restore does not overwrite the stored value.
            if (!PrimaDiPartire)
            {
                App.Database.AggiornaUltimaSiglaConfigurazione(EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim());
            }

            // The "Fornit." text set above is not translated there, so the button text is
            // translated here for IRDENG.
            if (TipoLayout.ToUpper().Equals("IRDENG"))
            {
                EmissioneDocumenti_Cliente_Button.Text = Supporto.Traduzione(TipoLayout, EmissioneDocumenti_Cliente_Button.Text);
            }

            // Switching to IN also drops any destination warehouse that was already chosen.
            if (EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "IN")
            {
                EmissioneDocumenti_AMagazzino_Button.IsEnabled = false;
                EmissioneDocumenti_AMagazzino_Entry.Text = "";
                CodiceAMagazzino = "";
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Opens the warehouse picker with the current code, waits until it is no longer the top
        /// page, and then copies its description and code back.
        /// </summary>
        private async void EmissioneDocumenti_Magazzino_Button_Clicked(object sender, EventArgs e)
        {
            var sceltaMagazzino = new SceltaMagazzino();

            NavigationPage.SetHasNavigationBar(sceltaMagazzino, false);
            NavigationPage.SetHasBackButton(sceltaMagazzino, false);

            sceltaMagazzino.CodiceMexal = CodiceMagazzino;

            await ((NavigationPage)Application.Current.MainPage).PushAsync(sceltaMagazzino);

            // PushAsync completes when the page is shown, not when it closes. The loop therefore
            // checks every 200 ms whether the picker is still the current page.
            while (((NavigationPage)Application.Current.MainPage).CurrentPage == sceltaMagazzino)
            {
                await Task.Delay(200);
            }

            EmissioneDocumenti_Magazzino_Entry.Text = sceltaMagazzino.Magazzino;
            CodiceMagazzino = sceltaMagazzino.CodiceMexal;
            EmissioneDocumenti_Numero_Entry.Focus();
        }
    }
}
