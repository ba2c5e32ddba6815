/*
 * Page for picking a customer order: it shows the order's movement rows (type "OC") in a grid and
 * lets the user set customer, warehouse and package data around barcode entry. The constructor
 * translates fixed captions for one layout, and each Appearing reads the first configuration row
 * into the private flags, shows or hides fields and grid columns, reloads the grid through
 * AggiornaDataGrid and moves focus. The customer and warehouse buttons push a picker page, poll
 * until it is no longer on top, then copy the picker's public fields back. Both exit buttons warn
 * when rows are still open, remove the page and set Attivo false; only one also sets DaInviare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.SimpleAudioPlayer;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrdineCliente : ContentPage
    {
        #region property e variabili locali
        public bool Attivo = false;                         // se deve manipolare il barcode di input
        public bool DaInviare = false;                      // se dopo lo stop e' da eseguire l'invio dei dati
        public bool DaListaOrdini = false;                  // se arrivo da una lettura in qualsiasi pagina di un barcode che contiene 003=OC?numero_ordine?
        public bool CodiceArticoloConLotto = false;         // Se il codice articolo esiste ed ha un lotto associato

        private bool BarcodeUnfocusedFinita = false;
        private bool BarcodeUnfocusedInCorso = false;
        /// <summary>
        /// These flags, like BarcodeDa and BarcodeA below, are copied from the first configuration
        /// row on every Appearing that is not skipped, so configuration changes take effect the
        /// next time the page appears.
        /// </summary>
        private bool LottiObbligatori = false;
        private bool ScadenzeObbligatorie = false;
        private bool UbicazioniObbligatorie = false;
        private bool RaggruppaQuantita = false;
        private bool EvasionePerCodice = false;
        private bool EvasionePerBarcodeDa = false;
        private bool EvasionePerUbicazione = false;
        private bool EvadiPerMagazzinoRiga = false;
        private bool EvasionePerTaglia = false;
        private bool QuantitaAuto = false;
        private bool CodiciAPeso = false;
        private bool CodiciGS1_128 = false;
        /// <summary>
        /// When true, the next Appearing skips the configuration reload, grid refresh and focus
        /// handling, then resets the flag to false.
        /// </summary>
        private bool DaSceltaArticolo = false;
        private bool InInserimentoBarcode = false;
        private bool InInserimentoRecord = false;
        private int BarcodeDa = 0;
        private int BarcodeA = 0;
        private bool bEliminaCaratteriSporchiDaBarcodeLotto=false;

        /// <summary>
        /// Appearing copies this value into the order number entry, so it must be set before the
        /// page is shown; a non-empty value also sends first focus to the barcode entry instead of
        /// the order entry.
        /// </summary>
        public string NumeroOrdine = "";
        public string CodiceArticolo = "";
        public string TagliaArticolo = "";
        /// <summary>
        /// Customer code: taken from the first grid row when the order already has rows, otherwise
        /// from the customer picker.
        /// </summary>
        public string CodiceMexal = "";
        public string Utente = "";
        public string URLImmagineArticolo = "";
        /// <summary>
        /// Compared through ToUpper against fixed layout names to switch layout-specific behaviour;
        /// it starts empty, so no branch matches until a configuration row is read.
        /// </summary>
        private string TipoLayout = "";
        public string UbicazioneDefault = "";
        /// <summary>
        /// Passed to the warehouse picker as the current selection and replaced with the picker's
        /// code on return.
        /// </summary>
        public string CodiceMagazzino = "";
        #endregion property e variabili locali

        #region esegui ad ogni comparsa della form
        public OrdineCliente()
        {
            InitializeComponent();
            //
            // Parametri letti nella configurazione..
            //
            var lsParametri = App.Database.GetConfigurazioneTable();
            if (lsParametri.Count > 0)
            {
                TipoLayout = lsParametri[0].TipoLayout;
                // Only this layout gets translated captions; every grid column header goes through
                // the same translation.
                if (TipoLayout.ToUpper().Equals("IRDENG"))
                {
                    EvasioneOrdini_Intestazione_Label.Text=Supporto.Traduzione(TipoLayout, EvasioneOrdini_Intestazione_Label.Text);
                    OrdineCliente_ChiudiEInvia_Button.Text = Supporto.Traduzione(TipoLayout, OrdineCliente_ChiudiEInvia_Button.Text);
                    OrdineCliente_Chiudi_Button.Text = Supporto.Traduzione(TipoLayout, OrdineCliente_Chiudi_Button.Text);
                    OrdineCliente_Cliente_Button.Text = Supporto.Traduzione(TipoLayout, OrdineCliente_Cliente_Button.Text);
                    OrdineCliente_DataOrdine_Label.Text = Supporto.Traduzione(TipoLayout, OrdineCliente_DataOrdine_Label.Text);
                    OrdineCliente_Quantita_Label.Text = Supporto.Traduzione(TipoLayout, OrdineCliente_Quantita_Label.Text);
                    foreach (var c in OrdineCliente_DataGrid.Columns)
                    {
                        c.HeaderText= Supporto.Traduzione(TipoLayout, c.HeaderText);
                    }
                }
            }
        }

        /// <summary>
        /// Returning true swallows the hardware back button, so the page can be left only through
        /// the two close buttons, which call RemovePage.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // disable BACK button..
            return true;
        }
        #endregion esegui ad ogni comparsa della form

        #region Interfaccia utente

        private async void OrdineCliente_Magazzino_Button_Clicked(object sender, EventArgs e)
        {
            // The picker receives the current code so it can start from the existing selection.
            var sceltaMagazzino = new SceltaMagazzino();
            NavigationPage.SetHasNavigationBar(sceltaMagazzino, false);
            NavigationPage.SetHasBackButton(sceltaMagazzino, false);
            sceltaMagazzino.CodiceMexal = CodiceMagazzino;
            await ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PushAsync(sceltaMagazzino);
            // Polls every 200 ms until the picker is no longer the top page; if it is never
            // removed this loop keeps running and the fields below are never updated.
            while (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage == sceltaMagazzino)
            {
                await Task.Delay(200);
            }
            // Legge il contenuto dalla selezione...
            OrdineCliente_Magazzino_Entry.Text = sceltaMagazzino.Magazzino;
            CodiceMagazzino = sceltaMagazzino.CodiceMexal;
            // Focus goes back to the barcode entry so scanning can resume right after choosing the
            // warehouse.
            OrdineCliente_Barcode_Entry.Focus();
        }

        public async void OrdineCliente_Appearing(object sender, System.EventArgs args)
        {
            // The whole setup runs only when the page is not returning from article selection; the
            // layout check at the end of this method runs in both cases.
            if (!DaSceltaArticolo)
            {
                var lsParametri = App.Database.GetConfigurazioneTable();
                if (lsParametri.Count > 0)
                {
                    UbicazioneDefault = lsParametri[0].UbicazioneDefault;
                    // The package row is shown when either package quantities or package numbers
                    // are enabled; the two lines below then show only the fields for the enabled
                    // option.
                    OrdineCliente_Colli_Grid.IsVisible = lsParametri[0].GestioneColliQuantita || lsParametri[0].NumeroCollo;

                    OrdineCliente_Colli_Label.IsVisible = OrdineCliente_Colli_Entry.IsVisible = lsParametri[0].GestioneColliQuantita;
                    OrdineCliente_NumCollo_Button.IsVisible = OrdineCliente_NumCollo_Label.IsVisible = OrdineCliente_NumCollo_Entry.IsVisible = lsParametri[0].NumeroCollo;
                    OrdineCliente_NomeCollo_Entry.IsVisible = lsParametri[0].BattezzaCollo;
                    OrdineCliente_NomeCollo_Label.IsVisible = lsParametri[0].BattezzaCollo;

                    OrdineCliente_Magazzini.IsVisible = lsParametri[0].EvadiPerMagazzinoRiga;
                    EvadiPerMagazzinoRiga = lsParametri[0].EvadiPerMagazzinoRiga;

                    bEliminaCaratteriSporchiDaBarcodeLotto = lsParametri[0].EliminaCaratteriSporchiDaBarcodeLotto;

                    // Default package number: 0 when package naming is on, 1 otherwise; it is
                    // reset on each full Appearing.
                    if (OrdineCliente_NumCollo_Entry.IsVisible)
                    {
                        if (lsParametri[0].BattezzaCollo)
                        {
                            OrdineCliente_NumCollo_Entry.Text = "0";
                        }
                        else
                        {
                            OrdineCliente_NumCollo_Entry.Text = "1";
                        }
                    }

                    OrdineCliente_DataGrid_ColliColumn.IsHidden = !lsParametri[0].GestioneColliQuantita;
                    OrdineCliente_DataGrid_UbicazioneColumn.IsHidden = !lsParametri[0].InserimentoUbicazioni;
                    OrdineCliente_DataGrid_MagazzinoColumn.IsHidden = !lsParametri[0].EvadiPerMagazzinoRiga;

                    OrdineCliente_Lotti_Grid.IsVisible = lsParametri[0].GestioneLotti;

                    OrdineCliente_Ubicazione_Entry.IsVisible = lsParametri[0].InserimentoUbicazioni;
                    OrdineCliente_Ubicazione_Label.IsVisible = lsParametri[0].InserimentoUbicazioni;

                    // The location row also holds the package name, so it stays visible when
                    // package naming is enabled even without location entry.
                    OrdineCliente_Ubicazione_Grid.IsVisible = lsParametri[0].InserimentoUbicazioni || lsParametri[0].BattezzaCollo;

                    OrdineCliente_DataGrid_LottoColumn.IsHidden = !lsParametri[0].GestioneLotti;
                    OrdineCliente_DataGrid_ScadenzaColumn.IsHidden = !lsParametri[0].GestioneLotti;
                    OrdineCliente_DataGrid_ColloColumn.IsHidden = !lsParametri[0].NumeroCollo;
                    // Unlike the columns around it, this one is hidden when its flag is true.
                    OrdineCliente_DataGrid_BarcodeArticoloColumn.IsHidden = lsParametri[0].NascondiBarcodeOrdine;

                    OrdineCliente_DataGrid_NomeColloColumn.IsHidden = !lsParametri[0].BattezzaCollo;
                    OrdineCliente_DataGrid_NomePalletColumn.IsHidden = !lsParametri[0].BattezzaPallet;
                    OrdineCliente_DataGrid_PalletColumn.IsHidden = !lsParametri[0].NumeroPallet; ;

                    LottiObbligatori = lsParametri[0].LottiObbligatori;
                    ScadenzeObbligatorie = lsParametri[0].ScadenzeObbligatorie;
                    UbicazioniObbligatorie = lsParametri[0].UbicazioniObbligatorie;
                    RaggruppaQuantita = lsParametri[0].RaggruppaQuantita;
                    QuantitaAuto = lsParametri[0].QuantitaAuto;
                    CodiciAPeso = lsParametri[0].CodiciAPeso;
                    CodiciGS1_128 = lsParametri[0].CodiciGS1_128;

                    EvasionePerCodice = lsParametri[0].EvasionePerCodice;
                    EvasionePerBarcodeDa = lsParametri[0].EvasionePerBarcodeDa;
                    EvasionePerTaglia = lsParametri[0].EvasionePerTaglia;
                    EvasionePerUbicazione = lsParametri[0].EvasionePerUbicazione;
                    EvadiPerMagazzinoRiga = lsParametri[0].EvadiPerMagazzinoRiga;

                    BarcodeDa = lsParametri[0].BarcodeDa;
                    BarcodeA = lsParametri[0].BarcodeA;

                    TipoLayout = lsParametri[0].TipoLayout;
                }
                // Overwrites whatever is in the order entry with NumeroOrdine; the customer button
                // saves the typed number into NumeroOrdine first so it survives this line.
                OrdineCliente_NOrdine_Entry.Text = NumeroOrdine;

                // Non aggiorno se arrivo dalla scelta dell'articolo...
                if (DaListaOrdini && NumeroOrdine != "")
                {
                    OrdineCliente_NOrdine_Entry.IsEnabled = false;
                }

                // Loads the grid with the "*" filter value, while both exit buttons refresh it
                // with an empty filter before warning.
                AggiornaDataGrid("*");
                await Task.Delay(200);
                //
                // Se non ho dato il numero ordine nella schermata precedente book la barra del numero ordine  
                if (NumeroOrdine != "")
                {
                    OrdineCliente_Barcode_Entry.Focus();
                }
                else
                {
                    OrdineCliente_NOrdine_Entry.Focus();
                }
            }
            // Cleared here so only a single Appearing is skipped after article selection.
            DaSceltaArticolo = false;

            // For this layout the package number and name are refilled from the last package
            // recorded for the order; the package name is read from Extra2. If the order has none,
            // the fields keep their values.
            if (TipoLayout.ToUpper().Equals("JALLAVEL"))
            {
                // inserico l'ultimo numero ed ubicazione di bancale del documento se ce ne sono piu' ..
                List<MovimentiTable> lsTempUltimoCollo = App.Database.GetUltimoCollo("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim());
                if (lsTempUltimoCollo.Count() > 0)
                {
                    var sTempNumCollo = lsTempUltimoCollo[0].NumeroDelCollo;
                    var sTempNomeCollo = lsTempUltimoCollo[0].Extra2;
                    OrdineCliente_NumCollo_Entry.Text = sTempNumCollo;
                    OrdineCliente_NomeCollo_Entry.Text = sTempNomeCollo;

                }
            }

        }

        /// <summary>
        /// Reads the order's movement rows with the given filter and binds them to the grid;
        /// customer and date then come from the rows when there are any, or become editable when
        /// there are none.
        /// </summary>
        private void AggiornaDataGrid(string Evaso)
        {
            var lsObj = App.Database.RiempiGridMovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(), Evaso);
            // For this layout rows are sorted by Evaso first and then by location.
            if (TipoLayout.ToUpper().Equals("TWOWAY"))
            {
                lsObj = lsObj.OrderBy(x => x.Evaso).ThenBy(x => x.Ubicazione).ToList();
            }
            OrdineCliente_DataGrid.ItemsSource = lsObj;
            // An order that already has rows keeps its customer and date, so both controls are
            // disabled and filled from the first row; every row is treated as belonging to the
            // same customer.
            if (lsObj.Count > 0)
            {
                OrdineCliente_Cliente_Button.IsEnabled = false;
                OrdineCliente_DataOrdine_Entry.IsEnabled = false;
                CodiceMexal = lsObj[0].CodiceAnagrafica;
                var lsAnagrafica = App.Database.CercaCodiceMexalAnagraficheTable(CodiceMexal);
                // If the customer code is not found in the local customer table, the customer
                // entry keeps its previous text.
                if (lsAnagrafica.Count > 0)
                {
                    OrdineCliente_Cliente_Entry.Text = lsAnagrafica[0].Descrizione;
                }
                OrdineCliente_DataOrdine_Entry.Text = lsObj[0].DataDoc;
               
            }
            else
            {
                // A new order with no rows lets the user choose the customer and date, which
                // defaults to today in the current culture's short format.
                OrdineCliente_Cliente_Button.IsEnabled = true;
                OrdineCliente_DataOrdine_Entry.IsEnabled = true;
                OrdineCliente_DataOrdine_Entry.Text = DateTime.Today.ToShortDateString();
            }
        }
        # endregion Interfaccia utente

        #region Pulsanti Uscita
        /// <summary>
        /// DESCRIZIONE : Pulsante Chiudi di uscita dalla pagina con chiedi solo se non ho evaso tutto e non salvo nulla
        /// </summary>
        public async void OrdineCliente_Chiudi_Button_Click(object sender, System.EventArgs args)
        {
            //
            // Controllo se l'ordine di input e' vuoto...
            if ((OrdineCliente_NOrdine_Entry.Text.Trim().Length > 1) && (App.Database.RiempiGridMovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(), "").Count > 0))
            {
                //
                // Aggiorna datagrid..
                AggiornaDataGrid("");
                //
                // Mando un beep per attrarre lattenzione...
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                // The alert sound plays before the dialog to draw the user's attention.
                player.Load("Alert.mp3");
                player.Play();
                string Conferma = "Conferma";
                string NonTUtte = "Non tutte le righe sono state evase, vuoi uscire lo stesso?";
                string SI = "SI";
                string Annulla = "Annulla";

                // Dialog texts and buttons go through the same layout translation used for the
                // page captions.
                SI = Supporto.Traduzione(TipoLayout, SI);
                Annulla = Supporto.Traduzione(TipoLayout, Annulla);
                Conferma = Supporto.Traduzione(TipoLayout, Conferma);
                NonTUtte = Supporto.Traduzione(TipoLayout, NonTUtte);

                // Choosing Annulla keeps the page open and returns focus to the barcode entry;
                // nothing is saved either way.
                if (!(await DisplayAlert( Conferma, NonTUtte, SI, Annulla)))
                {
                    OrdineCliente_Barcode_Entry.Focus();
                    return;
                }
            }
            // The page is removed from the stack before Attivo is cleared; neither exit button
            // writes any data itself.
            Navigation.RemovePage(this);
            Attivo = false;
        }

        /// <summary>
        /// DESCRIZIONE : Pulsante di uscita dalla pagina con chiedi solo se non ho evaso tutto e quando esci fa partire una sincronizzazione
        /// </summary>
        public async void OrdineCliente_ChiudiEInvia_Button_Click(object sender, System.EventArgs args)
        {
            //
            // Controllo se l'ordine di input e' vuoto...
            if ((OrdineCliente_NOrdine_Entry.Text.Trim().Length > 1) && (App.Database.RiempiGridMovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(), "").Count > 0))
            {
                // Same check, sound and confirmation as the plain close button, so both exits
                // behave alike until the page is removed.
                AggiornaDataGrid("");
                Plugin.SimpleAudioPlayer.ISimpleAudioPlayer player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                string Conferma = "Conferma";
                string NonTUtte = "Non tutte le righe sono state evase, vuoi uscire lo stesso?";
                string SI = "SI";
                string Annulla = "Annulla";

                SI = Supporto.Traduzione(TipoLayout, SI);
                Annulla = Supporto.Traduzione(TipoLayout, Annulla);
                Conferma = Supporto.Traduzione(TipoLayout, Conferma);
                NonTUtte = Supporto.Traduzione(TipoLayout, NonTUtte);

                if (!(await DisplayAlert(Conferma, NonTUtte, SI, Annulla)))
                {
                    OrdineCliente_Barcode_Entry.Focus();
                    return;
                }
            }
            Navigation.RemovePage(this);
            // Set only on this path, marking that the data should be sent after the page closes.
            DaInviare = true;
            Attivo = false;
        }
        #endregion Pulsanti Uscita

        #region Cliente
        private async void OrdineCliente_Cliente_Button_Clicked(object sender, EventArgs e)
        {
            // The typed order number is saved first because returning from the picker raises
            // Appearing, which rewrites the order entry from NumeroOrdine.
            NumeroOrdine = OrdineCliente_NOrdine_Entry.Text.Trim();
            var sceltaAnagrafica = new SceltaAnagrafica();
            NavigationPage.SetHasNavigationBar(sceltaAnagrafica, false);
            NavigationPage.SetHasBackButton(sceltaAnagrafica, false);
            // The picker starts from the current customer code and hands back both description and
            // code.
            sceltaAnagrafica.CodiceMexal = CodiceMexal;
            await ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PushAsync(sceltaAnagrafica);
            // Same 200 ms polling as the warehouse picker: the fields are read only after the
            // picker has left the top of the stack.
            while (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage == sceltaAnagrafica)
            {
                await Task.Delay(200);
            }
            OrdineCliente_Cliente_Entry.Text = sceltaAnagrafica.Anagrafica;
            CodiceMexal = sceltaAnagrafica.CodiceMexal;
        }
        #endregion Cliente

        #region Events
        private void OrdineCliente_NOrdine_Entry_Completed(object sender, EventArgs e)
        {
            // An empty order number keeps focus on the order entry, so the barcode cannot be
            // reached without an order.
            if (OrdineCliente_NOrdine_Entry.Text.Trim() != "")
            {
                OrdineCliente_Barcode_Entry.Focus();
            }
            else
            {
                OrdineCliente_NOrdine_Entry.Focus();
            }

        }

        private void OrdineCliente_NomePallet_Entry_Completed(object sender, EventArgs e)
        {
            OrdineCliente_Barcode_Entry.Focus();
        }

        /// <summary>
        /// Checks the scanned package (UDM) name against rules of the current layout and only
        /// warns; focus always moves on to the barcode entry afterwards.
        /// </summary>
        private void OrdineCliente_NomeCollo_Entry_Completed(object sender, EventArgs e)
        {
            var bDocumentoSparato = false;
            // For example "r-of123" becomes "R-OF123" and counts as a scanned document, while
            // "OC123" does not.
            string sDocumento = OrdineCliente_NOrdine_Entry.Text.ToUpper();
            // Only order numbers with these prefixes count as a scanned document for the JALLAVEL
            // check below.
            if (sDocumento.StartsWith("OF") || sDocumento.StartsWith("R-OF") || sDocumento.StartsWith("P-OF") || sDocumento.StartsWith("R-PF") || sDocumento.StartsWith("P-PF"))
            {
                bDocumentoSparato = true;
            }


            // For this layout a UDM already stored is reported with how many times it was found
            // and the location of the first match.
            if (TipoLayout.ToUpper().Equals("JALLAVEL") & bDocumentoSparato)
            {
                //
                // Controllo che l'udm non sia gia' stata utilizzata ....
                List<UdmTable> lsObj = App.Database.CercaUDM(OrdineCliente_NomeCollo_Entry.Text.ToUpper());
                if (lsObj.Count() > 0)
                {
                    // The alert is not awaited, so the code goes on and moves focus while the
                    // message is still shown.
                    DisplayAlert("Attenzione", "UDM già utilizzata (" + lsObj.Count().ToString() + ") e ubicata in " + lsObj[0].Ubicazione + "!", "OK");
                }
            }
            if (TipoLayout.ToUpper().Equals("TWOWAY"))
            {
                // For this layout the UDM must start with "5": "5001" passes, "A001" gets a
                // warning.
                string OrdineEvasione_PrefissoUdmCorretto = "5";
                string ValoreLetturaUDM = OrdineCliente_NomeCollo_Entry.Text.ToUpper();
                if ((OrdineEvasione_PrefissoUdmCorretto != "") && (!ValoreLetturaUDM.StartsWith(OrdineEvasione_PrefissoUdmCorretto)))
                {
                    DisplayAlert("Attenzione", "UDM non inizia con prefisso corretto (" + OrdineEvasione_PrefissoUdmCorretto + ") !", "OK");
                }

            }

            if (TipoLayout.ToUpper().Equals("BARONE"))
            {
                // For this layout the UDM must start with "C" after upper-casing, so "c12" passes
                // and "12C" gets a warning.
                string OrdineEvasione_PrefissoUdmCorretto = "C";
                string ValoreLetturaUDM = OrdineCliente_NomeCollo_Entry.Text.ToUpper();
                if ((OrdineEvasione_PrefissoUdmCorretto != "") && (!ValoreLetturaUDM.StartsWith(OrdineEvasione_PrefissoUdmCorretto)))
                {
                    DisplayAlert("Attenzione", "UDM non inizia con prefisso corretto (" + OrdineEvasione_PrefissoUdmCorretto + ") !", "OK");
                }

            }

            // Focus returns to the barcode entry whatever the outcome of the checks above.
            OrdineCliente_Barcode_Entry.Focus();

        }
        #endregion Events
    }
}
