/*
 * Code-behind event handlers for a document-entry page. They pick a warehouse, a customer and an
 * address, resolve a scanned barcode to an article, and move focus through the entry fields until
 * a row can be inserted. Each picker pushes a selection page and then polls every 200 ms until
 * that page is no longer current before it reads the page's result properties. A barcode goes
 * through optional cleaning and parsing and is looked up in the local database as an alias and
 * then as an article code. The results are kept in shared fields such as CodiceMexal,
 * CodiceIndirizzo, CodiceArticolo and CodiceArticoloConLotto. Each Completed handler passes focus
 * to the next visible field, and the last one calls Inserisci only while InInserimentoRecord is
 * false.
 */
using Plugin.SimpleAudioPlayer;
using RestSharp;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    public partial class EmissioneDocumenti : ContentPage
    {
        /// <summary>
        /// Opens the warehouse picker seeded with the current CodiceAMagazzino and waits for it to
        /// close. It then copies the chosen name and code back, whatever the user did there, and
        /// moves focus to the document number.
        /// </summary>
        private async void EmissioneDocumenti_AMagazzino_Button_Clicked(object sender, EventArgs e)
        {
            SceltaMagazzino sceltaMagazzino = new SceltaMagazzino();
            NavigationPage.SetHasNavigationBar(sceltaMagazzino, false);
            NavigationPage.SetHasBackButton(sceltaMagazzino, false);
            sceltaMagazzino.CodiceMexal = CodiceAMagazzino;
            await ((NavigationPage)Application.Current.MainPage).PushAsync(sceltaMagazzino);
            // PushAsync returns as soon as the page is shown, so this loop is what keeps the
            // handler from reading the picker's properties before the user leaves it.
            while (((NavigationPage)Application.Current.MainPage).CurrentPage == sceltaMagazzino)
            {
                await Task.Delay(200);
            }
            EmissioneDocumenti_AMagazzino_Entry.Text = sceltaMagazzino.Magazzino;
            CodiceAMagazzino = sceltaMagazzino.CodiceMexal;

            EmissioneDocumenti_Numero_Entry.Focus();
        }
        /// <summary>
        /// Opens the customer picker with the current TipoCodiceMexal and CodiceMexal. After it
        /// closes, the picker's name, price list and code replace the page's own values.
        /// </summary>
        private async void EmissioneDocumenti_Cliente_Button_Clicked(object sender, EventArgs e)
        {
            SceltaAnagrafica sceltaAnagrafica = new SceltaAnagrafica();
            NavigationPage.SetHasNavigationBar(sceltaAnagrafica, false);
            NavigationPage.SetHasBackButton(sceltaAnagrafica, false);
            sceltaAnagrafica.TipoAnagrafica = TipoCodiceMexal;
            sceltaAnagrafica.CodiceMexal = CodiceMexal;
            await ((NavigationPage)Application.Current.MainPage).PushAsync(sceltaAnagrafica);
            while (((NavigationPage)Application.Current.MainPage).CurrentPage == sceltaAnagrafica)
            {
                await Task.Delay(200);
            }
            EmissioneDocumenti_Cliente_Entry.Text = sceltaAnagrafica.Anagrafica;
            EmissioneDocumenti_ClienteListino_Entry.Text = sceltaAnagrafica.Listino;
            CodiceMexal = sceltaAnagrafica.CodiceMexal;
            // CodiceAnagraficaIndirizzo records which customer the current address was chosen for,
            // so a different customer clears the address and its code.
            if (CodiceMexal != CodiceAnagraficaIndirizzo)
            {
                CodiceIndirizzo = "";
                EmissioneDocumenti_Indirizzo_Entry.Text = "";
            }
            // The address button is touched only when the address section is shown: it is enabled
            // when a customer code is present and disabled when the code is empty.
            if (EmissioneDocumenti_Indirizzi.IsVisible)
            {
                if (CodiceMexal != "")
                {
                    EmissioneDocumenti_Indirizzo_Button.IsEnabled = true;
                }
                else
                {
                    EmissioneDocumenti_Indirizzo_Button.IsEnabled = false;
                }
            }

            EmissioneDocumenti_Numero_Entry.Focus();
        }

        /// <summary>
        /// Opens the address picker for the current customer with the current address preselected.
        /// It stores the returned customer code in CodiceAnagraficaIndirizzo so that a later
        /// customer change can tell whether this address still applies.
        /// </summary>
        private async void EmissioneDocumenti_Indirizzo_Button_Clicked(object sender, EventArgs e)
        {
            SceltaIndirizzo sceltaIndirizzo = new SceltaIndirizzo();
            NavigationPage.SetHasNavigationBar(sceltaIndirizzo, false);
            NavigationPage.SetHasBackButton(sceltaIndirizzo, false);
            sceltaIndirizzo.CodiceAnagrafica = CodiceMexal;
            sceltaIndirizzo.Codice = CodiceIndirizzo;
            await ((NavigationPage)Application.Current.MainPage).PushAsync(sceltaIndirizzo);
            while (((NavigationPage)Application.Current.MainPage).CurrentPage == sceltaIndirizzo)
            {
                await Task.Delay(200);
            }
            EmissioneDocumenti_Indirizzo_Entry.Text = sceltaIndirizzo.Indirizzo;
            CodiceAnagraficaIndirizzo = sceltaIndirizzo.CodiceAnagrafica;
            CodiceIndirizzo = sceltaIndirizzo.Codice;

            EmissioneDocumenti_Numero_Entry.Focus();
        }

        /// <summary>
        /// An empty document number keeps focus on the number field. Any other value moves on to
        /// the barcode.
        /// </summary>
        private void EmissioneDocumenti_Numero_Entry_Completed(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_Numero_Entry.Text.Trim() != "")
            {
                EmissioneDocumenti_Barcode_Entry.Focus();
            }
            else
            {
                EmissioneDocumenti_Numero_Entry.Focus();
            }
        }

        private void EmissioneDocumenti_Ordine_Entry_Completed(object sender, EventArgs e)
        {
            EmissioneDocumenti_Barcode_Entry.Focus();
        }

        private void EmissioneDocumenti_DataOrdine_Entry_Completed(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_DataOrdine_Entry.Text.Trim() != "")
            {
                EmissioneDocumenti_Barcode_Entry.Focus();
            }
            else
            {
                EmissioneDocumenti_DataOrdine_Entry.Focus();
            }
        }

        /// <summary>
        /// Resolves a scanned or typed barcode to an article. It fills description, quantity, colli
        /// and lot data, runs the layout-specific checks, and then either focuses the next field or
        /// calls Inserisci when QuantitaAuto is set. An empty barcode only puts focus back on the
        /// barcode field.
        /// </summary>
        private async void EmissioneDocumenti_Barcode_Entry_Completed(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_Barcode_Entry.Text.Trim() != "")
            {
                // Marks the barcode as being processed. EmissioneDocumenti_Barcode_Unfocused runs
                // this handler only while the flag is false, and only
                // EmissioneDocumenti_Barcode_Focused resets it, so moving focus away from here
                // does not process the barcode a second time.
                InInserimentoBarcode = true;

                whitelistCodiciFornitoriUltimiAcquisti = "";

                string Alias = EmissioneDocumenti_Barcode_Entry.Text.Trim();
                try
                {
                    // In the SOLLETEC layout with the cleaning flag on, the characters with codes
                    // 29 and 34 are stripped and the cleaned text is written back to the entry.
                    // Any exception shows an alert, and processing continues with Alias as it
                    // stands.
                    if (TipoLayout.ToUpper().Equals("SOLLETEC") && bEliminaCaratteriSporchiDaBarcodeLotto)
                    {
                        int intAsciiDec = 29;
                        Alias = Alias.Replace(((Char)intAsciiDec).ToString(), "");
                        intAsciiDec = 34;
                        Alias = Alias.Replace(((Char)intAsciiDec).ToString(), "");

                        EmissioneDocumenti_Barcode_Entry.Text = Alias;
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Attenzione [E]", ex.Message, "OK");
                }

                if (Alias != "")
                {
                    string newAlias = "";
                    string TmpQta = "";
                    string TmpLotto = "";
                    string TmpScadenza = "";
                    // Supporto.AnalizzaBarcode receives the weighed-code and GS1-128 settings. A
                    // non-empty newAlias replaces the scanned text, and only then are the parsed
                    // quantity, lot and expiry used. Lot and expiry are applied only when the lot
                    // grid is visible.
                    Supporto.AnalizzaBarcode(Alias, out newAlias, out TmpQta, out TmpLotto, out TmpScadenza, CodiciAPeso, CodiciGS1_128);
                    // The quantity is reset to 1 for every scan, so a value left over from the
                    // previous article never carries over.
                    EmissioneDocumenti_Quantita_Entry.Text = "1";
                    if (newAlias != "")
                    {
                        Alias = EmissioneDocumenti_Barcode_Entry.Text = newAlias;
                        if (TmpQta != "")
                        {
                            EmissioneDocumenti_Quantita_Entry.Text = TmpQta;
                        }
                        if (EmissioneDocumenti_Lotti_Grid.IsVisible)
                        {
                            if (TmpLotto != "")
                            {
                                EmissioneDocumenti_Lotto_Entry.Text = TmpLotto;
                            }
                            if (TmpScadenza != "")
                            {
                                EmissioneDocumenti_Scadenza_Entry.Text = TmpScadenza;
                            }
                        }
                    }

                    // Gestione taglie
                    string Alias2 = Alias;
                    // Takes the 1-based slice from BarcodeDa to BarcodeA as the alias to look up,
                    // but only when both are set with BarcodeA greater than BarcodeDa and the
                    // barcode is long enough. For example, BarcodeDa 3, BarcodeA 8 and
                    // "ABCDEFGHIJ" give Substring(2, 6), which is "CDEFGH". A barcode shorter than
                    // BarcodeA is looked up unchanged.
                    if (BarcodeA <= 0 || Alias.Trim().Length >= BarcodeA) // Se barcode è più corto del parametro A non formatta nulla
                    {
                        if (BarcodeDa > 0 && BarcodeA > BarcodeDa)
                        {
                            Alias2 = Alias.Substring(BarcodeDa - 1, BarcodeA - BarcodeDa + 1);
                        }
                    }

                    // The alias lookup uses the sliced Alias2. The code lookup further down, used
                    // when no alias matches, uses the full Alias.
                    List<ArticoliTable> ArticoliT = App.Database.CercaAliasArticoliTable(Alias2);
                    if (ArticoliT.Count > 0)
                    {
                        // The size is taken from the first match even when there are several. In
                        // that case the article picker's choice overwrites it below.
                        TagliaArticolo = ArticoliT[0].Extra4;
                        if (ArticoliT.Count == 1)
                        {
                            EmissioneDocumenti_Descrizione_Entry.Text = ArticoliT[0].Descrizione;
                            CodiceArticolo = ArticoliT[0].Codice;
                            CodiceArticoloConLotto = ArticoliT[0].ConLotto;
                            whitelistCodiciFornitoriUltimiAcquisti = ArticoliT[0].Extra5;
                            // Extra2 holds a packing in the form "colli*pieces". "6*12" gives 6
                            // colli and 12 pieces. "6" gives 6 colli, and pieces stays 1 because
                            // reading index 1 throws and the exception is swallowed. A part that
                            // does not parse keeps its default of 1.
                            if (ArticoliT[0].Extra2.Trim() != "" && ArticoliT[0].Extra2.Trim() != "0")
                            {
                                int NColli = 1;
                                int NPezzi = 1;
                                try
                                {
                                    NColli = Int32.Parse(ArticoliT[0].Extra2.Trim().Split('*')[0]);
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    NPezzi = Int32.Parse(ArticoliT[0].Extra2.Trim().Split('*')[1]);
                                }
                                catch (Exception)
                                {
                                }
                                EmissioneDocumenti_Colli_Entry.Text = NColli.ToString();
                                EmissioneDocumenti_Quantita_Entry.Text = NPezzi.ToString();
                            }
                        }
                        else
                        {
                            // Several articles share this alias, so the user picks one. The wait
                            // below also requires the picker's Chiuso flag, so the handler does
                            // not resume just because another page came to the front.
                            DaSceltaArticolo = true;
                            SceltaArticolo sceltaArticolo = new SceltaArticolo();
                            NavigationPage.SetHasNavigationBar(sceltaArticolo, false);
                            NavigationPage.SetHasBackButton(sceltaArticolo, false);
                            sceltaArticolo.Alias = Alias2;
                            await ((NavigationPage)Application.Current.MainPage).PushAsync(sceltaArticolo);
                            while (((NavigationPage)Application.Current.MainPage).CurrentPage == sceltaArticolo || !sceltaArticolo.Chiuso)
                            {
                                await Task.Delay(200);
                            }
                            EmissioneDocumenti_Descrizione_Entry.Text = sceltaArticolo.Descrizione;
                            CodiceArticolo = sceltaArticolo.CodiceArticolo;
                            TagliaArticolo = sceltaArticolo.TagliaArticolo;
                            CodiceArticoloConLotto = sceltaArticolo.ConLotto;
                            whitelistCodiciFornitoriUltimiAcquisti = sceltaArticolo.Extra5;

                            // An empty article code from the picker means nothing was chosen, so
                            // the barcode entry is cleared.
                            if (CodiceArticolo == "")
                            {
                                EmissioneDocumenti_Barcode_Entry.Text = "";
                            }

                            // Waits until the quantity field really has focus before the focus
                            // logic further down runs.
                            EmissioneDocumenti_Quantita_Entry.Focus();
                            while (!EmissioneDocumenti_Quantita_Entry.IsFocused)
                                await Task.Delay(50);
                        }
                    }
                    else
                    {
                        List<ArticoliTable> ArticoliT2 = App.Database.CercaCodiceArticoliTable(Alias);
                        if (ArticoliT2.Count > 0)
                        {
                            EmissioneDocumenti_Descrizione_Entry.Text = ArticoliT2[0].Descrizione;
                            CodiceArticolo = ArticoliT2[0].Codice;
                            TagliaArticolo = "";
                            CodiceArticoloConLotto = ArticoliT2[0].ConLotto;
                            whitelistCodiciFornitoriUltimiAcquisti = ArticoliT2[0].Extra5;
                            if (ArticoliT2[0].Extra2.Trim() != "" && ArticoliT2[0].Extra2.Trim() != "0")
                            {
                                // As for the alias, the quantity is the pieces: the part after
                                // '*' in "N*M", or the whole value when it has no '*'.
                                EmissioneDocumenti_Quantita_Entry.Text = ArticoliT2[0].Extra2.Trim().Split('*').Last();
                            }
                        }
                        else
                        {
                            // When neither the alias nor the code matches, all article state is
                            // cleared. The flow still continues, so the colli and focus steps
                            // below run with no article.
                            EmissioneDocumenti_Descrizione_Entry.Text = "";
                            CodiceArticolo = "";
                            TagliaArticolo = "";
                            CodiceArticoloConLotto = false;
                            whitelistCodiciFornitoriUltimiAcquisti = "";
                        }
                    }
                }
                // In the CAPRICCIO layout with document type RF, a supplier must be chosen. If the
                // article lists suppliers in Extra5, the supplier code must also appear as a
                // substring of that list. Either failure shows an alert and returns before any
                // focus change, while the article fields stay filled.
                if (TipoLayout.ToUpper().Equals("CAPRICCIO") && EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "RF")
                {
                    string FornitoreMexal = CodiceMexal;
                    string FornitoreI = EmissioneDocumenti_Cliente_Entry.Text.Trim();
                    if (FornitoreMexal == "")
                    {
                        await DisplayAlert("Attenzione [E]", "Scegliere il Fornitore!", "OK");
                        return;
                    }
                    if (whitelistCodiciFornitoriUltimiAcquisti != "" && !whitelistCodiciFornitoriUltimiAcquisti.Contains(FornitoreMexal))
                    {
                        await DisplayAlert("Attenzione [E]", "Fornitore " + FornitoreMexal + " - " + FornitoreI + " non è quello degli ultimi acquisti [" + whitelistCodiciFornitoriUltimiAcquisti + "]!", "OK");
                        return;
                    }
                }
                // Outside JALLAVEL, a visible colli grid always resets colli to 1, replacing any
                // count taken from Extra2. In JALLAVEL the reset happens only when the colli entry
                // is hidden or empty, so a count from Extra2 survives.
                if (TipoLayout.Equals("JALLAVEL"))
                {
                    if (EmissioneDocumenti_Colli_Grid.IsVisible && (!(EmissioneDocumenti_Colli_Entry.IsVisible && EmissioneDocumenti_Colli_Entry.Text != "")))
                    {
                        EmissioneDocumenti_Colli_Entry.Text = "1";
                    }
                }
                else
                {
                    if (EmissioneDocumenti_Colli_Grid.IsVisible)
                    {
                        EmissioneDocumenti_Colli_Entry.Text = "1";
                    }
                }
                // With QuantitaAuto the row is inserted straight away when there is no lot or
                // location to enter. Otherwise focus goes to the first of those fields, and its
                // Completed handler takes over the chain.
                if (QuantitaAuto)
                {
                    if (CodiceArticoloConLotto && EmissioneDocumenti_Lotti_Grid.IsVisible)
                    {
                        EmissioneDocumenti_Lotto_Entry.Focus();
                    }
                    else if (EmissioneDocumenti_Ubicazione_Grid.IsVisible)
                    {
                        EmissioneDocumenti_Ubicazione_Entry.Focus();
                    }
                    else
                    {
                        EmissioneDocumenti_Quantita_Entry.Focus();
                        while (!EmissioneDocumenti_Quantita_Entry.IsFocused)
                            await Task.Delay(50);
                        // InInserimentoRecord blocks a second insert while one is still running.
                        if (!InInserimentoRecord)
                        {
                            Inserisci();
                        }
                    }
                }
                else
                {
                    if (EmissioneDocumenti_Colli_Grid.IsVisible)
                    {
                        // Without QuantitaAuto, focus goes to colli if it is shown and otherwise
                        // to quantity. The cursor is placed at the end so the user can edit the
                        // prefilled value.
                        EmissioneDocumenti_Colli_Entry.CursorPosition = EmissioneDocumenti_Colli_Entry.Text.Length;
                        EmissioneDocumenti_Colli_Entry.Focus();
                    }
                    else
                    {
                        EmissioneDocumenti_Quantita_Entry.CursorPosition = EmissioneDocumenti_Quantita_Entry.Text.Length;
                        EmissioneDocumenti_Quantita_Entry.Focus();
                    }
                }
            }
            else
            {
                EmissioneDocumenti_Barcode_Entry.Focus();
            }
        }
        /// <summary>
        /// Returns input without the character at the 0-based posizione, so "ABC" with 1 gives
        /// "AC". It throws ArgumentException for null or empty input and
        /// ArgumentOutOfRangeException when posizione is outside 0 to Length - 1.
        /// </summary>
        private string RimuoviCarattereAllaPosizione(string input, int posizione)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException("La stringa non può essere nulla o vuota.", nameof(input));
            }
            if (posizione < 0 || posizione >= input.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(posizione), $"La posizione deve essere tra 0 e {input.Length - 1}.");
            }
            // Usa Remove per eliminare il carattere
            return input.Remove(posizione, 1);
        }

        /// <summary>
        /// Leaving the barcode field with text in it processes the barcode as if Enter had been
        /// pressed. This does not happen while a barcode or record insert is already in progress.
        /// </summary>
        private void EmissioneDocumenti_Barcode_Unfocused(object sender, EventArgs e)
        {
            if (!InInserimentoBarcode && !InInserimentoRecord && EmissioneDocumenti_Barcode_Entry.Text.Trim() != "")
            {
                InInserimentoBarcode = true;
                EmissioneDocumenti_Barcode_Entry_Completed(null, null);
            }
        }

        /// <summary>
        /// Re-arms the unfocus trigger, so every new visit to the barcode field can process its
        /// text once.
        /// </summary>
        private void EmissioneDocumenti_Barcode_Focused(object sender, EventArgs e)
        {
            InInserimentoBarcode = false;
        }

        private void EmissioneDocumenti_Quantita_Entry_Focused(object sender, EventArgs e)
        {
            EmissioneDocumenti_Quantita_Entry.CursorPosition = EmissioneDocumenti_Quantita_Entry.Text.Length;
        }

        /// <summary>
        /// With a non-empty quantity, focus moves to the first visible field in the order colli,
        /// lot (only for lot-managed articles), location. When none is shown, the row is inserted.
        /// An empty quantity keeps focus here.
        /// </summary>
        private void EmissioneDocumenti_Quantita_Entry_Completed(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_Quantita_Entry.Text.Trim() != "")
            {
                if (EmissioneDocumenti_Colli_Grid.IsVisible)
                {
                    EmissioneDocumenti_Colli_Entry.Focus();
                }
                else if (CodiceArticoloConLotto && EmissioneDocumenti_Lotti_Grid.IsVisible)
                {
                    EmissioneDocumenti_Lotto_Entry.Focus();
                }
                else if (EmissioneDocumenti_Ubicazione_Grid.IsVisible)
                {
                    EmissioneDocumenti_Ubicazione_Entry.Focus();
                }
                else
                {
                    if (!InInserimentoRecord)
                    {
                        Inserisci();
                    }
                }
            }
            else
            {
                EmissioneDocumenti_Quantita_Entry.Focus();
            }
        }

        private void EmissioneDocumenti_Colli_Entry_Focused(object sender, EventArgs e)
        {
            EmissioneDocumenti_Colli_Entry.CursorPosition = EmissioneDocumenti_Colli_Entry.Text.Length;
        }

        /// <summary>
        /// Moves to lot or location like the quantity handler. When neither is shown, a non-empty
        /// colli value triggers the insert, or focus stays on colli if an insert is in progress. An
        /// empty colli value leaves focus unchanged.
        /// </summary>
        private void EmissioneDocumenti_Colli_Entry_Completed(object sender, EventArgs e)
        {
            if (CodiceArticoloConLotto && EmissioneDocumenti_Lotti_Grid.IsVisible)
            {
                EmissioneDocumenti_Lotto_Entry.Focus();
            }
            else if (EmissioneDocumenti_Ubicazione_Grid.IsVisible)
            {
                EmissioneDocumenti_Ubicazione_Entry.Focus();
            }
            else
            {
                if (EmissioneDocumenti_Colli_Entry.Text.Trim() != "")
                {
                    if (!InInserimentoRecord)
                    {
                        Inserisci();
                    }
                    else
                    {
                        EmissioneDocumenti_Colli_Entry.Focus();
                    }
                }
            }
        }

        private void EmissioneDocumenti_Lotto_Entry_Completed(object sender, EventArgs e)
        {
            EmissioneDocumenti_Scadenza_Entry.Focus();
        }

        /// <summary>
        /// After the expiry date, the location comes next if shown. Otherwise the row is inserted
        /// when the quantity is non-empty, or focus returns to quantity while an insert is in
        /// progress.
        /// </summary>
        private void EmissioneDocumenti_Scadenza_Entry_Completed(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_Ubicazione_Grid.IsVisible)
            {
                EmissioneDocumenti_Ubicazione_Entry.Focus();
            }
            else
            {
                if (EmissioneDocumenti_Quantita_Entry.Text.Trim() != "")
                {
                    if (!InInserimentoRecord)
                    {
                        Inserisci();
                    }
                    else
                    {
                        EmissioneDocumenti_Quantita_Entry.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// The destination location field, when visible, follows the location. Otherwise this is
        /// the last field, and the same quantity and insert guard as for the expiry date applies.
        /// </summary>
        private void EmissioneDocumenti_Ubicazione_Entry_Completed(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_AUbicazione_Entry.IsVisible)
            {
                EmissioneDocumenti_AUbicazione_Entry.Focus();
            }
            else
            {
                if (EmissioneDocumenti_Quantita_Entry.Text.Trim() != "")
                {
                    if (!InInserimentoRecord)
                    {
                        Inserisci();
                    }
                    else
                    {
                        EmissioneDocumenti_Quantita_Entry.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// End of the chain: a non-empty quantity inserts the row unless an insert is already
        /// running, in which case focus returns to quantity.
        /// </summary>
        private void EmissioneDocumenti_AUbicazione_Entry_Completed(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_Quantita_Entry.Text.Trim() != "")
            {
                if (!InInserimentoRecord)
                {
                    Inserisci();
                }
                else
                {
                    EmissioneDocumenti_Quantita_Entry.Focus();
                }
            }
        }
    }
}
