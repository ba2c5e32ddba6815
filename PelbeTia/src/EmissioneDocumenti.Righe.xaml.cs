/*
 * Validates and stores the scanned lines of the document being issued, recomputes its totals, and
 * lets the user delete or view those lines in the grid. Inserisci runs a fixed chain of checks on
 * the entry fields and page state (TipoLayout, warehouse codes, article flags) and stops at the
 * first failure with an alert sound and a translated message. When every check passes, it writes
 * one movement row through App.Database with type "MM" and mark "X", then refreshes the grid. That
 * "X" mark links the handlers: rows carrying it are painted green and are the only ones the
 * double-tap handler will delete. InInserimentoRecord is raised while Inserisci runs and lowered
 * before each return and at its end.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.SimpleAudioPlayer;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace PelbeTia
{
    public partial class EmissioneDocumenti
    {
        /// <summary>
        /// Checks run in a fixed order, and the first failing one decides which message the user
        /// sees and which field gets focus. On success, the method merges with an existing row if
        /// grouping applies, inserts the row, clears the line fields and plays a confirmation
        /// sound.
        /// </summary>
        private async void Inserisci()
        {
            string Titolo = "";
            string Messaggio = "";

            // Raised before the first await and lowered on every return path below, so other code
            // can tell that an insert is in progress.
            InInserimentoRecord = true;
            //Controlli
            if (EmissioneDocumenti_Barcode_Entry.Text.Trim() == "")
            {
                // Each failed check follows the same pattern: play Alert.mp3, pass the Italian
                // title and message through Supporto.Traduzione for the current layout, wait for
                // the alert, move focus to the offending field, lower the flag and return.
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "Devi inserire prima un Barcode";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                EmissioneDocumenti_Barcode_Entry.Focus();
                InInserimentoRecord = false;
                return;
            }

            if (EmissioneDocumenti_Numero_Entry.Text.Trim() == "")
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "Devi inserire il numero documento";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                EmissioneDocumenti_Numero_Entry.Focus();
                InInserimentoRecord = false;
                return;
            }

            if (EmissioneDocumenti_DataOrdine_Entry.Text.Trim() == "")
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "Devi inserire la data documento";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                EmissioneDocumenti_DataOrdine_Entry.Focus();
                InInserimentoRecord = false;
                return;
            }

            DateTime Data;
            // TryParse follows the device's current culture. On success, the field is rewritten as
            // dd/MM/yyyy, so the stored date has one fixed shape whatever the user typed.
            if (!DateTime.TryParse(EmissioneDocumenti_DataOrdine_Entry.Text.Trim(), out Data))
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "Devi inserire la data documento";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                InInserimentoRecord = false;
                return;
            }
            else
                EmissioneDocumenti_DataOrdine_Entry.Text = Data.ToString("dd/MM/yyyy");

            // TWOWAY is matched case-insensitively through ToUpper, while the IRD checks further
            // down compare TipoLayout exactly.
            if (TipoLayout.ToUpper().Equals("TWOWAY"))
            {
                if (CodiceMagazzino == "")
                {
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    Titolo = "Errore";
                    Messaggio = "Il Magazzino di Partenza NON è presente";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");

                    InInserimentoRecord = false;
                    return;
                }

                // A destination warehouse is required only when the document type is BD. Other
                // types may leave it blank.
                if (CodiceAMagazzino == "" && EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "BD")
                {
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    Titolo = "Errore";
                    Messaggio = "Il Magazzino di Destinazione NON è presente (obbligatorio per BD)";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");
                
                    InInserimentoRecord = false;
                    return;
                }

                // Identical source and destination locations are rejected only when both are
                // filled and the warehouse fields also match. Equal locations in different
                // warehouses pass.
                if (EmissioneDocumenti_Ubicazione_Entry.Text.Trim() != "" &&
                    EmissioneDocumenti_AUbicazione_Entry.Text.Trim() != "" &&
                   EmissioneDocumenti_Ubicazione_Entry.Text.Trim() == EmissioneDocumenti_AUbicazione_Entry.Text.Trim() &&
                   EmissioneDocumenti_Magazzino_Entry.Text.Trim() == EmissioneDocumenti_AMagazzino_Entry.Text.Trim())
                {
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    Titolo = "Errore";
                    Messaggio = "'Ubic' e 'A Ubic.' devono essere differenti.";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");
                
                    InInserimentoRecord = false;
                    return;

                }

            }

            if (TipoLayout == "IRD" || TipoLayout == "IRDENG")
            {
                if (CodiceMagazzino == "")
                {
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    Titolo = "Errore";
                    Messaggio = "Il Magazzino di Partenza NON è presente";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");

                    InInserimentoRecord = false;
                    return;
                }

                if (CodiceAMagazzino == "" && EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "BD")
                {
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    Titolo = "Errore";
                    Messaggio = "Devi inserire il Magazzino di Destinazione";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");

                    InInserimentoRecord = false;
                    return;
                }
                // Runs after the two checks above, so for BD both codes are already non-empty
                // here. Only a source equal to the destination is left to reject.
                if (CodiceMagazzino == CodiceAMagazzino && EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "BD")
                {
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    Titolo = "Errore";
                    Messaggio = "NON puoi inserire lo stesso Magazzino";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");
                
                    InInserimentoRecord = false;
                    return;
                }
            }

            // A blank customer/supplier is an error only for the listed document types. Any other
            // type accepts an empty field.
            if (EmissioneDocumenti_Cliente_Entry.Text.Trim() == "")
            {
                if (EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "OC" ||
                    EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "OX" ||
                    EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "BC" ||
                    EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "FT" ||
                    EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "OF" ||
                    EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "BF" ||
                    EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "RF" ||
                    EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "FF")
                {
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();

                    Titolo = "Errore";
                    Messaggio = "Devi inserire il cliente/fornitore";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");


                    EmissioneDocumenti_Cliente_Button.Focus();
                    InInserimentoRecord = false;
                    return;
                }
            }

            if (CodiceArticolo == "")
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                // Stays false on IRD layouts, which only get an OK alert, so those layouts always
                // stop here. Other layouts continue only when the user picks SI in the
                // confirmation.
                bool Risposta = false;
                if (TipoLayout == "IRD" || TipoLayout == "IRDENG")
                {
                    Titolo = "Errore";
                    Messaggio = "Barcode non trovato!";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");
                }
                else
                {
                    Titolo = "Conferma";
                    Messaggio = "Barcode non trovato, vuoi inserirlo lo stesso?";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);
                    string si = "SI";
                    string no = "Annulla";

                    Risposta = await DisplayAlert(Titolo, Messaggio, si, no);
                }
                
                if (!Risposta)
                {
                    EmissioneDocumenti_Barcode_Entry.Focus();
                    InInserimentoRecord = false;
                    return;
                }
            }

            // A lot is demanded only when the scanned article uses lots and the LottiObbligatori
            // setting is on. The expiry check below follows the same rule with
            // ScadenzeObbligatorie.
            if (CodiceArticoloConLotto && EmissioneDocumenti_Lotto_Entry.Text.Trim() == "" && LottiObbligatori)
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "Questo articolo richiede il Lotto";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                EmissioneDocumenti_Lotto_Entry.Focus();
                InInserimentoRecord = false;
                return;
            }
            if (CodiceArticoloConLotto && EmissioneDocumenti_Scadenza_Entry.Text.Trim() == "" && ScadenzeObbligatorie)
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "Questo articolo richiede la Data Scadenza";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                EmissioneDocumenti_Scadenza_Entry.Focus();
                InInserimentoRecord = false;
                return;
            }

            // The location is checked only while its grid row is visible. A hidden location field
            // never blocks the insert, even when UbicazioniObbligatorie is set.
            if (EmissioneDocumenti_Ubicazione_Grid.IsVisible && EmissioneDocumenti_Ubicazione_Entry.Text.Trim() == "" && UbicazioniObbligatorie)
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "L'Ubicazione è obbligatoria";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                EmissioneDocumenti_Ubicazione_Entry.Focus();
                InInserimentoRecord = false;
                return;
            }

            float Quantita = 0;
            // For CAPRICCIO layouts with type IN, the parse result is ignored, so a blank or zero
            // quantity goes through as 0. Every other case needs a parsable, non-zero quantity.
            if (TipoLayout.ToUpper().Trim().Equals("CAPRICCIO") && EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim() == "IN")
            {
                // Dots are turned into commas before parsing. Under a comma-decimal culture, for
                // example, "2.5" becomes "2,5" and parses as 2.5.
                Single.TryParse(EmissioneDocumenti_Quantita_Entry.Text.Trim().Replace(".", ","), out Quantita);
            }
            else if (!Single.TryParse(EmissioneDocumenti_Quantita_Entry.Text.Trim().Replace(".", ","), out Quantita) || Quantita == 0)
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "La Quantità non è valida";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                InInserimentoRecord = false;
                return;
            }

            float Colli = 0;
            // A blank colli field passes. A filled one must parse to a non-zero number: "abc"
            // fails the parse and "0" fails the zero test. No dot-to-comma swap is done here.
            if ((EmissioneDocumenti_Colli_Entry.Text.Trim() != "" && !Single.TryParse(EmissioneDocumenti_Colli_Entry.Text.Trim(), out Colli)) ||
                (EmissioneDocumenti_Colli_Entry.Text.Trim() != "" && Colli == 0))
            {
                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();
                Titolo = "Errore";
                Messaggio = "Il numero Colli non è valido";

                Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                await DisplayAlert(Titolo, Messaggio, "OK");

                InInserimentoRecord = false;
                return;
            }
            if (Colli < 1)
                Colli = 1;

            // Starts from the raw text, so if Supporto.DataBreve throws, the empty catch keeps
            // what the user typed and validation below uses that.
            String Scadenza = EmissioneDocumenti_Scadenza_Entry.Text.Trim();
            try
            {
                Scadenza = Supporto.DataBreve(EmissioneDocumenti_Scadenza_Entry.Text.Trim());
            }
            catch { }


            if (Scadenza != "")
            {
                // Reuses Data, but the document date field has already been rewritten above. The
                // expiry field is reformatted for display, while the stored value stays the
                // Scadenza string.
                if (DateTime.TryParse(Scadenza, out Data))
                {
                    EmissioneDocumenti_Scadenza_Entry.Text = Data.ToString("dd/MM/yyyy");
                }
                else
                {
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    Titolo = "Errore";
                    Messaggio = "La Data Scadenza non è valida";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");

                    InInserimentoRecord = false;
                    return;
                }
            }

            // Grouping applies only when colli are not being entered. It looks for an existing "X"
            // row of this document with the same barcode, lot, expiry and location.
            if (RaggruppaQuantita && !EmissioneDocumenti_Colli_Grid.IsVisible)
            {
                List<MovimentiTable> RigheDaAggiornare = App.Database.CercaBarcodeArticoloMovimentiTablePerRaggruppamento("MM", EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim(), EmissioneDocumenti_Numero_Entry.Text.Trim(), "X", EmissioneDocumenti_Barcode_Entry.Text.Trim(), EmissioneDocumenti_Lotto_Entry.Text.Trim(), Scadenza, EmissioneDocumenti_Ubicazione_Entry.Text.Trim(), "", "");
                if (RigheDaAggiornare.Count > 0)
                {
                    Single Quantita2 = 0;
                    // Stored quantities are text, so they are parsed with the same dot-to-comma
                    // swap. An unparsable Colli2 stays 0, and that row still counts as mergeable.
                    Single.TryParse(RigheDaAggiornare[0].Quantita.Replace(".", ","), out Quantita2);
                    Single Colli2 = 0;
                    Single.TryParse(RigheDaAggiornare[0].Colli, out Colli2);
                    if (Colli2 <= 1)
                    {
                        // Only the first match is used. Example: an existing row holding 3 plus a
                        // new scan of 2 deletes that row, and the insert below writes a single row
                        // of 5.
                        Quantita = Quantita + Quantita2;
                        App.Database.EliminaRigaMovimentiTable(RigheDaAggiornare[0].ID);
                    }
                }

            }

            // Writes type "MM" and mark "X", which the row style and the delete handler rely on.
            // The quantity is written with the current culture's format, and colli come from the
            // raw entry text.
            App.Database.InsertMovimentiTable("MM", EmissioneDocumenti_SiglaDoc_ComboBox.Text.Trim(), EmissioneDocumenti_Numero_Entry.Text.Trim(), EmissioneDocumenti_DataOrdine_Entry.Text.Trim(), CodiceMexal, "X", CodiceArticolo, EmissioneDocumenti_Barcode_Entry.Text.Trim(), EmissioneDocumenti_Descrizione_Entry.Text.Trim(), Quantita.ToString(), EmissioneDocumenti_Lotto_Entry.Text.Trim(), Scadenza, CodiceMagazzino, CodiceAMagazzino, EmissioneDocumenti_Colli_Entry.Text.Trim(), CodiceIndirizzo, Utente, EmissioneDocumenti_Ordine_Entry.Text.Trim(), EmissioneDocumenti_Ubicazione_Entry.Text.Trim(), EmissioneDocumenti_AUbicazione_Entry.Text.Trim(), "", "", TagliaArticolo, "", "");
            // Refreshes the grid before the fields are cleared, so the new row is visible when the
            // next scan starts.
            AggiornaDataGrid();

            // Only the per-line fields are cleared. Document number, date, type, customer and
            // warehouses stay for the next line of the same document.
            EmissioneDocumenti_Barcode_Entry.Text = "";
            EmissioneDocumenti_Quantita_Entry.Text = "";
            EmissioneDocumenti_Colli_Entry.Text = "";
            EmissioneDocumenti_Descrizione_Entry.Text = "";
            EmissioneDocumenti_Lotto_Entry.Text = "";
            EmissioneDocumenti_Scadenza_Entry.Text = "";
            EmissioneDocumenti_Ubicazione_Entry.Text = "";
            EmissioneDocumenti_AUbicazione_Entry.Text = "";

            EmissioneDocumenti_Barcode_Entry.Focus();
            // Polls every 50 ms with no time limit until the barcode field really has focus. The
            // flag stays raised meanwhile, and the success sound plays only afterwards.
            while (!EmissioneDocumenti_Barcode_Entry.IsFocused)
            {
                await Task.Delay(50);
            }
            ISimpleAudioPlayer suono = CrossSimpleAudioPlayer.Current;
            suono.Load("Inserito.mp3");
            suono.Play();
            InInserimentoRecord = false;
        }
        /// <summary>
        /// Totals are recomputed only while the totals field is visible. Both values fall back to 0
        /// whenever the query or parsing fails.
        /// </summary>
        private async void EmissioneDocumenti_RicalcolaTotali_Button_Click(object sender, EventArgs args)
        {
            Single TotaleQta = 0;
            Single TotaleEuro = 0;
            try
            {
                if (EmissioneDocumenti_GrigliaTotali_Entry.IsVisible)
                {
                    try
                    {
                        // Filters on type "MM" and the current document number, with "*" in place
                        // of the document type and the fourth filter, where Inserisci passes the
                        // type and "X".
                        List<TotaliMovimentiTable> TotaliMagazzino = App.Database.CalcolaTotaliGridMovimentiTable("MM", "*", EmissioneDocumenti_Numero_Entry.Text.Trim(), "*");
                        // An empty result throws on index 0, and the inner catch then leaves both
                        // totals at 0.
                        TotaleQta = Single.Parse(TotaliMagazzino[0].Quantita.ToString());
                        TotaleEuro = Single.Parse(TotaliMagazzino[0].Euro.ToString());
                    }
                    catch (Exception) { }
                    EmissioneDocumenti_TotaleQTA_Entry.Text = TotaleQta.ToString();
                    // Replaced at once by the two-decimal format below. With "#.00", 12.5 shows as
                    // 12.50 and 0 shows as .00, using the current culture's separator.
                    EmissioneDocumenti_TotaleEuro_Entry.Text = TotaleEuro.ToString();
                    //Formatto
                    EmissioneDocumenti_TotaleEuro_Entry.Text = string.Format("{0:#.00}", Convert.ToDecimal(TotaleEuro));
                }
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Deletes a row on double tap, but only rows marked "X", and only after the user confirms.
        /// Every failure inside is swallowed by the empty catch.
        /// </summary>
        private async void EmissioneDocumenti_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        {
            //Elimina Riga
            try
            {
                // A tap that carries no MovimentiTable makes this line throw. The catch then ends
                // the handler silently, and no alert or refocus happens.
                if (((MovimentiTable)e.RowData).Evaso == "X")
                {
                    int ID = ((MovimentiTable)e.RowData).ID;
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();

                    string Titolo = "Conferma";
                    string Messaggio = "Sei sicuro di voler eliminare la riga selezionata?";
                    string si = "SI";
                    string no = "Annulla";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);
                    si = Supporto.Traduzione(TipoLayout, si);
                    no = Supporto.Traduzione(TipoLayout, no);

                    // Unlike Inserisci, this confirmation also translates the button labels. The
                    // row is deleted and the grid reloaded only when the user confirms.
                    if (await DisplayAlert(Titolo, Messaggio, si, no))
                    {
                        App.Database.EliminaRigaMovimentiTable(ID);

                        AggiornaDataGrid();
                    }

                }
                else
                {
                    string Titolo = "Attenzione";
                    string Messaggio = "Solo le righe che hai inserito tu si possono cancellare";

                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Messaggio = Supporto.Traduzione(TipoLayout, Messaggio);

                    await DisplayAlert(Titolo, Messaggio, "OK");

                }

                // Focus returns to the barcode field after either branch, so scanning can resume
                // right away.
                EmissioneDocumenti_Barcode_Entry.Focus();
            }
            catch { }
        }
        /// <summary>
        /// Reloads the grid every time the document number field loses focus, even if the number
        /// did not change.
        /// </summary>
        private void EmissioneDocumenti_Numero_Entry_Unfocused(object sender, FocusEventArgs e)
        {
            AggiornaDataGrid();
        }
        /// <summary>
        /// Paints rows marked "X" light green. Other rows keep their default style.
        /// </summary>
        private void EmissioneDocumenti_DataGrid_QueryRowStyle(object sender, QueryRowStyleEventArgs e)
        {
            if (e.RowData != null && ((MovimentiTable)e.RowData).Evaso == "X")
            {
                e.Style.BackgroundColor = Xamarin.Forms.Color.LightGreen;
            }
            
            // Set for every queried row, not only the green ones.
            e.Handled = true;
        }
    }
}
