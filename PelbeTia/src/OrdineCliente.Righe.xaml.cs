/*
 * Records goods picked against a customer order: Inserisci checks the scanned fields, reads the
 * order's open rows, asks before going beyond what is still open, takes the picked amount off
 * those rows, optionally merges it with a matching picked row, inserts the new row and clears the
 * form. The flag InInserimentoRecord is raised for the whole insert and lowered on every exit. The
 * other handlers serve the grid of rows: double-tapping deletes rows or copies an article into the
 * form, colouring marks picked rows, and leaving the order number reloads the grid. Which checks
 * and rules apply depends on page fields set elsewhere, above all TipoLayout and the configuration
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    public partial class OrdineCliente : ContentPage
    {
        /// <summary>
        /// Each check that fails plays Alert.mp3, shows a message translated for TipoLayout, and
        /// often focuses the field at fault before returning. The checks run in order and the first
        /// one that fails stops the insert.
        /// </summary>
        private async void Inserisci()
        {
            string sMessaggio = "";
            string sTitolo = "";
            string sSI = "SI";
            string sAnnulla = "Annulla";

            // Raised before the first await and reset to false before every return below,
            // including each early exit, so it stays true only while an insert is running.
            InInserimentoRecord = true;


            #region "Controllo se il Magazzino è settato in Riga se previsto"

            // A warehouse must be chosen when rows are fulfilled per warehouse; CodiceMagazzino is
            // compared with the empty string, so a null value would not trigger this error.
            if (EvadiPerMagazzinoRiga && CodiceMagazzino == "")
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Magazzino NON è presente";
                // Title and message are translated only after the Italian text is chosen, so the
                // Italian strings act as lookup keys for Supporto.Traduzione.
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");

                InInserimentoRecord = false;

                return;
            }

            #endregion

            #region "Controllo compilazione campi obbligatori"

            // The package unit field is required only while it is shown on screen; a hidden field
            // is never checked.
            if (OrdineCliente_NomeCollo_Entry.IsVisible && OrdineCliente_NomeCollo_Entry.Text.Trim() == "")
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Devi inserire prima UDM Collo";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");
                OrdineCliente_NomeCollo_Entry.Focus();

                InInserimentoRecord = false;

                return;
            }

            if (OrdineCliente_Barcode_Entry.Text.Trim() == "")
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Devi inserire prima un Barcode";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");
                OrdineCliente_Barcode_Entry.Focus();

                InInserimentoRecord = false;

                return;
            }

            if (OrdineCliente_NOrdine_Entry.Text.Trim() == "")
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Devi inserire il numero Ordine";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");
                OrdineCliente_NOrdine_Entry.Focus();

                InInserimentoRecord = false;

                return;
            }

            if (OrdineCliente_DataOrdine_Entry.Text.Trim() == "")
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Devi inserire la data Ordine";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");
                OrdineCliente_DataOrdine_Entry.Focus();

                InInserimentoRecord = false;

                return;
            }

            // The customer is required for every layout except IRD and IRDENG. Focus goes to the
            // customer button, not to the text entry.
            if (OrdineCliente_Cliente_Entry.Text.Trim() == "" && TipoLayout != "IRD" && TipoLayout != "IRDENG")
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Devi inserire il cliente";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");
                OrdineCliente_Cliente_Button.Focus();

                InInserimentoRecord = false;

                return;
            }

            // An empty CodiceArticolo means the barcode did not resolve to an article. IRD layouts
            // only show the error, so Risposta stays false and the insert always stops; other
            // layouts let the user go on with an unknown article.
            if (CodiceArticolo == "")
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                bool Risposta = false;
                if (TipoLayout == "IRD" || TipoLayout == "IRDENG")
                {
                    sTitolo = "Errore";
                    sMessaggio = "Barcode non trovato!";
                    sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                    sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                    await DisplayAlert(sTitolo, sMessaggio, "OK");
                }
                else
                {
                    sTitolo = "Errore";
                    sMessaggio = "Barcode non trovato, vuoi inserirlo lo stesso?";
                    sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                    sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                    sSI = Supporto.Traduzione(TipoLayout, sSI);
                    sAnnulla = Supporto.Traduzione(TipoLayout, sAnnulla);
                    Risposta = await DisplayAlert(
                            sTitolo,
                            sMessaggio,
                            sSI,
                            sAnnulla);
                }

                if (Risposta == false)
                {
                    OrdineCliente_Barcode_Entry.Focus();

                    InInserimentoRecord = false;

                    return;
                }
            }

            // Lot and expiry are required only when the article uses lots and the matching
            // configuration flag (LottiObbligatori or ScadenzeObbligatorie) is set.
            if (CodiceArticoloConLotto && OrdineCliente_Lotto_Entry.Text.Trim() == "" && LottiObbligatori)
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Questo articolo richiede il Lotto";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");
                OrdineCliente_Lotto_Entry.Focus();

                InInserimentoRecord = false;

                return;
            }

            if (CodiceArticoloConLotto && OrdineCliente_Scadenza_Entry.Text.Trim() == "" && ScadenzeObbligatorie)
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Questo articolo richiede la Data Scadenza";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");
                OrdineCliente_Scadenza_Entry.Focus();

                InInserimentoRecord = false;

                return;
            }

            // The location is required only when its entry is visible and UbicazioniObbligatorie
            // is set.
            if (OrdineCliente_Ubicazione_Entry.IsVisible && OrdineCliente_Ubicazione_Entry.Text.Trim() == "" && UbicazioniObbligatorie)
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "L'Ubicazione è obbligatoria";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");
                OrdineCliente_Ubicazione_Entry.Focus();

                InInserimentoRecord = false;

                return;
            }

            float Quantita = 0;
            // Dots are turned into commas before parsing, so "2.5" is read as "2,5". If parsing
            // fails, TryParse leaves Quantita at 0 and the next check rejects it.
            float.TryParse(OrdineCliente_Quantita_Entry.Text.Trim().Replace(".", ","), out Quantita);

            #endregion

            #region "Controllo validità campi da inserire"

            if (Quantita == 0)
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "La Quantità non è valida";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");

                InInserimentoRecord = false;

                return;
            }
            // An empty packages field is allowed and leaves Colli at 0. Text that does not parse,
            // or that parses to exactly 0, is rejected. Unlike the quantity, the text is not
            // changed before parsing.
            float Colli = 0;
            if (
                (OrdineCliente_Colli_Entry.Text.Trim() != "" && float.TryParse(OrdineCliente_Colli_Entry.Text.Trim(), out Colli) == false)
                ||
                (OrdineCliente_Colli_Entry.Text.Trim() != "" && Colli == 0)
               )
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Errore";
                sMessaggio = "Il numero Colli non è valido";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                await DisplayAlert(sTitolo, sMessaggio, "OK");

                InInserimentoRecord = false;

                return;
            }
            // Empty or negative package counts become 1, so Quantita * Colli below is always the
            // total number of units: for example, 6 with packages empty gives 6, and 6 with 2
            // packages gives 12.
            if (Colli < 1)
            {
                Colli = 1;
            }

            #endregion

            #region "Controllo articolo codice e quantità residua da evadere"

            // The open order rows are read with "" in the fourth argument, while the user's picked
            // rows are searched and inserted with "X" there. The query is chosen by priority: per
            // size first, then location for TWOWAY (with or without warehouse), then warehouse
            // with location, and otherwise article code or barcode as EvasionePerCodice decides.
            float QuantitaDaEvad = 0;

            List<MovimentiTable> movDaEvad;
            if (EvasionePerTaglia)
            {
                movDaEvad = App.Database.CercaArticoloTagliaMovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(),
                    "", CodiceArticolo, TagliaArticolo);
            }
            else if (TipoLayout.ToUpper().Equals("TWOWAY") && EvasionePerUbicazione)
            {
                if (EvadiPerMagazzinoRiga)
                {
                    movDaEvad = App.Database.CercaBarcodeArticolo_E_Magazzino_E_Ubicazione_MovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(),
                    "", OrdineCliente_Barcode_Entry.Text.Trim(), CodiceMagazzino, OrdineCliente_Ubicazione_Entry.Text.Trim());
                }
                else
                {
                    movDaEvad = App.Database.CercaBarcodeArticolo_E_Ubicazione_MovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(),
                    "", OrdineCliente_Barcode_Entry.Text.Trim(), OrdineCliente_Ubicazione_Entry.Text.Trim());
                }

            }
            else if (EvadiPerMagazzinoRiga && EvasionePerUbicazione)
            {
                movDaEvad = App.Database.CercaBarcodeArticolo_E_Magazzino_E_Ubicazione_MovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(),
                    "", OrdineCliente_Barcode_Entry.Text.Trim(), CodiceMagazzino, OrdineCliente_Ubicazione_Entry.Text.Trim());
            }
            else
            {
                movDaEvad = (EvasionePerCodice) ? App.Database.CercaCodiceArticoloMovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(),
                    "", CodiceArticolo) : App.Database.CercaBarcodeArticoloMovimentiTable("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(),
                    "", OrdineCliente_Barcode_Entry.Text.Trim());
            }
            if (movDaEvad.Count > 0)
            {
                // For TWOWAY and BARONE, the location check runs only when exactly one open row
                // matches and that row has a location. A typed location that differs from it is
                // compared untrimmed.
                if (TipoLayout.ToUpper().Equals("TWOWAY") || TipoLayout.ToUpper().Equals("BARONE"))
                {
                    if (movDaEvad.Count == 1)
                    {
                        string Ubi = movDaEvad[0].Ubicazione;
                        string UbiInserita = OrdineCliente_Ubicazione_Entry.Text.ToString();
                        if ((UbiInserita != Ubi) && Ubi != "")
                        {
                            // TWOWAY with per-location fulfilment always rejects a different
                            // location and clears the entry. The alert is not awaited, so the
                            // method returns while the message is still on screen.
                            if (TipoLayout.ToUpper().Equals("TWOWAY") && EvasionePerUbicazione)
                            {
                                DisplayAlert("Attenzione", "Ubicazione suggerita (" + Ubi + ") diversa da quella indicata (" + UbiInserita.ToString() + "): operazione annullata", "OK");
                                InInserimentoRecord = false;
                                OrdineCliente_Ubicazione_Entry.Text = "";
                                OrdineCliente_Ubicazione_Entry.Focus();
                                return;
                            }
                            else if (await DisplayAlert(
                            "Conferma",
                            "Ubicazione suggerita (" + Ubi + ") diversa da quella indicata (" + UbiInserita.ToString() + "): sicuro?",
                            "SI",
                            "Annulla") == false)
                            {
                                OrdineCliente_Ubicazione_Entry.Focus();

                                // The short delay lets the focus request be handled before the
                                // cursor and selection are set.
                                await Task.Delay(200);
                                OrdineCliente_Ubicazione_Entry.CursorPosition = 0;
                                OrdineCliente_Ubicazione_Entry.SelectionLength = OrdineCliente_Ubicazione_Entry.Text.Length;

                                InInserimentoRecord = false;

                                return;
                            }
                        }
                    }
                }
                // Adds up the units still open over all matching rows as quantity times packages,
                // with a missing or zero package count treated as 1. For example, rows (5, 2) and
                // (3, "") give 5*2 + 3*1 = 13.
                float QDaE = 0;
                float Coll = 0;
                for (int i = 0; i < movDaEvad.Count; i++)
                {
                    QDaE = 0;
                    float.TryParse(movDaEvad[i].Quantita, out QDaE);
                    Coll = 0;
                    float.TryParse(movDaEvad[i].Colli, out Coll);
                    if (Coll < 1)
                    { Coll = 1; }
                    QuantitaDaEvad += QDaE * Coll;
                }
            }

            // The shortage question is asked only when the order number has at least two
            // characters. With 13 units open and 6 × 3 = 18 picked, the message adds " con questa
            // quantità"; with nothing open it only asks whether to insert anyway.
            if (OrdineCliente_NOrdine_Entry.Text.Trim().Length > 1 && QuantitaDaEvad < Quantita * Colli)
            {
                var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                player.Load("Alert.mp3");
                player.Play();

                sTitolo = "Conferma";
                sMessaggio = "Barcode non trovato da evadere";
                string sConQuantita = " con questa quantità";
                string sDom = ", vuoi inserirlo lo stesso?";
                sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                sSI = Supporto.Traduzione(TipoLayout, sSI);
                sAnnulla = Supporto.Traduzione(TipoLayout, sAnnulla);
                sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                sConQuantita = Supporto.Traduzione(TipoLayout, sConQuantita);
                sDom = Supporto.Traduzione(TipoLayout, sDom);
                sMessaggio += ((QuantitaDaEvad > 0) ? sConQuantita : "") + sDom;


                if (await DisplayAlert(
                        sTitolo,
                        sMessaggio,
                        sSI,
                        sAnnulla) == false)
                {
                    OrdineCliente_Barcode_Entry.Focus();

                    await Task.Delay(200);
                    OrdineCliente_Barcode_Entry.CursorPosition = 0;
                    OrdineCliente_Barcode_Entry.SelectionLength = OrdineCliente_Barcode_Entry.Text.Length;

                    InInserimentoRecord = false;

                    return;
                }
            }

            #endregion

            // The expiry is first passed through Supporto.DataBreve. Any exception there is
            // ignored and the trimmed text is kept, so the DateTime check below is the real test
            // of validity.
            string pScadenza = OrdineCliente_Scadenza_Entry.Text.Trim();
            try
            {
                pScadenza = Supporto.DataBreve(OrdineCliente_Scadenza_Entry.Text.Trim());
            }
            catch
            {
            }

            if (pScadenza != "")
            {
                DateTime dTest;
                if (DateTime.TryParse(pScadenza, out dTest) == false)
                {
                    var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();

                    sTitolo = "Errore";
                    sMessaggio = "La Data Scadenza non è valida";
                    sTitolo = Supporto.Traduzione(TipoLayout, sTitolo);
                    sMessaggio = Supporto.Traduzione(TipoLayout, sMessaggio);
                    await DisplayAlert(sTitolo, sMessaggio, "OK");

                    InInserimentoRecord = false;

                    return;
                }
                else
                {
                    // Only the entry is rewritten as dd/MM/yyyy. The insert below uses pScadenza,
                    // the value after DataBreve.
                    OrdineCliente_Scadenza_Entry.Text = dTest.ToString("dd/MM/yyyy");
                }
            }

            #region "Decremento quanto inserito sulle righe da evadere"

            // Se non ho selezionato una quantità di colli specifica da evadere, 
            // scalo la quantità x il collo inserito
            // altrimenti scalo la quantità per i colli da evadere in ciascuna riga di ordine
            float aEvadere = Quantita * Colli;
            // Uses up aEvadere across the open rows in the order the query returned them, and
            // stops once it reaches zero or below. Rows whose whole amount fits are deleted. Rows
            // with zero or unparseable quantity count as 0, which is below any positive aEvadere,
            // so they are deleted too.
            for (int i = 0; i < movDaEvad.Count && aEvadere > 0; i++)
            {
                float QDaE = 0;
                float.TryParse(movDaEvad[i].Quantita, out QDaE);

                float Coll = 0;
                float.TryParse(movDaEvad[i].Colli, out Coll);
                if (Coll < 1)
                { Coll = 1; }

                float QuantitaResidua = 0;

                // Example with 12 picked: row (5 per pack, 2 packs) = 10 < 12, so its residual is
                // 0 and it is deleted, leaving 2; the next row (3, no packs) = 3 has residual 1.
                if (QDaE * Coll < aEvadere)
                {
                    QuantitaResidua = 0;
                }
                else
                {
                    QuantitaResidua = QDaE * Coll - aEvadere;
                }

                if (QuantitaResidua <= 0)
                {
                    App.Database.EliminaRigaMovimentiTable(movDaEvad[i].ID);
                }
                else
                {
                    // When what is left is a whole number of packs (at least one) and the row had
                    // two or more packs, only the pack count is lowered: (4, 3) minus 4 gives 8 =
                    // 2 × 4, so Colli becomes "2". Otherwise, as with residual 1 of quantity 3,
                    // the quantity is set to the residual and the packs are cleared.
                    if (QuantitaResidua % QDaE == 0 && QuantitaResidua / QDaE >= 1 && Coll >= 2)
                    {
                        movDaEvad[i].Colli = (QuantitaResidua / QDaE).ToString();
                    }
                    else
                    {
                        movDaEvad[i].Quantita = QuantitaResidua.ToString();
                        movDaEvad[i].Colli = "";
                    }
                    App.Database.AggiornaRecordMovimentiTable(movDaEvad[i]);
                }

                // The full row amount is taken off even when the row was only partly used, so
                // aEvadere goes to zero or below and the loop ends; for example 2 - 3 = -1.
                aEvadere = aEvadere - (QDaE * Coll);

            }

            #endregion

            #region "Inserimento nuovo record"

            // Grouping runs only while the packages field is hidden. It looks for an already
            // picked row ("X") with the same barcode, lot, expiry, location and package number.
            // Only the first match is used.
            if (RaggruppaQuantita && !OrdineCliente_Colli_Entry.IsVisible)
            {
                string sMessaggioErrore = "";
                List<MovimentiTable> RigheDaAggiornare = App.Database.CercaBarcodeArticoloMovimentiTablePerRaggruppamento("OC", "*", OrdineCliente_NOrdine_Entry.Text.Trim(),
                    "X", OrdineCliente_Barcode_Entry.Text.Trim(), OrdineCliente_Lotto_Entry.Text.Trim(), pScadenza,
                    OrdineCliente_Ubicazione_Entry.Text.Trim(), OrdineCliente_NumCollo_Entry.Text.Trim(), sMessaggioErrore);
                if (RigheDaAggiornare.Count > 0)
                {
                    float QuantitaEsistente = 0;
                    float.TryParse(RigheDaAggiornare[0].Quantita.Replace

                        (".", ","), out QuantitaEsistente);
                    float ColliEsistenti = 0;
                    float.TryParse(RigheDaAggiornare[0].Colli, out ColliEsistenti);

                    // A matching row with at most one pack is folded in: its quantity is added to
                    // Quantita and the row is deleted, so the insert below writes a single merged
                    // row. Rows with more packs are left as they are and a separate row is added.
                    if (ColliEsistenti <= 1)
                    {
                        Quantita = Quantita + QuantitaEsistente;

                        App.Database.EliminaRigaMovimentiTable(RigheDaAggiornare[0].ID);
                    }
                }
            }

            string Lotto2 = "";
            string Collo2 = "";
            string Magazzino = "";
            // The warehouse is written on the row only for TWOWAY when warehouses are set per row;
            // otherwise it is empty.
            if (TipoLayout.ToUpper().Equals("TWOWAY") && EvadiPerMagazzinoRiga)
            {
                Magazzino = CodiceMagazzino;

            }
            // For TWOWAY, an empty location is filled with UbicazioneDefault before the insert, so
            // the new row carries it.
            if (TipoLayout.ToUpper().Equals("TWOWAY") && UbicazioneDefault.Trim() != "" && OrdineCliente_Ubicazione_Entry.Text.Trim().Equals(""))
            {
                OrdineCliente_Ubicazione_Entry.Text = UbicazioneDefault;
            }
            // The "X" argument marks the row as inserted by the user. The grid colours these rows
            // and lets them be deleted on double tap. Quantita already includes any merged amount,
            // and the package text is stored as typed.
            App.Database.InsertMovimentiTable(
                "OC",
                "OC",
                OrdineCliente_NOrdine_Entry.Text.Trim(),
                OrdineCliente_DataOrdine_Entry.Text.Trim(),
                CodiceMexal,
                "X",
                CodiceArticolo,
                OrdineCliente_Barcode_Entry.Text.Trim(),
                OrdineCliente_Descrizione_Entry.Text.Trim(),
                Quantita.ToString(),
                OrdineCliente_Lotto_Entry.Text.Trim(),
                pScadenza,
                Magazzino,
                "", // Ricevuto d'accompagno
                OrdineCliente_Colli_Entry.Text.Trim(),
                "", // sAuxD1
                Utente,
                "", // sAuxD2
                OrdineCliente_Ubicazione_Entry.Text.Trim(),
                "", // sAuxD3
                OrdineCliente_NumCollo_Entry.Text.Trim(),
                OrdineCliente_NomeCollo_Entry.Text.Trim(),
                TagliaArticolo,
                Lotto2,
                Collo2);

            // The grid is reloaded with "*" after the insert so the new row and the changed open
            // rows are shown.
            AggiornaDataGrid("*");

            OrdineCliente_Barcode_Entry.Text = "";
            OrdineCliente_Quantita_Entry.Text = "";
            OrdineCliente_Colli_Entry.Text = "";
            OrdineCliente_Descrizione_Entry.Text = "";
            OrdineCliente_Lotto_Entry.Text = "";
            OrdineCliente_Scadenza_Entry.Text = "";
            // The ITALIASERVICE layout keeps the last location for the next scan; every other
            // layout clears it with the rest of the form.
            if (!TipoLayout.Equals("ITALIASERVICE"))
            {
                OrdineCliente_Ubicazione_Entry.Text = "";
            }
            OrdineCliente_ImmagineArticolo_Image_Grid.IsVisible = false;
            OrdineCliente_ApriImmagine_Button.IsVisible = false;
            OrdineCliente_Barcode_Entry.Focus();
            // Waits in 50 ms steps until the barcode entry really has focus, and only then plays
            // the confirmation sound and lowers the insert flag. If focus never arrives, the
            // method waits forever.
            while (!OrdineCliente_Barcode_Entry.IsFocused)
            {
                await Task.Delay(50);
            }
            var playerSay = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
            playerSay.Load("Inserito.mp3");
            playerSay.Play();

            InInserimentoRecord = false;

            #endregion

        }

        /// <summary>
        /// Reads CopiaArticoloDaRigaOrdine from the first configuration row on every double tap;
        /// without configuration it stays false. Any exception, such as a failed cast of RowData,
        /// is ignored, and the final focus call is then skipped.
        /// </summary>
        private async void OrdineCliente_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        {
            bool CopiaArticoloDaRigaOrdine = false;
            List<ConfigurazioneTable> Configurazione = App.Database.GetConfigurazioneTable();
            if (Configurazione.Count > 0)
            {
                CopiaArticoloDaRigaOrdine = Configurazione[0].CopiaArticoloDoppioClick;
            }
            try
            {
                int ID;
                // Rows marked "X" were picked by the user. They can be deleted after confirmation,
                // and the grid is then reloaded.
                if (((MovimentiTable)e.RowData).Evaso == "X")
                {
                    ID = ((MovimentiTable)e.RowData).ID;
                    var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    string SI = "SI";
                    string Annulla = "Annulla";
                    string Titolo = "Conferma";
                    string Mess = "Sei sicuro di voler eliminare la riga selezionata?";
                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Mess = Supporto.Traduzione(TipoLayout, Mess);
                    if (await DisplayAlert(
                    Titolo,
                    Mess,
                    SI,
                    Annulla))
                    {
                        App.Database.EliminaRigaMovimentiTable(ID);
                        AggiornaDataGrid("*");
                    }
                }
                else if (CopiaArticoloDaRigaOrdine && !TipoLayout.ToUpper().Equals("TWOWAY"))
                {
                    OrdineCliente_Barcode_Entry.Text = ((MovimentiTable)e.RowData).CodiceArticolo;
                    // BARONE with package and quantity handling also copies packages, quantity and
                    // lot, so the row can be picked again as it stands.
                    if ((TipoLayout.ToUpper().Equals("BARONE")) && Configurazione[0].GestioneColliQuantita)
                    {
                        OrdineCliente_Colli_Entry.Text = ((MovimentiTable)e.RowData).Colli;
                        OrdineCliente_Quantita_Entry.Text = ((MovimentiTable)e.RowData).Quantita;
                        OrdineCliente_Lotto_Entry.Text = ((MovimentiTable)e.RowData).CodiceLotto;
                    }
                }
                else if (TipoLayout.ToUpper().Equals("TWOWAY") && ((MovimentiTable)e.RowData).Evaso != "X")
                {
                    ID = ((MovimentiTable)e.RowData).ID;
                    string Articolo = "[" + ((MovimentiTable)e.RowData).CodiceArticolo.Trim() + "/" + ((MovimentiTable)e.RowData).BarcodeArticolo.Trim() + "] ";
                    var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
                    player.Load("Alert.mp3");
                    player.Play();
                    string SI = "SI";
                    string Annulla = "Annulla";
                    string Titolo = "Conferma";
                    string Mess = Articolo + "Sei sicuro di voler eliminare la riga dalla tua lista?";
                    Titolo = Supporto.Traduzione(TipoLayout, Titolo);
                    Mess = Supporto.Traduzione(TipoLayout, Mess);
                    if (await DisplayAlert(
                    Titolo,
                    Mess,
                    SI,
                    Annulla))
                    {
                        App.Database.EliminaRigaMovimentiTable(ID);
                        AggiornaDataGrid("*");
                    }
                }
                else
                {
                    // Reached for open rows when copying is off and the layout is not TWOWAY.
                    // Order rows stay, and only a translated warning is shown.
                    string Attenzione = "Attenzione";
                    string Mes = "Solo le righe che hai inserito tu si possono cancellare";
                    Attenzione = Supporto.Traduzione(TipoLayout, Attenzione);
                    Mes = Supporto.Traduzione(TipoLayout, Mes);
                    await DisplayAlert(Attenzione, Mes, "OK");
                }
                OrdineCliente_Barcode_Entry.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Leaving the order-number field stores the trimmed number in NumeroOrdine and reloads the
        /// grid, so the rows shown follow the order just typed.
        /// </summary>
        private void OrdineCliente_NOrdine_Entry_Unfocused(object sender, FocusEventArgs e)
        {
            NumeroOrdine = OrdineCliente_NOrdine_Entry.Text.Trim();
            AggiornaDataGrid("*");
        }

        /// <summary>
        /// Picked rows ("X") get a light green background. Handled is set for every row, including
        /// rows with null RowData, which keep their default style.
        /// </summary>
        private void OrdineCliente_DataGrid_QueryRowStyle(object sender, QueryRowStyleEventArgs e)
        {
            if (e.RowData != null && ((MovimentiTable)e.RowData).Evaso == "X")
            {
                e.Style.BackgroundColor = Color.LightGreen;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Opens URLImmagineArticolo with the system launcher. Any failure, such as an empty or
        /// invalid address, is ignored, so nothing is shown to the user.
        /// </summary>
        async private void OrdineCliente_ApriImmagine_Button_Click(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync(URLImmagineArticolo);
            }
            catch
            {
            }
        }

    }
}
