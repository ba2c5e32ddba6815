/*
 * Handles the field-by-field entry flow of a customer-order page, mostly around a scanned barcode.
 * A scan is cleaned for the active TipoLayout, trimmed to a position window and split by
 * Supporto.AnalizzaBarcode into code, quantity, lot and expiry. It is then resolved to an article
 * by alias, by a picker page when the alias is ambiguous, or by article code. The Completed
 * handlers then move focus through packages, lot, expiry and location, and end in Inserisci. The
 * shared flags InInserimentoBarcode and InInserimentoRecord keep the barcode logic and Inserisci
 * from being triggered twice while focus changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    public partial class OrdineCliente : ContentPage
    {
        #region ToNotRemove
        /// <summary>
        /// An empty order date keeps focus on the date field; any other text moves on to the
        /// barcode.
        /// </summary>
        private void OrdineCliente_DataOrdine_Entry_Completed(object sender, EventArgs e)
        {
            // Text must be non-null here, because Trim is called on it directly.
            if (OrdineCliente_DataOrdine_Entry.Text.Trim() != "")
            {
                OrdineCliente_Barcode_Entry.Focus();
            }
            else
            {
                OrdineCliente_DataOrdine_Entry.Focus();
            }
        }
        private async void OrdineCliente_Barcode_Entry_Completed(object sender, EventArgs e)
        {
            if (OrdineCliente_Barcode_Entry.Text.Trim() != "")
            {
                // Set first so the Unfocused handler does not run this method a second time while
                // focus moves away from the barcode field.
                InInserimentoBarcode = true;

                // Alias is the trimmed scan; it is rewritten below by layout cleaning, barcode
                // parsing and article lookup.
                string Alias = OrdineCliente_Barcode_Entry.Text.Trim();

                #region RICEZIONE SPECIFICO CAPRICCIO - EVASIONE RIGA
                // On the CAPRICCIO layout, a scan whose upper-cased text starts with "C" is a
                // package unit code, not an article. After confirmation, every order row carrying
                // that code is closed in one database call, and the normal article flow is
                // skipped.
                if (TipoLayout.ToUpper().Equals("CAPRICCIO"))
                {
                    string ParametroPrefissoBarcodeRigaCaprriccio = "C";
                    string barcodeSparato = OrdineCliente_Barcode_Entry.Text.ToUpper();
                    string stringatOptional = ": saranno evasi tutte le righe con questo UDM Collo (" + barcodeSparato + ") ";

                    if (ParametroPrefissoBarcodeRigaCaprriccio != "" && barcodeSparato.StartsWith(ParametroPrefissoBarcodeRigaCaprriccio))
                    {
                        bool risposta = await DisplayAlert("Attenzione", "Prefisso Barcode come UDM Collo (" + ParametroPrefissoBarcodeRigaCaprriccio + ")" + stringatOptional, "OK", "Annulla");
                        // Cancelling only returns focus to the barcode; nothing is written.
                        if (!risposta)
                        {
                            OrdineCliente_Barcode_Entry.Focus();
                            InInserimentoRecord = false;
                            return;
                        }

                        //Aggiorna riga
                        App.Database.EvadiOrdinePerUDM(OrdineCliente_NOrdine_Entry.Text.Trim(), barcodeSparato, Utente);

                        //aggiorna datagrid
                        AggiornaDataGrid("*");

                        //svuota campi
                        OrdineCliente_Barcode_Entry.Text = "";
                        // All article fields are cleared so the next scan starts from an empty
                        // row.
                        OrdineCliente_Quantita_Entry.Text = "";
                        OrdineCliente_Colli_Entry.Text = "";
                        OrdineCliente_Descrizione_Entry.Text = "";
                        OrdineCliente_Lotto_Entry.Text = "";
                        OrdineCliente_Scadenza_Entry.Text = "";

                        // The loop polls every 50 ms until the entry really has focus, so the flag
                        // below is cleared only after the focus change has happened.
                        OrdineCliente_Barcode_Entry.Focus();
                        while (!OrdineCliente_Barcode_Entry.IsFocused) await Task.Delay(50);

                        InInserimentoRecord = false;
                        return;
                    }
                }

                #endregion

                #region SPECIFICO SOLLETEC - PULISCI BARCODE LOGGATO
                // Scanners on this layout can embed control characters (decimal 29, the GS1 group
                // separator, and 34, the double quote) that break the alias lookup. They are
                // removed only when bEliminaCaratteriSporchiDaBarcodeLotto is on. Any exception
                // here is shown and parsing continues with the alias as it stands.
                try
                {
                    if (TipoLayout.ToUpper().Equals("SOLLETEC")) //SOLLETEC
                    {
                        if (bEliminaCaratteriSporchiDaBarcodeLotto)
                        {
                            int intAsciiDec = 0;

                            intAsciiDec = 29; //ASCII Decimale 29 per SOLLETEC
                            Alias = Alias.Replace(((char)intAsciiDec).ToString(), "");

                            intAsciiDec = 34; //ASCII Decimale per SOLLETEC
                            Alias = Alias.Replace(((char)intAsciiDec).ToString(), "");

                            // Writes the cleaned value back so the field shows what will be looked
                            // up.
                            OrdineCliente_Barcode_Entry.Text = Alias;
                        }
                    }
                }
                catch (Exception ex)
                {
                    string title = "Attenzione [E]";
                    string message = ex.Message;

                    await DisplayAlert(title, message, "OK");
                }
                #endregion
                // If nothing is left after cleaning, parsing and lookup are skipped, but the
                // package and focus steps below still run.
                if (Alias != "")
                {
                    #region BARCODE DA, A
                    if (EvasionePerBarcodeDa)
                    {
                        // Keeps characters BarcodeDa through BarcodeA, counted from 1 and
                        // inclusive. For example, BarcodeDa 3 and BarcodeA 8 on "ABCDEFGHIJ" give
                        // Substring(2, 6) = "CDEFGH". A barcode shorter than BarcodeA, or BarcodeA
                        // not above BarcodeDa, leaves it whole. This step writes only to the
                        // entry, not to Alias.
                        if (BarcodeA <= 0 || Alias.Trim().Length >= BarcodeA)
                        {
                            if (BarcodeDa > 0 && BarcodeA > BarcodeDa)
                            {
                                OrdineCliente_Barcode_Entry.Text = Alias.Substring(BarcodeDa - 1, BarcodeA - BarcodeDa + 1);
                            }
                        }
                    }
                    #endregion

                    string result = "";
                    string quantita = "";
                    string lotto = "";
                    string scadenza = "";


                    // Output strings left empty by the parser leave the matching fields below
                    // unchanged.
                    Supporto.AnalizzaBarcode(Alias, out result, out quantita, out lotto, out scadenza, CodiciAPeso, CodiciGS1_128);

                    // JALLAVEL and BARONE keep a quantity already typed before the scan and
                    // default to 1 only when empty. Every other layout resets the quantity to 1 on
                    // each scan.
                    if (TipoLayout.Equals("JALLAVEL"))
                    {
                        if (OrdineCliente_Quantita_Entry.Text == "")
                        {
                            OrdineCliente_Quantita_Entry.Text = "1";
                        }
                    }
                    else if(TipoLayout.Equals("BARONE"))
                    {
                        if (OrdineCliente_Quantita_Entry.Text == "")
                        {
                            OrdineCliente_Quantita_Entry.Text = "1";
                        }
                    }
                    else
                    {
                        OrdineCliente_Quantita_Entry.Text = "1";
                    }


                    if (result != "") //codice articolo
                    {
                        // Alias becomes the parsed article code from here on, both in the field
                        // and for the lookups below.
                        Alias = OrdineCliente_Barcode_Entry.Text = result;

                        if (quantita != "")
                        {
                            OrdineCliente_Quantita_Entry.Text = quantita;
                        }

                        // Lot and expiry from the barcode are used only when the lot fields are
                        // shown.
                        if (OrdineCliente_Lotti_Grid.IsVisible)
                        {
                            if (lotto != "")
                            {
                                OrdineCliente_Lotto_Entry.Text = lotto;
                            }
                            if(scadenza != "")
                            {
                                OrdineCliente_Scadenza_Entry.Text = scadenza;
                            }
                        }
                    }

                    // The same position window is applied to the possibly parsed Alias. Only the
                    // alias search uses the trimmed value; the code search further down uses the
                    // full Alias.
                    string newstring = Alias;
                    if (BarcodeA <= 0 || Alias.Trim().Length >= BarcodeA)
                    {
                        if (BarcodeDa > 0 && BarcodeA > BarcodeDa)
                        {
                            newstring = Alias.Substring(BarcodeDa - 1, BarcodeA - BarcodeDa + 1);
                        }
                    }

                    #region CERCA CODICE ARTICOLO PER ALIAS

                    ////cerca alias
                    List<ArticoliTable> listArticoli = App.Database.CercaAliasArticoliTable(newstring);

                    if (listArticoli.Count > 0)
                    {

                        // Taken from the first match even when there are several. In that case it
                        // is replaced by the picker's choice below.
                        TagliaArticolo = listArticoli[0].Extra4;
                        //articolo trovato
                        if (listArticoli.Count == 1)
                        {
                            OrdineCliente_Descrizione_Entry.Text = listArticoli[0].Descrizione;
                            CodiceArticolo = listArticoli[0].Codice;
                            CodiceArticoloConLotto = listArticoli[0].ConLotto;

                            // Extra3 holds the image address. When it is present, the description
                            // column narrows to 5:2 to make room for the image button; otherwise
                            // the image column gets zero width.
                            if (listArticoli[0].Extra3.Trim() != "")
                            {
                                OrdineCliente_Descrizione_Grid.ColumnDefinitions[1].Width = new GridLength(5, GridUnitType.Star);
                                OrdineCliente_Descrizione_Grid.ColumnDefinitions[2].Width = new GridLength(2, GridUnitType.Star);
                            }
                            else
                            {
                                OrdineCliente_Descrizione_Grid.ColumnDefinitions[1].Width = new GridLength(8, GridUnitType.Star);
                                OrdineCliente_Descrizione_Grid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                            }

                            OrdineCliente_ApriImmagine_Button.IsVisible = (listArticoli[0].Extra3.Trim() != "");
                            // The image panel starts closed for each new article, even when the
                            // button is shown.
                            OrdineCliente_ImmagineArticolo_Image_Grid.IsVisible = false;

                            URLImmagineArticolo = listArticoli[0].Extra3.Trim();

                            // Extra2 here is expected as "packages*quantity", e.g. "3*12" gives 3
                            // packages and quantity 12. As in Emissione documenti, a part that is
                            // missing (no '*') or not a number stays at 1.
                            if (OrdineCliente_Colli_Entry.IsVisible && listArticoli[0].Extra2.Trim() != "" && listArticoli[0].Extra2.Trim() != "0")
                            {
                                // Extra2 "12" has no '*', so it gives 12 packages, and quantity
                                // stays 1 because index 1 is out of range. "x*4" gives 1 package
                                // and quantity 4.
                                int nColli = 1;
                                int qtaColli = 1;

                                try
                                {
                                    nColli = int.Parse(listArticoli[0].Extra2.Trim().Split('*')[0]);
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    qtaColli = int.Parse(listArticoli[0].Extra2.Trim().Split('*')[1]);
                                }
                                catch (Exception)
                                {
                                }

                                OrdineCliente_Colli_Entry.Text = nColli.ToString();
                                OrdineCliente_Quantita_Entry.Text = qtaColli.ToString();
                            }
                        }
                        else
                        {
                            //mostra pagina selezione
                            //articoli dello stesso ean - da sceglierne uno
                            //riquadro con lista articoli

                            DaSceltaArticolo = true;

                            // Several articles share this alias, so a picker page without
                            // navigation bar or back button is pushed and receives the trimmed
                            // alias.
                            SceltaArticolo SceltaArticolo = new SceltaArticolo();
                            NavigationPage.SetHasNavigationBar(SceltaArticolo, false);
                            NavigationPage.SetHasBackButton(SceltaArticolo, false);

                            SceltaArticolo.Alias = newstring;
                            await ((NavigationPage)App.Current.MainPage).PushAsync(SceltaArticolo);

                            while (((NavigationPage)App.Current.MainPage).CurrentPage == SceltaArticolo || !SceltaArticolo.Chiuso) await Task.Delay(200);

                            OrdineCliente_Descrizione_Entry.Text = SceltaArticolo.Descrizione;
                            CodiceArticolo = SceltaArticolo.CodiceArticolo;
                            TagliaArticolo = SceltaArticolo.TagliaArticolo;
                            CodiceArticoloConLotto = SceltaArticolo.ConLotto;

                            // An empty code from the picker means no article was chosen, so the
                            // scanned text is cleared.
                            if (CodiceArticolo == "")
                            {
                                OrdineCliente_Barcode_Entry.Text = "";
                            }

                            OrdineCliente_Quantita_Entry.Focus();
                            while (!OrdineCliente_Quantita_Entry.IsFocused) await Task.Delay(50);
                        }
                    }
                    else
                    {
                        ////cerca articolo per codice se non trova alias
                        List<ArticoliTable> listArticoliCodice = App.Database.CercaCodiceArticoliTable(Alias);

                        if (listArticoliCodice.Count > 0)
                        {
                            OrdineCliente_Descrizione_Entry.Text = listArticoliCodice[0].Descrizione;
                            CodiceArticolo = listArticoliCodice[0].Codice;
                            TagliaArticolo = ""; //non presente nel caso usi il codice numerico
                            CodiceArticoloConLotto = listArticoliCodice[0].ConLotto;


                            if (listArticoliCodice[0].Extra3.Trim() != "")
                            {
                                OrdineCliente_Descrizione_Grid.ColumnDefinitions[1].Width = new GridLength(5, GridUnitType.Star);
                                OrdineCliente_Descrizione_Grid.ColumnDefinitions[2].Width = new GridLength(2, GridUnitType.Star);
                            }
                            else
                            {
                                OrdineCliente_Descrizione_Grid.ColumnDefinitions[1].Width = new GridLength(8, GridUnitType.Star);
                                OrdineCliente_Descrizione_Grid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                            }

                            OrdineCliente_ApriImmagine_Button.IsVisible = (listArticoliCodice[0].Extra3.Trim() != "");
                            OrdineCliente_ImmagineArticolo_Image_Grid.IsVisible = false;

                            URLImmagineArticolo = listArticoliCodice[0].Extra3.Trim();


                            // In the code-search branch the quantity is the part after '*' of
                            // "packages*quantity", or the whole value when it has no '*'.
                            if (listArticoliCodice[0].Extra2.Trim() != "" && listArticoliCodice[0].Extra2.Trim() != "0")
                            {
                                // Takes the text after the last '*': "3*12" gives 12, and "6" with
                                // no '*' gives 6.
                                OrdineCliente_Quantita_Entry.Text = listArticoliCodice[0].Extra2.Trim().Split('*').Last();
                            }
                        }
                        else
                        {
                            // Nothing matched by alias or code. The article state is cleared, so a
                            // later insert sees an empty article code.
                            OrdineCliente_Descrizione_Entry.Text = "";
                            CodiceArticolo = "";
                            TagliaArticolo = ""; //non presente nel caso usi il codice numerico
                            CodiceArticoloConLotto = false;
                            OrdineCliente_ImmagineArticolo_Image_Grid.IsVisible = false;
                            OrdineCliente_ApriImmagine_Button.IsVisible = false;
                        }
                    }
                    #endregion
                }

                #region CONTROLLO COLLI
                // JALLAVEL leaves packages empty unless already typed; BARONE defaults an empty
                // visible field to 1; other layouts always reset it to 1.
                if (TipoLayout.Equals("JALLAVEL"))
                {
                    // The field is set to empty either when it is hidden or when it was already
                    // empty; a typed value is kept.
                    if (OrdineCliente_Colli_Grid.IsVisible && (!OrdineCliente_Colli_Entry.IsVisible || OrdineCliente_Colli_Entry.Text == ""))
                    {
                        OrdineCliente_Colli_Entry.Text = "";
                    }
                }
                else if(TipoLayout.Equals("BARONE"))
                {
                    if (OrdineCliente_Colli_Grid.IsVisible && OrdineCliente_Colli_Entry.IsVisible && OrdineCliente_Colli_Entry.Text.Trim() == "")
                    {
                        OrdineCliente_Colli_Entry.Text = "1";
                    }
                }
                else
                {
                    if (OrdineCliente_Colli_Entry.IsVisible)
                    {
                        OrdineCliente_Colli_Entry.Text = "1";
                    }
                }
                #endregion

                #region PASSA A QUANTITA
                // In automatic mode focus goes to the first required field: lot for lot-tracked
                // articles, then location. When neither applies, the row is inserted at once with
                // the quantity already filled in.
                if (QuantitaAuto)
                {
                    //lotto se articolo con lotto
                    if (CodiceArticoloConLotto && OrdineCliente_Lotti_Grid.IsVisible)
                    {
                        OrdineCliente_Lotto_Entry.Focus();
                    }
                    else if (OrdineCliente_Ubicazione_Entry.IsVisible)
                    {
                        OrdineCliente_Ubicazione_Entry.Focus();
                    }
                    else //quantita automatica
                    {
                        OrdineCliente_Quantita_Entry.Focus();
                        while (!OrdineCliente_Quantita_Entry.IsFocused) await Task.Delay(50);
                        // Skipped while an insert is already running, so one scan cannot add the
                        // same row twice.
                        if (!InInserimentoRecord)
                            Inserisci();
                    }
                }
                else
                {
                    if (OrdineCliente_Colli_Entry.IsVisible)
                    {
                        // The cursor is placed after the prefilled value so that typing adds to
                        // it.
                        OrdineCliente_Colli_Entry.CursorPosition = OrdineCliente_Colli_Entry.Text.Length;
                        OrdineCliente_Colli_Entry.Focus();

                    }
                    else //inserisce la quantita
                    {
                        OrdineCliente_Quantita_Entry.CursorPosition = OrdineCliente_Quantita_Entry.Text.Length;
                        OrdineCliente_Quantita_Entry.Focus();
                    }
                }
                #endregion
            }
            else
            {
                // An empty or whitespace-only scan keeps focus on the barcode.
                OrdineCliente_Barcode_Entry.Focus();
            }
        }
        /// <summary>
        /// Leaving the barcode field with text in it runs the scan logic, unless a scan or insert
        /// is already in progress. This covers users who tap elsewhere instead of pressing Enter.
        /// </summary>
        private void OrdineCliente_Barcode_Unfocused(object sender, EventArgs e)
        {
            if (!InInserimentoBarcode && !InInserimentoRecord && OrdineCliente_Barcode_Entry.Text.Trim() != "")
            {
                InInserimentoBarcode = true;
                OrdineCliente_Barcode_Entry_Completed(null, null);
            }
        }
        private void OrdineCliente_Barcode_Focused(object sender, EventArgs e)
        {
            // Regaining focus clears the flag, so the next time the field is left it can trigger
            // processing again.
            InInserimentoBarcode = false;
        }
        /// <summary>
        /// Places the cursor at the end of the current value each time the field is entered.
        /// </summary>
        private void OrdineCliente_Quantita_Entry_Focused(object sender, EventArgs e)
        {
            OrdineCliente_Quantita_Entry.CursorPosition = OrdineCliente_Quantita_Entry.Text.Length;
        }
        /// <summary>
        /// The order after quantity is packages, then lot (only for lot-tracked articles with lots
        /// shown), then location, and finally insert. An empty quantity keeps focus on the field.
        /// </summary>
        private void OrdineCliente_Quantita_Entry_Completed(object sender, EventArgs e)
        {
            if (OrdineCliente_Quantita_Entry.Text.Trim() != "")
            {
                if (OrdineCliente_Colli_Entry.IsVisible)
                {
                    OrdineCliente_Colli_Entry.Focus();
                }
                else if (CodiceArticoloConLotto && OrdineCliente_Lotti_Grid.IsVisible)
                {
                    OrdineCliente_Lotto_Entry.Focus();
                }
                else if (OrdineCliente_Ubicazione_Entry.IsVisible)
                {
                    OrdineCliente_Ubicazione_Entry.Focus();
                }
                else if (!InInserimentoRecord)
                {
                    Inserisci();
                }
            }
            else
            {
                OrdineCliente_Quantita_Entry.Focus();
            }
        }

        private void OrdineCliente_Colli_Entry_Focused(object sender, EventArgs e)
        {
            OrdineCliente_Colli_Entry.CursorPosition = OrdineCliente_Colli_Entry.Text.Length;
        }
        /// <summary>
        /// Both pallet and package number fields return to the barcode once they are confirmed.
        /// </summary>
        private void OrdineCliente_NumPallet_Entry_Completed(object sender, EventArgs e)
        {
            OrdineCliente_Barcode_Entry.Focus();
        }
        private void OrdineCliente_NumCollo_Entry_Completed(object sender, EventArgs e)
        {
            OrdineCliente_Barcode_Entry.Focus();
        }
        /// <summary>
        /// Only the first configuration row is read. When it enables pallet naming and the package
        /// number is shown, the package name is cleared for the new pallet.
        /// </summary>
        private void OrdineCliente_NumPallet_Button_Clicked(object sender, EventArgs e)
        {
            List<ConfigurazioneTable> listconfigurazione = App.Database.GetConfigurazioneTable();
            if (listconfigurazione.Count > 0 && listconfigurazione[0].BattezzaPallet)
            {
                if (OrdineCliente_NumCollo_Entry.IsVisible)
                {
                    OrdineCliente_NomeCollo_Entry.Text = "";
                }
            }
        }
        /// <summary>
        /// Moves on to the next package number: "7" becomes "8". Empty or non-numeric text parses
        /// as 0 and so becomes "1".
        /// </summary>
        private void OrdineCliente_NumCollo_Button_Clicked(object sender, EventArgs e)
        {
            OrdineCliente_Barcode_Entry.Focus();
            int num = 0;
            int.TryParse(OrdineCliente_NumCollo_Entry.Text.Trim(), out num);
            OrdineCliente_NumCollo_Entry.Text = (num + 1).ToString();

            List<ConfigurazioneTable> listconfigurazione = App.Database.GetConfigurazioneTable();
            // When package naming is enabled, focus goes to the empty name field instead of the
            // barcode. JALLAVEL also clears the location for the new package.
            if (listconfigurazione.Count > 0 && listconfigurazione[0].BattezzaCollo)
            {
                if (TipoLayout.Equals("JALLAVEL"))
                {
                    OrdineCliente_Ubicazione_Entry.Text = "";
                }
                OrdineCliente_NomeCollo_Entry.Text = "";
                OrdineCliente_NomeCollo_Entry.Focus();
            }
        }

        /// <summary>
        /// An empty package count with no lot or location step left does nothing. During an insert
        /// already running, focus simply returns to the field.
        /// </summary>
        private void OrdineCliente_Colli_Entry_Completed(object sender, EventArgs e)
        {
            if (CodiceArticoloConLotto && OrdineCliente_Lotti_Grid.IsVisible)
            {
                OrdineCliente_Lotto_Entry.Focus();
            }
            else if (OrdineCliente_Ubicazione_Entry.IsVisible)
            {
                OrdineCliente_Ubicazione_Entry.Focus();
            }
            else if (OrdineCliente_Colli_Entry.Text.Trim() != "")
            {
                if (!InInserimentoRecord)
                    Inserisci();
                else
                    OrdineCliente_Colli_Entry.Focus();
            }
        }
        private void OrdineCliente_Lotto_Entry_Completed(object sender, EventArgs e)
        {
            OrdineCliente_Scadenza_Entry.Focus();
        }

        /// <summary>
        /// Expiry ends the lot entry. It inserts only when a quantity exists and no insert is
        /// running; otherwise focus goes back to quantity when an insert is running, and nothing
        /// happens when quantity is empty.
        /// </summary>
        private void OrdineCliente_Scadenza_Entry_Completed(object sender, EventArgs e)
        {
            if (OrdineCliente_Quantita_Entry.Text.Trim() != "")
            {
                if (!InInserimentoRecord)
                    Inserisci();
                else
                    OrdineCliente_Quantita_Entry.Focus();
            }
        }

        /// <summary>
        /// Location is the last step before insert. A missing quantity sends focus back to it
        /// instead.
        /// </summary>
        private void OrdineCliente_Ubicazione_Entry_Completed(object sender, EventArgs e)
        {
            if (OrdineCliente_Quantita_Entry.Text.Trim() != "")
            {
                if (!InInserimentoRecord)
                    Inserisci();
            }
            else
            {
                OrdineCliente_Quantita_Entry.Focus();
            }
        }
        #endregion
    }
}
