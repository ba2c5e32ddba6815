using PelbeTia.Classi;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syncfusion.XForms.ComboBox;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RestSharp;
using Newtonsoft.Json.Linq;
using SQLite;
using Syncfusion.SfDataGrid.XForms;
using PelbeTia.Interfaccie;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmissioneDocumenti : ContentPage
    {
        private Label EmissioneDocumenti_Intestazione_Label;
        private Label EmissioneDocumenti_SiglaDoc_Label;
        private SfComboBox EmissioneDocumenti_SiglaDoc_ComboBox;
        private StackLayout EmissioneDocumenti_Magazzini;
        private Button EmissioneDocumenti_Magazzino_Button;
        private Entry EmissioneDocumenti_Magazzino_Entry;
        private Button EmissioneDocumenti_AMagazzino_Button;
        private Entry EmissioneDocumenti_AMagazzino_Entry;
        private StackLayout EmissioneDocumenti_Cliente;
        private Button EmissioneDocumenti_Cliente_Button;
        private Entry EmissioneDocumenti_Cliente_Entry;
        private Label EmissioneDocumenti_ClienteListino_Entry;
        private StackLayout EmissioneDocumenti_Indirizzi;
        private Button EmissioneDocumenti_Indirizzo_Button;
        private Entry EmissioneDocumenti_Indirizzo_Entry;
        private Label EmissioneDocumenti_Numero_Label;
        private Entry EmissioneDocumenti_Numero_Entry;
        private Label EmissioneDocumenti_DataOrdine_Label;
        private Entry EmissioneDocumenti_DataOrdine_Entry;
        private Grid EmissioneDocumenti_Ordine_Grid;
        private Entry EmissioneDocumenti_Ordine_Entry;
        private Entry EmissioneDocumenti_Barcode_Entry;
        private Label EmissioneDocumenti_Quantita_Label;
        private Entry EmissioneDocumenti_Quantita_Entry;
        private Grid EmissioneDocumenti_Colli_Grid;
        private Entry EmissioneDocumenti_Colli_Entry;
        private Grid EmissioneDocumenti_Lotti_Grid;
        private Entry EmissioneDocumenti_Lotto_Entry;
        private Entry EmissioneDocumenti_Scadenza_Entry;
        private Grid EmissioneDocumenti_Ubicazione_Grid;
        private Entry EmissioneDocumenti_Ubicazione_Entry;
        private Label EmissioneDocumenti_AUbicazione_Label;
        private Entry EmissioneDocumenti_AUbicazione_Entry;
        private Entry EmissioneDocumenti_Descrizione_Entry;
        private SfDataGrid EmissioneDocumenti_DataGrid;
        private GridTextColumn EmissioneDocumenti_DataGrid_ColliColumn;
        private GridTextColumn EmissioneDocumenti_DataGrid_LottoColumn;
        private GridTextColumn EmissioneDocumenti_DataGrid_ScadenzaColumn;
        private GridTextColumn EmissioneDocumenti_DataGrid_UbicazioneColumn;
        private GridTextColumn EmissioneDocumenti_DataGrid_AUbicazioneColumn;
        private Grid EmissioneDocumenti_GrigliaTotali_Entry;
        private Entry EmissioneDocumenti_TotaleQTA_Entry;
        private Entry EmissioneDocumenti_TotaleEuro_Entry;
        private Button EmissioneDocumenti_Chiudi_Button;

        /// <summary>
        ///  CARICAMENTO PAGINA
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmissioneDocumenti_Appearing(object sender, EventArgs e)
        {
            try
            {
                Globale.VariabileGlobale_Documenti_Emissione = Globale.g_Documenti;

                /*Ritorno a false al caricamento della maschera di emissione
                * variabile utilizzata per forzare il passaggio da ubicazione a barcode e viceversa                 
                */
                Globale.Documento_UbicazioneForzata = false;
                Globale.Documento_UbicazioneCambioUbicazione = false;
                if (Globale.Magazzini.Where(x => x.CodiceMagazzino == Globale.g_MagazzinoPredefinito).FirstOrDefault().GestioneUbicazione == false ||
                    Globale.g_Documenti.Sigla == "OC")
                {
                    EmissioneDocumenti_Ubicazione_Grid.IsVisible = false;
                    EmissioneDocumenti_AUbicazione_Entry.IsVisible = false;
                    EmissioneDocumenti_AUbicazione_Label.IsVisible = false;
                }
                else
                {
                    EmissioneDocumenti_Ubicazione_Grid.IsVisible = true;
                    EmissioneDocumenti_AUbicazione_Entry.IsVisible = true;
                    EmissioneDocumenti_AUbicazione_Label.IsVisible = true;
                    EmissioneDocumenti_DataGrid_AUbicazioneColumn.IsHidden = true;
                }

                if (Globale.g_AzioneDocumenti == "modifica")
                {
                    Globale.Documento_UbicazioneCambioCliente = false;
                    Globale.Documento_UbicazioneCambioUbicazione = false;
                    EmissioneDocumenti_SiglaDoc_ComboBox.IsEnabled = false;
                    EmissioneDocumenti_Magazzino_Entry.IsEnabled = false;
                    EmissioneDocumenti_Numero_Entry.IsEnabled = false;
                    EmissioneDocumenti_DataOrdine_Entry.IsEnabled = false;
                    EmissioneDocumenti_Ordine_Entry.IsEnabled = false;
                }
             
                //SiglaDocumento
                if (Globale.g_DocumentiList.Count == 0)
                {
                    return;
                }
                EmissioneDocumenti_SiglaDoc_ComboBox.SelectedIndex = 0;
                EmissioneDocumenti_SiglaDoc_ComboBox.Text = Globale.g_DocumentiList[0];
                EmissioneDocumenti_SiglaDoc_ComboBox.IsEditableMode = false;
                if (Globale.g_ParametriUtente.g_SiglaDocumentoPredefinita == true && Globale.g_DocumentiList.Count == 1)
                {
                    EmissioneDocumenti_SiglaDoc_ComboBox.IsEnabled = false;
                }

                //Magazzini  
                EmissioneDocumenti_Magazzino_Entry.Text = Globale.g_MagazzinoPredefinito;
                EmissioneDocumenti_AMagazzino_Entry.Text = Globale.g_MagazzinoPredefinito;

                // Data
                EmissioneDocumenti_DataOrdine_Entry.Text = Globale.g_Documenti.Data.ToShortDateString();

                //Cliente
                if (Globale.g_Documenti.CodiceConto != null)
                {
                    EmissioneDocumenti_Cliente_Entry.Text = Globale.g_Documenti.CodiceConto + " - " + Globale.g_Documenti.RagioneSociale.Trim();
                    EmissioneDocumenti_ClienteListino_Entry.Text = Globale.g_Documenti.ListinoLordo.ToString();
                }
                EmissioneDocumenti_SiglaDoc_ComboBox_ValueChanged(null, null);
                EmissioneDocumenti_DataOrdine_Entry_Completed(EmissioneDocumenti_DataOrdine_Entry, null);


                // Documento-Modifica
                if (Globale.g_AzioneDocumenti == "modifica")
                {
                    EmissioneDocumenti_Magazzino_Entry.Text = Globale.g_Documenti.CodiceDeposito;
                    EmissioneDocumenti_AMagazzino_Entry.Text = Globale.g_Documenti.CodiceDestinazione;

                    EmissioneDocumenti_Cliente_Entry.Text = Globale.g_Documenti.CodiceConto;
                    EmissioneDocumenti_ClienteListino_Entry.Text = Globale.g_Documenti.ListinoLordo.ToString();
                    EmissioneDocumenti_Indirizzo_Entry.Text = Globale.g_Documenti.CodiceDestinazione;

                    DateTime data = new DateTime();
                    data = Convert.ToDateTime(Globale.g_Documenti.Data);
                    EmissioneDocumenti_DataOrdine_Entry.Text = data.Date.ToShortDateString();
                    EmissioneDocumenti_Numero_Entry.Text = Globale.g_Documenti.Numero.ToString();
                    EmissioneDocumenti_Ordine_Entry.Text = Convert.ToString(Globale.g_Documenti.NumeroOrdine);
                    EmissioneDocumenti_TotaleQTA_Entry.Text = Globale.g_Documenti.TotaleQuantita.ToString();
                    EmissioneDocumenti_TotaleEuro_Entry.Text = Globale.g_Documenti.TotaleEuro.ToString();
                    EmissioneDocumenti_DataGrid.ItemsSource = Globale.g_Documenti.ArticoliDocumenti;

                    EmissioneDocumenti_SiglaDoc_ComboBox.IsEnabled = false;
                    EmissioneDocumenti_Cliente_Button.IsEnabled = false;
                    EmissioneDocumenti_Chiudi_Button.IsEnabled = false;
                   
                    if (Globale.g_Documenti.CodiceDeposito == Globale.g_Documenti.CodiceDestinazione)
                    {
                        EmissioneDocumenti_AMagazzino_Button.IsVisible = false;
                        EmissioneDocumenti_Magazzino_Button.IsEnabled = true;
                        EmissioneDocumenti_AMagazzino_Entry.IsVisible = false;
                        EmissioneDocumenti_DataGrid_AUbicazioneColumn.IsHidden = true;
                    }
                    else
                    {
                        EmissioneDocumenti_AMagazzino_Button.IsVisible = true;
                        EmissioneDocumenti_Magazzino_Button.IsEnabled = false;
                        EmissioneDocumenti_AMagazzino_Entry.IsVisible = true;
                        EmissioneDocumenti_DataGrid_AUbicazioneColumn.IsHidden = false;
                    }

                    if(Globale.ModificaMovimento.Riga is ArticoliDocumenti)
                    {
                        EmissioneDocumenti_DataGrid.ItemsSource = null;

                        Globale.ModificaMovimento.Barcode = (Globale.ModificaMovimento.Riga as ArticoliDocumenti).BarcodeArticolo;
                        Globale.ModificaMovimento.DataScad = (Globale.ModificaMovimento.Riga as ArticoliDocumenti).DataLotto;
                        Globale.ModificaMovimento.CodiceLotto = (Globale.ModificaMovimento.Riga as ArticoliDocumenti).CodiceLotto;

                        EmissioneDocumenti_Barcode_Entry.Text = Globale.ModificaMovimento.Barcode;
                        EmissioneDocumenti_Barcode_Entry_Unfocused(null, null);

                        EmissioneDocumenti_Scadenza_Entry.Text = Globale.ModificaMovimento.DataScad.ToShortDateString();
                        EmissioneDocumenti_Lotto_Entry.Text = Globale.ModificaMovimento.CodiceLotto;
                        EmissioneDocumenti_DataGrid_ColliColumn.IsHidden = false;

                        // Reperimento dati Ubicazione
                        string queryUbicazione = "SELECT * FROM Ubicazioni WHERE CodiceDeposito == ? AND Ubicazione == ? and CodiceArticolo == ?";
                        string[] paramsUbicazione = new string[]
                        {
                            Globale.ModificaMovimento.CodiceDeposito,
                            Globale.ModificaMovimento.Ubicazione,
                            Globale.ModificaMovimento.CodiceArticolo
                        };
                        List<Ubicazioni> ubicazione = Utility.Database.checkRecord<Ubicazioni>(queryUbicazione, paramsUbicazione);
                        if (ubicazione.Count > 0)
                        {
                            EmissioneDocumenti_Colli_Entry.Text = ubicazione[0].Colli.ToString();
                        }
                        else
                        {
                            EmissioneDocumenti_Colli_Entry.Text = "0";
                        }

                        EmissioneDocumenti_Quantita_Entry.Text = Globale.ModificaMovimento.Quantita.ToString();
                        Globale.g_Documenti.ArticoliDocumenti.Add(Globale.ModificaMovimento);

                        EmissioneDocumenti_DataGrid.ItemsSource = Globale.g_Documenti.ArticoliDocumenti;
                        EmissioneDocumenti_TotaleQTA_Entry.Text = Globale.g_Documenti.TotaleQuantita.ToString() + ".000";
                        EmissioneDocumenti_TotaleEuro_Entry.Text = Globale.g_Documenti.TotaleEuro.ToString() + ".000";
                    }
                    else if(Globale.ModificaMovimento.Riga is ArticoliTestate)
                    {
                        Globale.ModificaMovimento2 = Globale.ModificaMovimento.Riga as ArticoliTestate;
                        Globale.Documenti_ListinoCliente = Globale.g_Documenti.ListinoLordo;

                        EmissioneDocumenti_Barcode_Entry.Text = Globale.ModificaMovimento.Barcode;
                        EmissioneDocumenti_Barcode_Entry_Unfocused(null, null);
                    }

                    Globale.ModificaMovimento = new ArticoliDocumenti();
                }
            }
            catch (System.Exception ex)
            {
                DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        private void EmissioneDocumenti_Magazzino_Button_Clicked(object sender, EventArgs e)
        {
            EmissioneDocumenti_Magazzino_Entry.Text = Azioni.Magazzini();
            EmissioneDocumenti_AMagazzino_Entry.Text = Azioni.Magazzini();

            if ((EmissioneDocumenti_Magazzino_Entry.Text != null) && (EmissioneDocumenti_Magazzino_Entry.Text != ""))
            {
                Globale.Magazzini = Utility.LetturaMagazzini();
            }
        }

        private void EmissioneDocumenti_AMagazzino_Button_Clicked(object sender, EventArgs eventArgs)
        {
            EmissioneDocumenti_AMagazzino_Entry.Text = Azioni.Magazzini();

            if ((EmissioneDocumenti_AMagazzino_Entry.Text != null) && (EmissioneDocumenti_AMagazzino_Entry.Text != ""))
            {
                Globale.Magazzini = Utility.LetturaMagazzini();
                EmissioneDocumenti_AMagazzino_Entry.Text = Globale.Magazzini[0].CodiceMagazzino;
            }
        }
        /// <summary>
        /// SALA DATI RIGUARDANTI IL CLIENTE
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmissioneDocumenti_Cliente_Button_Clicked(object sender, EventArgs e)
        {
            EmissioneDocumenti_Cliente_Entry.Text = Azioni.Anagrafica_Conti(2);
            if ((EmissioneDocumenti_Cliente_Entry.Text != null) && (EmissioneDocumenti_Cliente_Entry.Text != ""))
            {
                Globale.g_DettaglioCliente = EmissioneDocumenti_Cliente_Entry.Text.Proper(0);
                EmissioneDocumenti_Cliente_Entry.Text = Globale.g_DettaglioCliente.pCodice;

                //Carico valore listino lordo del cliente.
                EmissioneDocumenti_ClienteListino_Entry.Text = Utility.LetturaAnagrafica_Conti_Listino(Globale.g_DettaglioCliente.pCodice);
                Globale.Documenti_ListinoCliente = EmissioneDocumenti_ClienteListino_Entry.Text;

                //Carico indirizzo predefinito ASSOCIATO AL CLIENTE
                if (Globale.g_DettaglioCliente.pIndirizzoPrincipale != "")
                {
                    string[] parameters;
                    string query;

                    if (Globale.g_DettaglioCliente.pIndirizzoPrincipale == "0-Prov. Filiali")
                    {
                        EmissioneDocumenti_Indirizzo_Entry.Text = "0";
                        return;
                    }
                    else
                    {
                        query = "Select * from AnagraficaIndirizzi Where CodiceConto == ? and Indirizzo == ?";
                        parameters = new string[]
                        {
                            Globale.g_DettaglioCliente.pCodice,
                            Globale.g_DettaglioCliente.pIndirizzoPrincipale,
                        };
                    }

                    List<AnagraficaIndirizzi> indirizzo = Utility.Database.checkRecord<AnagraficaIndirizzi>(query, parameters);

                    if (indirizzo.Count > 0)
                    {
                        Globale.g_DettaglioIndirizzoCliente = indirizzo[0];
                        EmissioneDocumenti_Indirizzo_Entry.Text = Globale.g_DettaglioIndirizzoCliente.Indirizzo;
                    }
                    else
                    {
                        EmissioneDocumenti_Indirizzo_Entry.Text = "";
                    }
                }
                else
                {
                    EmissioneDocumenti_Indirizzo_Entry.Text = "0";
                }
            }

            EmissioneDocumenti_Chiudi_Button.IsEnabled = true;
        }
        /// <summary>
        /// SALA I DATI RIGUARDANTI L'INDIRIZZO
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmissioneDocumenti_Indirizzo_Button_Clicked(object sender, EventArgs e)
        {
            EmissioneDocumenti_Indirizzo_Entry.Text = Azioni.Anagrafica_Indirizzi(EmissioneDocumenti_Cliente_Entry.Text, false);
            if ((EmissioneDocumenti_Indirizzo_Entry.Text != null) && (EmissioneDocumenti_Indirizzo_Entry.Text != ""))
            {
                Globale.g_DettaglioIndirizzoCliente = EmissioneDocumenti_Indirizzo_Entry.Text.Proper(1);
                EmissioneDocumenti_Indirizzo_Entry.Text = Globale.g_DettaglioIndirizzoCliente.Indirizzo;
                EmissioneDocumenti_Ordine_Entry.Focus();
            }
        }

        /// <summary>
        /// LETTURA DEL BARCODE ASSOCIATO AL PRODOTTO
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmissioneDocumenti_Barcode_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (EmissioneDocumenti_Indirizzo_Entry.Text == "")
            {
                DisplayAlert("Alert", "Inserire indirizzo associato al cliente ", "OK");
                EmissioneDocumenti_Indirizzo_Entry.Focus();
                return;
            }
        }

        private void EmissioneDocumenti_Barcode_Entry_Completed(object sender, EventArgs e)
        {
            Globale.g_Documento_Inserimento_Barcode = false;
        }

        private void EmissioneDocumenti_Barcode_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (EmissioneDocumenti_Indirizzo_Entry.Text == "")
            {
                DisplayAlert("Alert", "Inserire indirizzo associato al cliente ", "OK");
                EmissioneDocumenti_Indirizzo_Entry.Text = "";
                EmissioneDocumenti_Indirizzo_Entry.Focus();
                return;
            }
            else if (EmissioneDocumenti_Magazzino_Entry.Text == "")
            {
                DisplayAlert("Alert", "Inserire il magazzino di partenza ", "OK");
                EmissioneDocumenti_Barcode_Entry.Text = "";
                EmissioneDocumenti_Magazzino_Entry.Focus();
                return;
            }

            EmissioneDocumenti_Barcode_Entry.IsEnabled = false;
            string Barcode = "";
            string CodiceLotto = "";
            DateTime DataScad = DateTime.Today;
            EmissioneDocumenti_Scadenza_Entry.Text = DateTime.Now.ToShortDateString();

            Int64 newBarcode = 0;
            // A scan containing " - " is read as "lot - expiry": the text before the separator
            // becomes both the lot code and the barcode used for matching, and the text after it
            // is parsed as the expiry date. For "ABC - X", the lot and barcode are "ABC". If the
            // date fails to parse, DataScad is left at DateTime's default value, not today's date.
            if ((!EmissioneDocumenti_Barcode_Entry.Text.Contains(" - ")))
            {
                Barcode = EmissioneDocumenti_Barcode_Entry.Text.Trim();
            }
            else
            {
                CodiceLotto = EmissioneDocumenti_Barcode_Entry.Text.Substring(0, EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ")).Trim();
                Barcode = CodiceLotto;
                // IndexOf(" - ") + 2 skips the space and the dash but leaves the trailing space,
                // which Trim removes before TryParse.
                DateTime.TryParse(EmissioneDocumenti_Barcode_Entry.Text.Substring(EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ") + 2, EmissioneDocumenti_Barcode_Entry.Text.Length - EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ") - 2).Trim(), out DataScad);
                Int64.TryParse(EmissioneDocumenti_Barcode_Entry.Text.Substring(EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ") - 1, EmissioneDocumenti_Barcode_Entry.Text.Length - EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ") + 1), out newBarcode);
            }

            ArticoliDocumenti Articolo = new ArticoliDocumenti();
            // When several rows match, the loop keeps the last one. With no match, Articolo stays
            // a fresh empty ArticoliDocumenti, never null, so later code can read its fields
            // without a null check.
            foreach (ArticoliDocumenti articolo in Globale.g_Documenti.ArticoliDocumenti)
            {
                if (articolo.BarcodeArticolo == Barcode &&      //Variabile Barcode: Estraggo il barcode dell'articolo, tolgo eventuale codice lotto associato e ne creo il Barcode.
                    articolo.CodiceDeposito == EmissioneDocumenti_Magazzino_Entry.Text &&
                    articolo.Ubicazione == EmissioneDocumenti_Ubicazione_Entry.Text &&
                    articolo.CodiceLotto == CodiceLotto &&
                    articolo.DataLotto == DataScad
                    )
                {
                    Articolo = articolo;
                }
            }

            // VecchioArticolo keeps the matched row, or the empty one, so code on other screens
            // can tell which existing row the scan refers to.
            GeneralUtilities.VecchioArticolo = Articolo;
            // This flag is set by a double tap on the grid and is consumed exactly once. It
            // refills the inputs from dataviewArticoli and stops before any forced-location logic
            // runs.
            if (Globale.g_Emissione_DocumentiModifica == true)
            {
                Globale.g_Emissione_DocumentiModifica = false;
                EmissioneDocumenti_Barcode_Entry.Text = Globale.dataviewArticoli["dv_Codice"];
                EmissioneDocumenti_Scadenza_Entry.Text = Globale.dataviewArticoli["dv_Scadenza"];
                EmissioneDocumenti_Lotto_Entry.Text = Globale.dataviewArticoli["dv_Lotto"];
                EmissioneDocumenti_Colli_Entry.Text = Globale.dataviewArticoli["dv_CodiceColli"];
                EmissioneDocumenti_Ubicazione_Entry.Text = Globale.dataviewArticoli["dv_Ubicazione"];
                EmissioneDocumenti_Quantita_Entry.Text = Globale.dataviewArticoli["dv_Qta"];
                return;
            }

            // && binds tighter than ||, so this reads: the expiry differs from today's short date,
            // OR the location is neither empty nor null. Line 377 has just set the expiry to
            // today, so normally only the location half can decide it.
            if (EmissioneDocumenti_Scadenza_Entry.Text != DateTime.Now.ToShortDateString() ||
            EmissioneDocumenti_Ubicazione_Entry.Text != "" && EmissioneDocumenti_Ubicazione_Entry.Text != null)
            {
                // Location is forced only when source and destination are the same warehouse; a
                // transfer between different warehouses never sets the flag here.
                if (Globale.g_Documenti.CodiceDeposito == Globale.g_Documenti.CodiceDestinazione)
                {
                    Globale.Documento_UbicazioneForzata = true;
                }
            }
            else
            {
                // A scan with no location and today's expiry goes straight to the add/remove-row
                // path.
                EmissioneDocumenti_ApriArticolo_AggiungiMovimento();
            }
            EmissioneDocumenti_Barcode_Entry.IsEnabled = true;
        }

        private void EmissioneDocumenti_ApriArticolo_Movimenti()
        {
            // g_WorkaroundBarcode alternates: after the article page is pushed (line 462), the
            // next call only raises g_Documento_Inserimento_Barcode, clears the grid and resets
            // the flag. That makes the following quantity entry be swallowed once by
            // EmissioneDocumenti_Aggiungi.
            if (Globale.g_WorkaroundBarcode == true)
            {
                Globale.g_Documento_Inserimento_Barcode = true;
                EmissioneDocumenti_DataGrid.ItemsSource = null;
                Globale.g_WorkaroundBarcode = false;
                return;
            }

            Globale.g_Documento_Inserimento_Barcode = false;

            //Estrazione dell articolo basato su casistiche: se ce l'ho oppure no.
            ArticoliTestate Articolo = PelbeTia.PageStates.Articoli[Azioni.Articoli(EmissioneDocumenti_Barcode_Entry.Text.Trim())];
            Globale.Documenti_ListinoCliente = EmissioneDocumenti_ClienteListino_Entry.Text.Trim();

            if (Articolo == null)
            {
                Globale.g_Documento_Inserimento_Barcode = false;
                EmissioneDocumenti_Barcode_Entry_Focused(null, null);
                return;
            }

            //ARTICOLO SALA CON IL PRODOTTO SELEZIONATO: entro in emissione ARTICOLI
            PelbeTia.PageStates.ModificaPermessaInEmissione = false;
            Globale.ModificaMovimento2 = Articolo;
            // ** Se non esiste facciamo aprire la maschera di inserimento.
            Navigation.PushAsync(new Articoli());
            Globale.g_WorkaroundBarcode = true;
            return;
        }

        private void EmissioneDocumenti_ApriArticolo_AggiungiMovimento()
        {
            if (EmissioneDocumenti_Barcode_Entry.Text == "" || EmissioneDocumenti_Barcode_Entry.Text == null)
            {
                return;
            }

            string Barcode = "";
            string CodiceLotto = "";
            DateTime DataScad = DateTime.Today;

            EmissioneDocumenti_Scadenza_Entry.Text = DateTime.Now.ToShortDateString();
            Int64 newBarcode = 0;
            // Unlike the Unfocused handler, these substrings are not trimmed. A lot code followed
            // by spaces will therefore not equal a stored CodiceLotto in the match below.
            if ((!EmissioneDocumenti_Barcode_Entry.Text.Contains(" - ")))
            {
                Barcode = EmissioneDocumenti_Barcode_Entry.Text;
            }
            else
            {
                CodiceLotto = EmissioneDocumenti_Barcode_Entry.Text.Substring(0, EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - "));
                Barcode = CodiceLotto;
                DateTime.TryParse(EmissioneDocumenti_Barcode_Entry.Text.Substring(EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ") + 2, EmissioneDocumenti_Barcode_Entry.Text.Length - EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ") - 2), out DataScad);
                Int64.TryParse(EmissioneDocumenti_Barcode_Entry.Text.Substring(EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ") - 1, EmissioneDocumenti_Barcode_Entry.Text.Length - EmissioneDocumenti_Barcode_Entry.Text.IndexOf(" - ")), out newBarcode);
            }

            ArticoliDocumenti Articolo = new ArticoliDocumenti();
            foreach (ArticoliDocumenti articolo in Globale.g_Documenti.ArticoliDocumenti)
            {
                if (articolo.BarcodeArticolo == Barcode &&      //Variabile Barcode: Estraggo il barcode dell'articolo, tolgo eventuale codice lotto associato e ne creo il Barcode.
                    articolo.CodiceDeposito == EmissioneDocumenti_Magazzino_Entry.Text &&
                    articolo.Ubicazione == EmissioneDocumenti_Ubicazione_Entry.Text &&
                    articolo.CodiceLotto == CodiceLotto &&
                    articolo.DataLotto == DataScad
                    )
                {
                    Articolo = articolo;
                }
            }
            GeneralUtilities.VecchioArticolo = Articolo;
            if (Globale.g_Emissione_DocumentiModifica == true)
            {
                Globale.g_Emissione_DocumentiModifica = false;
                EmissioneDocumenti_Barcode_Entry.Text = Globale.dataviewArticoli["dv_Codice"];
                EmissioneDocumenti_Scadenza_Entry.Text = Globale.dataviewArticoli["dv_Scadenza"];
                EmissioneDocumenti_Lotto_Entry.Text = Globale.dataviewArticoli["dv_Lotto"];
                EmissioneDocumenti_Colli_Entry.Text = Globale.dataviewArticoli["dv_CodiceColli"];
                EmissioneDocumenti_Ubicazione_Entry.Text = Globale.dataviewArticoli["dv_Ubicazione"];
                EmissioneDocumenti_Quantita_Entry.Text = Globale.dataviewArticoli["dv_Qta"];
                return;
            }

            // Only in edit mode, with a non-today expiry and a location, does a scan of an
            // existing row take that row out of the document. Its quantity goes back to the lot's
            // stock and the totals are reduced.
            if (Globale.g_AzioneDocumenti == "modifica" &&
                EmissioneDocumenti_Scadenza_Entry.Text != DateTime.Now.ToShortDateString() &&
                EmissioneDocumenti_Ubicazione_Entry.Text != "" && EmissioneDocumenti_Ubicazione_Entry.Text != null)
            {
                EmissioneDocumenti_Barcode_Entry.Text = Articolo.BarcodeArticolo;
                EmissioneDocumenti_Scadenza_Entry.Text = Articolo.DataLotto == null ? "" : Articolo.DataLotto.ToShortDateString();
                EmissioneDocumenti_Lotto_Entry.Text = Articolo.CodiceLotto;
                EmissioneDocumenti_Colli_Entry.Text = Articolo.Colli.ToString();
                EmissioneDocumenti_Ubicazione_Entry.Text = Articolo.Ubicazione;
                EmissioneDocumenti_Quantita_Entry.Text = Articolo.Quantita.ToString();

                List<Ubicazioni> GiacenzeLotto = UbicazioniLettura.LetturaGiacenzaArticolo(Articolo.CodiceDeposito,
                                                                                           Articolo.CodiceArticolo, Articolo.CodiceLotto);
                // The stock list is indexed by the grid's SelectedIndex, so the order of
                // GiacenzeLotto must match the row the user selected.
                GiacenzeLotto[EmissioneDocumenti_DataGrid.SelectedIndex].Quantita += Convert.ToDecimal(Articolo.Quantita);
                UbicazioniLettura.UpdateUbicazioneArticolo(GiacenzeLotto[EmissioneDocumenti_DataGrid.SelectedIndex]);

                // The removal subtracts PrezzoNetto once, while adding a row (line 758) adds
                // PrezzoNetto multiplied by Quantita. The euro total keeps a consistent value only
                // while both sides use the same rule.
                Globale.g_Documenti.TotaleQuantita = Convert.ToDouble(Globale.g_Documenti.TotaleQuantita) - Convert.ToDouble(Articolo.Quantita);
                Globale.g_Documenti.TotaleEuro = Convert.ToDouble(Globale.g_Documenti.TotaleEuro) - Convert.ToDouble(Articolo.PrezzoNetto);

                Globale.g_Documenti.ArticoliDocumenti.Remove(Articolo);
                EmissioneDocumenti_TotaleQTA_Entry.Text = Globale.g_Documenti.TotaleQuantita.ToString() + ".000";
                EmissioneDocumenti_TotaleEuro_Entry.Text = Globale.g_Documenti.TotaleEuro.ToString() + ".000";
                return;
            }

            if (EmissioneDocumenti_Scadenza_Entry.Text != DateTime.Now.ToShortDateString() ||
            EmissioneDocumenti_Ubicazione_Entry.Text != "" && EmissioneDocumenti_Ubicazione_Entry.Text != null)
            {
                if (Globale.g_Documenti.CodiceDeposito == Globale.g_Documenti.CodiceDestinazione)
                {
                    Globale.Documento_UbicazioneForzata = true;
                }
            }
            EmissioneDocumenti_Barcode_Entry.IsEnabled = true;
        }

        /// <summary>
        /// GESTIONE QUANTITA' 
        /// INSERIMENTO QUANITA' DEL PRODOTTO E APERTURA 
        /// MASCHERA PER SELEZIONE ARTICOLO/MOVIMENTO 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmissioneDocumenti_Quantita_Entry_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (EmissioneDocumenti_Magazzino_Entry.Text == "")
            {
                DisplayAlert("Alert", "Inserire il magazzino di partenza ", "OK");
                EmissioneDocumenti_Magazzino_Entry.Focus();
                return;
            }
        }

        private void EmissioneDocumenti_Quantita_Entry_Completed(object sender, EventArgs e)
        {
            if (EmissioneDocumenti_Quantita_Entry.Text == "" || EmissioneDocumenti_Quantita_Entry.Text == null)
            {
                EmissioneDocumenti_Quantita_Entry.Text = "0";
            }

            // Convert.ToInt16 accepts only whole numbers from -32768 to 32767. Decimal or
            // non-numeric text throws here, before any row is built; empty text was turned into
            // "0" just above.
            EmissioneDocumenti_Aggiungi(Convert.ToInt16(EmissioneDocumenti_Quantita_Entry.Text));
        }

        /// <summary>
        /// AGGIUNTA RIGHE AL DOCUMENTO 
        /// </summary>
        private void EmissioneDocumenti_Aggiungi(int quantita)
        {
            // When g_Documento_Inserimento_Barcode is true, this call adds nothing and only clears
            // the flag. That is how the quantity entry following a return from the article page is
            // ignored once.
            if (Globale.g_Documento_Inserimento_Barcode == false)
            {
                if ((EmissioneDocumenti_Barcode_Entry.Text == "") || (EmissioneDocumenti_Barcode_Entry.Text is null))
                {
                    return;
                }

                if ((EmissioneDocumenti_Ubicazione_Entry.Text == "") || (EmissioneDocumenti_Ubicazione_Entry.Text is null))
                {
                    // If location is forced and still empty, the flags are cleared and focus moves
                    // to the location field. The row is added on the next quantity entry, after a
                    // location has been given.
                    if (Globale.Documento_UbicazioneForzata == true)
                    {
                        Globale.Documento_UbicazioneForzata = false;
                        Globale.Documento_UbicazioneCambioUbicazione = false;
                        EmissioneDocumenti_Ubicazione_Entry.Focus();
                        return;
                    }
                }
            }
            else
            {
                Globale.g_Documento_Inserimento_Barcode = false;
                return;
            }

            //Buil dell'articolo
            ArticoliDocumenti Riga = new ArticoliDocumenti();
            Riga.BarcodeArticolo = EmissioneDocumenti_Barcode_Entry.Text;
            Riga.Ubicazione = EmissioneDocumenti_Ubicazione_Entry.Text;
            Riga.Quantita = quantita;

            // The "to" location is taken only while its entry is visible, which is never the case
            // for "OC" or for warehouses without location management.
            if (EmissioneDocumenti_AUbicazione_Entry.IsVisible == true)
            {
                Riga.SottoUbicazione = EmissioneDocumenti_AUbicazione_Entry.Text;
            }
            else
            {
                Riga.SottoUbicazione = "";
            }

            Riga.OrdineNumero = EmissioneDocumenti_Ordine_Entry.Text;
            //Informazioni aggiuntive

            if (string.IsNullOrEmpty(EmissioneDocumenti_Colli_Entry.Text))
            {
                Riga.Colli = 0;
            }
            else
            {
                Riga.Colli = Convert.ToDouble(EmissioneDocumenti_Colli_Entry.Text);
            }

            // Convert.ToDateTime uses the current culture. The expiry text must therefore be in
            // the short-date form this page writes, or empty text throws.
            Riga.DataLotto = Convert.ToDateTime(EmissioneDocumenti_Scadenza_Entry.Text);
            Riga.CodiceLotto = EmissioneDocumenti_Lotto_Entry.Text;
            Riga.CodiceDeposito = EmissioneDocumenti_Magazzino_Entry.Text;
            // The price list label must hold a number. It starts as "0" and is filled with the
            // customer's price list.
            Riga.ListinoLordo = Convert.ToDouble(EmissioneDocumenti_ClienteListino_Entry.Text);

            //Search helper
            string query = "";
            string[] parameter = { };

            /*
             * SE NON GESTITA UBICAZIONE OPPURE IL TIPO E' ORDINE ENTRO IN QUESTO IF 
             * 
             * ALTRIMENTI ENTRO NELL'ELSE
             * */
            if (Globale.Magazzini.Where(x => x.CodiceMagazzino == EmissioneDocumenti_Magazzino_Entry.Text && x.GestioneUbicazione == false).FirstOrDefault() != null ||
                EmissioneDocumenti_SiglaDoc_ComboBox.SelectedItem.ToString() == "OC")
            {
                Riga.Ubicazione = "Magazzino Generico";

                query = "SELECT * FROM Ubicazioni WHERE Ubicazioni.Barcode == ? AND Ubicazioni.CodiceDeposito == ? ";
                parameter = new string[]
                 {
                    EmissioneDocumenti_Barcode_Entry.Text,
                    EmissioneDocumenti_Magazzino_Entry.Text,
                 };

            }
            else
            {
                query = "SELECT * FROM Ubicazioni WHERE Ubicazioni.Barcode == ? AND Ubicazioni.CodiceDeposito == ? AND Ubicazione == ?";
                parameter = new string[]
                 {
                    EmissioneDocumenti_Barcode_Entry.Text,
                    EmissioneDocumenti_Magazzino_Entry.Text,
                    EmissioneDocumenti_Ubicazione_Entry.Text
                 };

            }

            List<Ubicazioni> ArticoloUbicazione_list = Utility.Database.checkRecord<Ubicazioni>(query, parameter);

            // Exactly one stock record supplies article, lot, expiry, location and price. Zero or
            // several records fall back to the article cache and keep the lot and expiry typed on
            // screen.
            if (ArticoloUbicazione_list.Count == 1)
            {
                Riga.CodiceArticolo = ArticoloUbicazione_list[0].CodiceArticolo;
                Riga.CodiceLotto = ArticoloUbicazione_list[0].CodiceLotto;
                Riga.DataLotto = ArticoloUbicazione_list[0].DataLotto;
                Riga.CodiceDeposito = ArticoloUbicazione_list[0].CodiceDeposito;
                Riga.Ubicazione = ArticoloUbicazione_list[0].Ubicazione;
                Riga.PrezzoNetto = ArticoloUbicazione_list[0].PrezzoNetto;
                Riga.AliquotaIVA = ArticoloUbicazione_list[0].AliquotaIVA;
                Riga.UnitaMisura1 = ArticoloUbicazione_list[0].UV;
            }
            else
            {
                // The cache fallback takes the first article with this barcode. If no article has
                // it, indexing [0] throws.
                var articoli_list = PelbeTia.PageStates.Articoli.Values.Where(x => x.Barcode == Riga.BarcodeArticolo).ToList();
                Riga.CodiceArticolo = articoli_list[0].Codice;
                Riga.PrezzoNetto = articoli_list[0].PrezzoNetto;
                Riga.AliquotaIVA = articoli_list[0].AliquotaIVA;
                Riga.UnitaMisura1 = articoli_list[0].UM;
            }

            //Init check to merge
            ArticoliDocumenti Articolo = new ArticoliDocumenti();

            //TEST CHE GLI ARTICOLI ESISTANO IN DATAGRID
            int ArticoliAllInterno = 0;
            // In "AscoltoDati" mode, rows live in PageStates.DocumentiArticoli and not in
            // g_Documenti.ArticoliDocumenti. Both the duplicate test and the insert go to that
            // dictionary.
            if ((!System.Object.ReferenceEquals(Globale.Sessione.Documenti_Testata, null)) && Globale.Sessione.Documenti_Testata.Type == "AscoltoDati")
            {
                foreach (KeyValuePair<string, ArticoliDocumenti> articolo in PelbeTia.PageStates.DocumentiArticoli)
                {
                    if (articolo.Value.CodiceArticolo == Riga.CodiceArticolo &&
                        articolo.Value.CodiceDeposito == Riga.CodiceDeposito &&
                        articolo.Value.Ubicazione == Riga.Ubicazione && articolo.Value.CodiceLotto == Riga.CodiceLotto)
                    {
                        Articolo = articolo.Value;
                        // A row counts as the same line when article, warehouse, location and lot
                        // all match. The expiry is not part of this key.
                        ArticoliAllInterno = ArticoliAllInterno + 1;
                    }
                }
            }
            else
            {
                foreach (ArticoliDocumenti articolo in Globale.g_Documenti.ArticoliDocumenti)
                {
                    if (articolo.CodiceArticolo == Riga.CodiceArticolo &&
                        articolo.CodiceDeposito == Riga.CodiceDeposito &&
                        articolo.Ubicazione == Riga.Ubicazione && articolo.CodiceLotto == Riga.CodiceLotto)
                    {
                        Articolo = articolo;
                        ArticoliAllInterno = ArticoliAllInterno + 1;
                    }
                }
            }

            //SE NON CI SONO ARTICOLI:
            if (ArticoliAllInterno == 0)
            {
                //Rimozione quantita (Metto 0 nel caso non ci siano, scalando sugli ascolti)
                if (Globale.Documento_UbicazioneForzata == true)
                {
                    // Under a forced location a new line is inserted with quantity 0, so the line
                    // exists but no stock is taken yet.
                    Riga.Quantita = 0;
                }

                if (Globale.g_Documenti.TotaleQuantita == null)
                {
                    Globale.g_Documenti.TotaleQuantita = 0.0;
                }

                if (Globale.g_Documenti.TotaleEuro == null)
                {
                    Globale.g_Documenti.TotaleEuro = 0.0;
                }

                //DECIDO SE INSERIRE L'ARTICOLO IN GRIGLIA, OPPURE ASCOLTO
                if ((!System.Object.ReferenceEquals(Globale.Sessione.Documenti_Testata, null)) && Globale.Sessione.Documenti_Testata.Type == "AscoltoDati")
                {
                    // The dictionary key is the plain concatenation of article, warehouse,
                    // location and lot. For "A1", "M1", "U1", "L1" it is "A1M1U1L1", so different
                    // splits of the same characters give the same key.
                    PelbeTia.PageStates.DocumentiArticoli[Riga.CodiceArticolo + Riga.CodiceDeposito + Riga.Ubicazione + Riga.CodiceLotto] = Riga;
                }
                else
                {
                    Globale.g_Documenti.ArticoliDocumenti.Add(Riga);

                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // number. A running total of 2.5 plus 1 gives 3, whereas the merge branch
                    // (line 786) keeps decimals.
                    Globale.g_Documenti.TotaleQuantita = Convert.ToInt32(Globale.g_Documenti.TotaleQuantita) + Convert.ToInt32(Riga.Quantita);
                    // The euro total grows by unit net price times quantity. For 4 pieces at 2.5,
                    // that adds 10.
                    Globale.g_Documenti.TotaleEuro = Convert.ToDouble(Globale.g_Documenti.TotaleEuro) + Convert.ToDouble(Riga.PrezzoNetto * Riga.Quantita);

                    EmissioneDocumenti_TotaleQTA_Entry.Text = Globale.g_Documenti.TotaleQuantita.ToString() + ".000";
                    EmissioneDocumenti_TotaleEuro_Entry.Text = Globale.g_Documenti.TotaleEuro.ToString() + ".000";
                }
            }
            else
            {
                //Aggiorno la quantità della riga esistente
                int index = Globale.g_Documenti.ArticoliDocumenti.IndexOf(Articolo);
                if ((!System.Object.ReferenceEquals(Globale.Sessione.Documenti_Testata, null)) && Globale.Sessione.Documenti_Testata.Type == "AscoltoDati")
                {
                    // In "AscoltoDati" mode a repeated scan stores the existing row again under
                    // its key and does not add the new quantity to it.
                    PelbeTia.PageStates.DocumentiArticoli[Riga.CodiceArticolo + Riga.CodiceDeposito + Riga.Ubicazione + Riga.CodiceLotto] = Articolo;
                }
                else
                {
                    // Merging adds the new quantity to the existing row. Scanning the same
                    // article, warehouse, location and lot twice with 3 and 2 leaves one row of 5.
                    Globale.g_Documenti.ArticoliDocumenti[index].Quantita = Globale.g_Documenti.ArticoliDocumenti[index].Quantita + Riga.Quantita;

                    if (Globale.g_Documenti.TotaleQuantita == null)
                    {
                        Globale.g_Documenti.TotaleQuantita = 0.0;
                    }

                    if (Globale.g_Documenti.TotaleEuro == null)
                    {
                        Globale.g_Documenti.TotaleEuro = 0.0;
                    }

                    Globale.g_Documenti.TotaleQuantita = Convert.ToDouble(Globale.g_Documenti.TotaleQuantita) + Convert.ToDouble(Riga.Quantita);
                    Globale.g_Documenti.TotaleEuro = Convert.ToDouble(Globale.g_Documenti.TotaleEuro) + Convert.ToDouble(Riga.PrezzoNetto * Riga.Quantita);
                    EmissioneDocumenti_TotaleQTA_Entry.Text = Globale.g_Documenti.TotaleQuantita.ToString() + ".000";
                    EmissioneDocumenti_TotaleEuro_Entry.Text = Globale.g_Documenti.TotaleEuro.ToString() + ".000";
                }
            }

            Globale.ArticoloDaControllare = false;

            //PULISCO LE TEXTBOX
            Globale.g_Emissione_Modifica = false;
            // The inputs are cleared before the grid is rebuilt. So the ModificaRiga call below
            // receives the already emptied location, lot and barcode.
            EmissioneDocumenti_Barcode_Entry.Text = "";
            // The expiry field is reset to today's date and not to empty, because the
            // forced-location tests compare it with today's short date.
            EmissioneDocumenti_Scadenza_Entry.Text = DateTime.Now.ToShortDateString();
            EmissioneDocumenti_Lotto_Entry.Text = "";
            EmissioneDocumenti_Colli_Entry.Text = "";
            EmissioneDocumenti_Ubicazione_Entry.Text = "";
            EmissioneDocumenti_Quantita_Entry.Text = "";
            Globale.Documento_UbicazioneForzata = false;

            if (EmissioneDocumenti_AUbicazione_Entry.IsVisible == true)
            {
                EmissioneDocumenti_AUbicazione_Entry.Text = "";
            }

            //IF PER CREARSI LA GRIGLIA
            if ((!System.Object.ReferenceEquals(Globale.Sessione.Documenti_Testata, null)) && Globale.Sessione.Documenti_Testata.Type == "AscoltoDati")
            {
                // The extra handling runs only when the row count is exactly 9, not when it
                // reaches or passes 9.
                if (PelbeTia.PageStates.DocumentiArticoli.Count == 9)
                {
                    var Resp = GeneralUtilities.ModificaRiga(EmissioneDocumenti_Ubicazione_Entry.Text.Trim(),
                                                             EmissioneDocumenti_Lotto_Entry.Text.Trim(),
                                                             this.EmissioneDocumenti_Barcode_Entry.Text.Trim());
                }
                EmissioneDocumenti_DataGrid.ItemsSource = PelbeTia.PageStates.DocumentiArticoli.Values.ToList();
            }
            else
            {
                if (Globale.g_Documenti.ArticoliDocumenti.Count == 9)
                {
                    EmissioneDocumenti_Barcode_Entry_Focused(null, null);
                }

                EmissioneDocumenti_DataGrid.ItemsSource = Globale.g_Documenti.ArticoliDocumenti;
                EmissioneDocumenti_TotaleQTA_Entry.Text = Globale.g_Documenti.TotaleQuantita.ToString() + ".000";
                EmissioneDocumenti_TotaleEuro_Entry.Text = Globale.g_Documenti.TotaleEuro.ToString() + ".000";
                // Reassigning ItemsSource and the column sizer makes the grid show the changed
                // collection and widen its last column.
                EmissioneDocumenti_DataGrid.ColumnSizer = ColumnSizer.LastColumnFill;
            }

            EmissioneDocumenti_Barcode_Entry.Focus();
        }

        /// <summary>
        /// GESTIONE 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmissioneDocumenti_Numero_Entry_Completed(object sender, EventArgs e)
        {
            // A missing or zero stored number is replaced with 1. Only otherwise is the typed
            // number used, and non-numeric text throws in Convert.ToInt32.
            if (Globale.g_Documenti.Numero.HasValue == false || Globale.g_Documenti.Numero.Value == 0)
            {
                Globale.g_Documenti.Numero = 1;
            }
            else
            {
                int codice = Convert.ToInt32(EmissioneDocumenti_Numero_Entry.Text);
                Globale.g_Documenti.Numero = codice;
            }
        }
        private void EmissioneDocumenti_DataOrdine_Entry_Completed(object sender, EventArgs e)
        {
            DateTime data = new DateTime();

            // If the date text does not parse, data stays at DateTime's default value and that
            // value is still used in the query below.
            if (DateTime.TryParse(EmissioneDocumenti_DataOrdine_Entry.Text, out data) == true)
            {
                Globale.g_Documenti.Data = data;
            }

            //Numerazione progressiva per sigla E DATA
            //Grant numero
            string query = "SELECT * FROM Documenti WHERE ((Documenti.Sigla == ?) AND (Documenti.Data == ?)) ORDER BY Documenti.Numero DESC;";
            // The date is passed as data.ToString(), so it matches only if stored dates were
            // written in the same text form and culture.
            string[] param = { EmissioneDocumenti_SiglaDoc_ComboBox.SelectedValue.ToString(), data.ToString() };
            IEnumerable<Documenti> result = Utility.Database.checkRecord<Documenti>(query, param);
            if (result.Count() > 0)
            {
                List<Documenti> Docs = result.ToList();
                int oldNum;
                try
                {
                    // The cast throws when Numero is null, and numbering then restarts from 1.
                    oldNum = (int)Docs[0].Numero;
                }
                catch (System.Exception)
                {
                    oldNum = 0;
                }

                var newNum = oldNum + 1;
                EmissioneDocumenti_Numero_Entry.Text = newNum.ToString();
                Globale.g_Documenti.Numero = newNum;
            }
            else
            {
                EmissioneDocumenti_Numero_Entry.Text = "1";
                Globale.g_Documenti.Numero = 1;
            }

            if (Globale.g_DettaglioCliente != null)
            {
                if (Globale.g_DettaglioCliente.pIndirizzoPrincipale != "")
                {
                    string[] parameters;
                    string query1;

                    // "0-Prov. Filiali" as the main address sets the address to "0" and ends the
                    // handler without an address query.
                    if (Globale.g_DettaglioCliente.pIndirizzoPrincipale == "0-Prov. Filiali")
                    {
                        EmissioneDocumenti_Indirizzo_Entry.Text = "0";
                        return;
                    }
                    else
                    {
                        query1 = "Select * from AnagraficaIndirizzi Where CodiceConto == ? and Indirizzo == ?";
                        parameters = new string[]
                        {
                            Globale.g_DettaglioCliente.pCodice,
                            Globale.g_DettaglioCliente.pIndirizzoPrincipale,
                        };
                    }

                    List<AnagraficaIndirizzi> indirizzo = Utility.Database.checkRecord<AnagraficaIndirizzi>(query1, parameters);

                    if (indirizzo.Count > 0)
                    {
                        Globale.g_DettaglioIndirizzoCliente = indirizzo[0];
                        EmissioneDocumenti_Indirizzo_Entry.Text = Globale.g_DettaglioIndirizzoCliente.Indirizzo;
                        EmissioneDocumenti_Ordine_Entry.Focus();
                    }
                    else
                    {
                        EmissioneDocumenti_Indirizzo_Entry.Text = "";
                    }
                }
                else
                {
                    EmissioneDocumenti_Indirizzo_Entry.Text = "0";
                }
            }
        }
        private void EmissioneDocumenti_SiglaDoc_ComboBox_ValueChanged(object sender, Syncfusion.XForms.ComboBox.ValueChangedEventArgs e)
        {
            if (EmissioneDocumenti_SiglaDoc_ComboBox.SelectedIndex == -1)
            {
                return;
            }

            // A null sender means the call comes from page loading. The grid then keeps rows
            // already shown, and only a real change of type clears it.
            if (sender != null)
            {
                EmissioneDocumenti_DataGrid.ItemsSource = null;
            }
            
            // "OC" hides every location input and column and disables address choice, matching the
            // fixed location used when rows are added for that type.
            if (EmissioneDocumenti_SiglaDoc_ComboBox.SelectedItem.ToString() == "OC")
            {
                EmissioneDocumenti_Ubicazione_Grid.IsVisible = false;
                EmissioneDocumenti_AUbicazione_Entry.IsVisible = false;
                EmissioneDocumenti_AUbicazione_Label.IsVisible = false;
                EmissioneDocumenti_DataGrid_UbicazioneColumn.IsHidden = true;
                EmissioneDocumenti_DataGrid_AUbicazioneColumn.IsHidden = true;
                EmissioneDocumenti_Indirizzo_Button.IsEnabled = false;
            }
            else
            {
                EmissioneDocumenti_Ubicazione_Grid.IsVisible = true;
                EmissioneDocumenti_AUbicazione_Entry.IsVisible = true;
                EmissioneDocumenti_AUbicazione_Label.IsVisible = true;
                EmissioneDocumenti_DataGrid_UbicazioneColumn.IsHidden = false;
                EmissioneDocumenti_Indirizzo_Button.IsEnabled = true;
            }

            // The number is rechecked after every type change, since the allowed range depends on
            // the type's numbering setup.
            EmissioneDocumenti_Numero_Entry_Unfocused(null, null);
        }
        private void EmissioneDocumenti_Ubicazione_Entry_Completed(object sender, EventArgs e)
        {
            // The single & evaluates both sides. FirstOrDefault returns null when the warehouse is
            // not in Globale.Magazzini, and reading GestioneUbicazione then throws.
            if (Globale.Magazzini.Where(x => x.CodiceMagazzino == EmissioneDocumenti_Magazzino_Entry.Text).FirstOrDefault().GestioneUbicazione == true &
                EmissioneDocumenti_SiglaDoc_ComboBox.SelectedItem.ToString() != "OC")
            {
                EmissioneDocumenti_Barcode_Entry.Focus();
            }
            else
            {
                // Without location management focus does not move; the barcode focus logic is
                // called directly instead.
                EmissioneDocumenti_Barcode_Entry_Focused(null, null);
            }
        }

        /// <summary>
        /// GESTIONE GRIGLIA TOTALE 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmissioneDocumenti_RicalcolaTotali_Button_Click(object sender, EventArgs e)
        {
            double quantita = 0;
            double euro = 0;

            // With Check_InternalStock off, each row is checked against stock and may have its
            // quantity replaced. With it on, totals are only summed from net prices.
            if (Globale.Sessione.Logiche.Check_InternalStock == false)
            {
                if (EmissioneDocumenti_DataGrid.ItemsSource is System.Collections.ObjectModel.ObservableCollection<ArticoliDocumenti>)
                {
                    foreach (ArticoliDocumenti articolo in ((System.Collections.ObjectModel.ObservableCollection<ArticoliDocumenti>)EmissioneDocumenti_DataGrid.ItemsSource))
                    {
                        ArticoloGiacenze art = Controlli.GiacenzaArticolo(
                            articolo.CodiceArticolo,
                            Globale.g_MagazzinoPredefinito,
                            articolo.CodiceDeposito,
                            articolo.Ubicazione,
                            articolo.SottoUbicazione,
                            articolo.CodiceLotto,
                            articolo.DataLotto);

                        if (art.Esito == false)     // CONTROLLO ERRORE 
                        {
                            // The row value is list price less discount 1, times quantity. A list
                            // price of 10, 20% discount and 3 pieces gives 10 × 0.8 × 3 = 24.
                            euro = euro + (Convert.ToDouble(articolo.ListinoLordo) * (1 - (Convert.ToDouble(articolo.Sconto1) / 100))) * articolo.Quantita;
                            DisplayAlert("Alert", art.Messagio, "OK");
                        }
                        else
                        {
                            // A session header that is null or has ID 0 means a new document:
                            // every row is compared with stock. For an existing document, only
                            // rows from the header's own warehouse are compared.
                            if (Globale.Sessione.Documenti_Testata == null || Globale.Sessione.Documenti_Testata.ID == 0)
                            {
                                if (art.Quantita < articolo.Quantita)
                                {
                                    euro = euro + (Convert.ToDouble(articolo.ListinoLordo) * (1 - (Convert.ToDouble(articolo.Sconto1) / 100))) * articolo.Quantita;
                                    DisplayAlert("Alert", "La giacenza ricalcolata è inferiore alla quantità indicata: " + articolo.CodiceArticolo.Trim() + "-" + articolo.Ubicazione.Trim() + "-" + articolo.CodiceLotto.Trim() + ".\nÈ stata mantenuta la quantità originale.", "OK");
                                }
                                else
                                {
                                    // When stock is at least the requested quantity, the row takes
                                    // the stock quantity. A request of 4 against stock of 10
                                    // becomes 10.
                                    articolo.Quantita = art.Quantita;
                                    euro = euro + (Convert.ToDouble(articolo.ListinoLordo) * (1 - (Convert.ToDouble(articolo.Sconto1) / 100))) * articolo.Quantita;
                                }
                            }
                            else
                            {
                                // An empty warehouse replaces null so that the Trim comparison
                                // below cannot throw.
                                if (Globale.Sessione.Documenti_Testata.CodiceDeposito == null)
                                {
                                    Globale.Sessione.Documenti_Testata.CodiceDeposito = "";
                                }

                                if (art.Quantita < articolo.Quantita && Globale.Sessione.Documenti_Testata.CodiceDeposito.Trim() == articolo.CodiceDeposito.Trim())
                                {
                                    euro = euro + (Convert.ToDouble(articolo.ListinoLordo) * (1 - (Convert.ToDouble(articolo.Sconto1) / 100))) * articolo.Quantita;
                                    DisplayAlert("Alert", "La giacenza ricalcolata è inferiore alla quantità indicata: " + articolo.CodiceArticolo.Trim() + "-" + articolo.Ubicazione.Trim() + "-" + articolo.CodiceLotto.Trim() + ".\nÈ stata mantenuta la quantità originale.", "OK");
                                }
                                else
                                {
                                    articolo.Quantita = art.Quantita;
                                    euro = euro + (Convert.ToDouble(articolo.ListinoLordo) * (1 - (Convert.ToDouble(articolo.Sconto1) / 100))) * articolo.Quantita;
                                }
                            }
                        }

                        quantita = quantita + articolo.Quantita;
                    }
                }
            }
            else
            {
                // This branch casts ItemsSource without the type check used above. It throws if
                // the grid holds the dictionary's List or is null.
                foreach (ArticoliDocumenti articolo in ((System.Collections.ObjectModel.ObservableCollection<ArticoliDocumenti>)EmissioneDocumenti_DataGrid.ItemsSource))
                {
                    euro = euro + (Convert.ToDouble(articolo.PrezzoNetto) * articolo.Quantita);
                    quantita = quantita + articolo.Quantita;
                }
            }

            // Both totals are rounded to two decimals before being shown with ".000" appended.
            Globale.g_Documenti.TotaleEuro = Math.Round(euro, 2);
            Globale.g_Documenti.TotaleQuantita = Math.Round(quantita, 2);
            EmissioneDocumenti_TotaleQTA_Entry.Text = Globale.g_Documenti.TotaleQuantita.ToString() + ".000";
            EmissioneDocumenti_TotaleEuro_Entry.Text = Globale.g_Documenti.TotaleEuro.ToString() + ".000";
            // ItemsSource is set to null first so the grid rebinds and shows the quantities
            // changed in place.
            EmissioneDocumenti_DataGrid.ItemsSource = null;
            EmissioneDocumenti_DataGrid.ItemsSource = Globale.g_Documenti.ArticoliDocumenti;
            EmissioneDocumenti_DataGrid.ColumnSizer = ColumnSizer.LastColumnFill;
        }
        // CHIUDI
        private void EmissioneDocumenti_Chiudi_Button_Click(object sender, EventArgs e)
        {
            EmissioneDocumenti_Chiudi_Button_Click_Action(true);
        }

        //FUNZIONE PER LA CHIUSURA (SALVATAGGIO DEI DATI)
        private void EmissioneDocumenti_Chiudi_Button_Click_Action(bool CheckUrgent)
        {
            // Rows are gathered only when the grid is bound to an ObservableCollection. In
            // "AscoltoDati" mode they come from the dictionary instead of the grid.
            if (((EmissioneDocumenti_DataGrid.ItemsSource is System.Collections.ObjectModel.ObservableCollection<ArticoliDocumenti>)))
            {
                // Documenti_Testata is read here without a null check, unlike the checks further
                // down.
                if (Globale.Sessione.Documenti_Testata.Type == "AscoltoDati")
                {
                    foreach (KeyValuePair<string, ArticoliDocumenti> item in PelbeTia.PageStates.DocumentiArticoli)
                    {
                        Globale.g_Documenti.ArticoliDocumenti.Add(item.Value);
                    }
                }
                else
                {
                    foreach (ArticoliDocumenti articolo in ((System.Collections.ObjectModel.ObservableCollection<ArticoliDocumenti>)EmissioneDocumenti_DataGrid.ItemsSource))
                    {
                        // The close check passes the session header's warehouse as the second
                        // argument, where the recalculation passes the default warehouse.
                        ArticoloGiacenze art = Controlli.GiacenzaArticolo(articolo.CodiceArticolo, Globale.Sessione.Documenti_Testata.CodiceDeposito,
                                                                          articolo.CodiceDeposito, articolo.Ubicazione,
                                                                          articolo.SottoUbicazione, articolo.CodiceLotto, articolo.DataLotto);
                        if (art.Esito == false)     // CONTROLLO ERRORE 
                        {
                            DisplayAlert("Alert", art.Messagio, "OK");
                        }
                        else
                        {
                            if (Globale.Sessione.Documenti_Testata == null || Globale.Sessione.Documenti_Testata.ID == 0)
                            {
                                if (art.Quantita < articolo.Quantita)
                                {
                                    DisplayAlert("Alert", "La giacenza ricalcolata è inferiore alla quantità indicata: " + articolo.CodiceArticolo.Trim() + "-" + articolo.Ubicazione.Trim() + "-" + articolo.CodiceLotto.Trim() + ".\nÈ stata mantenuta la quantità originale.", "OK");
                                }
                                else
                                {
                                    articolo.Quantita = art.Quantita;
                                }
                            }
                            else
                            {
                                if (Globale.Sessione.Documenti_Testata.CodiceDeposito == null)
                                {
                                    Globale.Sessione.Documenti_Testata.CodiceDeposito = "";
                                }

                                if (art.Quantita < articolo.Quantita && Globale.Sessione.Documenti_Testata.CodiceDeposito.Trim() == articolo.CodiceDeposito.Trim())
                                {
                                    DisplayAlert("Alert", "La giacenza ricalcolata è inferiore alla quantità indicata: " + articolo.CodiceArticolo.Trim() + "-" + articolo.Ubicazione.Trim() + "-" + articolo.CodiceLotto.Trim() + ".\nÈ stata mantenuta la quantità originale.", "OK");
                                }
                                else
                                {
                                    articolo.Quantita = art.Quantita;
                                }
                            }
                        }

                        // Each checked row is appended to g_Documenti.ArticoliDocumenti, whatever
                        // the stock check concluded.
                        Globale.g_Documenti.ArticoliDocumenti.Add(articolo);
                    }
                }
            }

            // With no rows the document is not saved and the type box becomes editable again.
            if (Globale.g_Documenti.ArticoliDocumenti.Count() == 0)
            {
                DisplayAlert("Alert", "Nessun Movimento effettuato", "OK");
                EmissioneDocumenti_SiglaDoc_ComboBox.IsEditableMode = true;
                return;
            }

            Globale.g_Documenti.CodiceDeposito = EmissioneDocumenti_Magazzino_Entry.Text;
            Globale.g_Documenti.CodiceDestinazione = EmissioneDocumenti_AMagazzino_Entry.Text;

            Globale.g_Documenti.CodiceConto = EmissioneDocumenti_Cliente_Entry.Text;
            // Convert.ToInt16 requires the price list label to hold a whole number in the Int16
            // range.
            Globale.g_Documenti.ListinoLordo = Convert.ToInt16(EmissioneDocumenti_ClienteListino_Entry.Text);
            // CodiceDestinazione is first set to the destination warehouse and then overwritten
            // with the address code, so the address is what gets stored.
            Globale.g_Documenti.CodiceDestinazione = EmissioneDocumenti_Indirizzo_Entry.Text;

            Globale.g_Documenti.NumeroOrdine = EmissioneDocumenti_Ordine_Entry.Text;

            // The totals are parsed back from the displayed text, ".000" suffix included. The text
            // must stay a number the current culture accepts.
            Globale.g_Documenti.TotaleQuantita = Convert.ToDouble(EmissioneDocumenti_TotaleQTA_Entry.Text);
            Globale.g_Documenti.TotaleEuro = Convert.ToDouble(EmissioneDocumenti_TotaleEuro_Entry.Text);


            // A save runs for a new document, for an urgent close, or for a document still "In
            // Emissione". Any other edit restarts without saving.
            if (Globale.g_AzioneDocumenti != "modifica" || CheckUrgent == true || Globale.g_Documenti.StatoDocumento == "In Emissione")
            {
                if (Globale.g_AzioneDocumenti == "modifica")
                {
                    ES_Interfaces.SaveDocument_Interface esirestartmyproject = new ES_Interfaces.SaveDocument_Interface();
                    esirestartmyproject.RestartMyProject();
                }
                else
                {
                    Globale.g_Documenti.StatoDocumento = "In Emissione";

                    /*
                     * Se la sigla del documento è ---) OC)
                     *                            ---) IC)
                     *                            ---) NC)
                     *                            ---) M )
                     *                            ---) CO)
                     *                            ---) RF)
                     *   IL DOCUMENTO VIENE SPEDITO IMMEDIATAMENTE.
                     */
                    if (Globale.g_Documenti.Sigla.Trim().ToUpper() == "OC" ||
                        Globale.g_Documenti.Sigla.Trim().ToUpper() == "IC" ||
                        Globale.g_Documenti.Sigla.Trim().ToUpper() == "NC" ||
                        Globale.g_Documenti.Sigla.Trim().ToUpper() == "M" ||
                        Globale.g_Documenti.Sigla.Trim().ToUpper() == "CO" ||
                        Globale.g_Documenti.Sigla.Trim().ToUpper() == "RF")
                    {
                        // VerificoDati_Documenti returning false stops the close before anything
                        // is saved or any message is prepared.
                        if (Utility.VerificoDati_Documenti() == true)
                        {
                            if (Globale.Sessione.Documenti_Testata == null || Globale.Sessione.Documenti_Testata.ID == 0)
                            {
                                Messaggistica.Messaggio = "Generazione Documento " + Globale.g_Documenti.Sigla + "/" + Globale.g_Documenti.Numero + " con successo!";
                            }
                            else
                            {
                                Messaggistica.Messaggio = "Modifica Documento " + Globale.g_Documenti.Sigla + "/" + Globale.g_Documenti.Numero + " con successo!";
                            }

                            // In this branch the document is inserted before the message is built.
                            // In the branch below the message comes first and the insert follows.
                            Inserimento_Documento(CheckUrgent);
                            Messaggistica.Crea();
                            Messaggistica.SuggerimentiOperatore.Add("");
                            Utility.Reset_AzioneDocumento_INC();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else    //ALTRIMENTI I DOCUMENTI VENGONO INSERITI IN IN EMISSIONE
                    {
                        if (Utility.VerificoDati_Documenti() == true)
                        {
                            if (Globale.Sessione.Documenti_Testata == null || Globale.Sessione.Documenti_Testata.ID == 0)
                            {
                                Messaggistica.Messaggio = "Generazione Documento " + Globale.g_Documenti.Sigla + "/" + Globale.g_Documenti.Numero + " con successo!";
                            }
                            else
                            {
                                Messaggistica.Messaggio = "Modifica Documento " + Globale.g_Documenti.Sigla + "/" + Globale.g_Documenti.Numero + " con successo!";
                            }

                            Messaggistica.Crea();
                            Messaggistica.SuggerimentiOperatore.Add("");
                            Inserimento_Documento(CheckUrgent);
                            ES_Interfaces.SaveDocument_Interface esirestartmyproject = new ES_Interfaces.SaveDocument_Interface();
                            esirestartmyproject.RestartMyProject();
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                ES_Interfaces.SaveDocument_Interface esirestartmyproject = new ES_Interfaces.SaveDocument_Interface();
                esirestartmyproject.RestartMyProject();
            }

            /*
             *  NEL CASO SIA URGENTE E QUINDI MODIFICA DI UN DOCUMENTO  
            */
            if (Globale.g_AzioneDocumenti == "modifica" && CheckUrgent == true)
            {
                Utility.Reset_AzioneDocumento_INC();
            }
            else
            {
                if (Globale.Sessione.Documenti_Testata == null || Globale.Sessione.Documenti_Testata.ID == 0)
                {
                    Utility.Reset_AzioneDocumento_INC();
                }
                else
                {
                    _ = Navigation.PopToRootAsync();
                }
            }
        }
        
        private void EmissioneDocumenti_AUbicazione_Entry_Completed(object sender, EventArgs e)
        {
            // The empty or filled "to" location, combined with same or different warehouses, gives
            // four cases. Same warehouse forces the location and sends focus to the location
            // field; different warehouses clear the flag and send focus to the barcode field.
            if ((EmissioneDocumenti_AUbicazione_Entry.Text == "" || EmissioneDocumenti_AUbicazione_Entry.Text == null) && (EmissioneDocumenti_Magazzino_Entry.Text == EmissioneDocumenti_AMagazzino_Entry.Text))
            {
                Globale.Documento_UbicazioneForzata = true;
                EmissioneDocumenti_Ubicazione_Entry.Focus();
            }
            else if ((EmissioneDocumenti_AUbicazione_Entry.Text == "" || EmissioneDocumenti_AUbicazione_Entry.Text == null) && (EmissioneDocumenti_Magazzino_Entry.Text != EmissioneDocumenti_AMagazzino_Entry.Text))
            {
                EmissioneDocumenti_Barcode_Entry.Focus();
                Globale.Documento_UbicazioneForzata = false;
            }
            else if ((EmissioneDocumenti_AUbicazione_Entry.Text != "" && EmissioneDocumenti_AUbicazione_Entry.Text != null) && (EmissioneDocumenti_Magazzino_Entry.Text != EmissioneDocumenti_AMagazzino_Entry.Text))
            {
                EmissioneDocumenti_Barcode_Entry.Focus();
                Globale.Documento_UbicazioneForzata = false;
            }
            else if ((EmissioneDocumenti_AUbicazione_Entry.Text != "" && EmissioneDocumenti_AUbicazione_Entry.Text != null) && (EmissioneDocumenti_Magazzino_Entry.Text == EmissioneDocumenti_AMagazzino_Entry.Text))
            {
                Globale.Documento_UbicazioneForzata = true;
                EmissioneDocumenti_Ubicazione_Entry.Focus();
            }
        }

        private void EmissioneDocumenti_Numero_Entry_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            /*
             *  CONTROLLO PER LA VECCHIA NUMERAZIONE DOCUMENTI
             */

            if ((EmissioneDocumenti_SiglaDoc_ComboBox.SelectedItem is null) || (EmissioneDocumenti_SiglaDoc_ComboBox == null))
            {
                return;
            }

            int esito = 0;
            int Numero = 0;

            //DATAVIEW PER TEST SU NUMERAZIONE
            DataView dv_Documenti = new DataView();
            // Single quotes in the type are doubled because the type is written straight into the
            // SQL text.
            dv_Documenti = Utility.LettureConfigurazioniDocumenti("WHERE (Sigla ='" + EmissioneDocumenti_SiglaDoc_ComboBox.SelectedItem.ToString().Replace("'", "''") + "') " +
                                                              "AND (Anno = " + DateTime.Now.Year + ") " +
                                                              "AND (Attivo = 1) AND (ModificaNumero=1) " +
                                                              "ORDER BY Anno DESC");
            // Types without an active, editable numbering for the current year skip the check and
            // keep the typed number.
            if (dv_Documenti.Count == 0)
            {
                return;
            }

            // A number that does not parse counts as 1.
            if (!Int32.TryParse(EmissioneDocumenti_Numero_Entry.Text, out Numero))
            {
                Numero = 1;
            }

            esito = Convert.ToInt32(dv_Documenti[0]["Numero"]);

            // The number may be at most one past the configured last number. With 10 configured,
            // 11 is kept and 12 is reset to 1.
            if ((Numero - 1) > esito)
            {
                EmissioneDocumenti_Numero_Entry.Text = "1";
                Globale.g_Documenti.Numero = 1;
            }
            else
            {
                int codice = Convert.ToInt32(Numero);
                Globale.g_Documenti.Numero = codice;
            }
        }
        private void EmissioneDocumenti_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        {
            if (EmissioneDocumenti_DataGrid.SelectedItem == null)
            {
                return;
            }

            ArticoliDocumenti item = (ArticoliDocumenti)e.RowData;

            EmissioneDocumenti_Barcode_Entry.Text = item.BarcodeArticolo;
            EmissioneDocumenti_Scadenza_Entry.Text = item.DataLotto == null ? "" : item.DataLotto.ToShortDateString();
            EmissioneDocumenti_Lotto_Entry.Text = item.CodiceLotto;
            EmissioneDocumenti_Ubicazione_Entry.Text = item.Ubicazione;
            EmissioneDocumenti_Quantita_Entry.Text = item.Quantita.ToString();


            GeneralUtilities.VecchioArticolo = item;
            Globale.g_Emissione_DocumentiModifica = true;

            // Dictionary keys are compared with article plus warehouse only, while rows are stored
            // under article, warehouse, location and lot (line 751).
            if (PelbeTia.PageStates.DocumentiArticoli.Count > 0 &&
                PelbeTia.PageStates.DocumentiArticoli.Keys.ToList()[0].ToString() == item.CodiceArticolo + item.CodiceDeposito)
            {
                PelbeTia.PageStates.DocumentiArticoli.Remove(item.CodiceArticolo + item.CodiceDeposito);
                EmissioneDocumenti_DataGrid.ItemsSource = PelbeTia.PageStates.DocumentiArticoli.Values.ToList();
            }
            else
            {
                for (int i = 0; i < PelbeTia.PageStates.DocumentiArticoli.Keys.ToList().Count; i++)
                {
                    if (PelbeTia.PageStates.DocumentiArticoli.Keys.ToList()[i].ToString() == item.CodiceArticolo + item.CodiceDeposito)
                    {
                        PelbeTia.PageStates.DocumentiArticoli.Remove(item.CodiceArticolo + item.CodiceDeposito);
                        EmissioneDocumenti_DataGrid.ItemsSource = PelbeTia.PageStates.DocumentiArticoli.Values.ToList();
                        return;
                    }
                }
            }
        }
        void EmissioneDocumenti_DataGrid_QueryRowStyle(object sender, QueryRowStyleEventArgs e)
        {
            if (Globale.g_ParametriUtente.g_EvidenziaRighe == true)
            {
                if ((EmissioneDocumenti_DataGrid.ItemsSource is System.Collections.ObjectModel.ObservableCollection<ArticoliDocumenti>))
                {
                    foreach (ArticoliDocumenti articolo in ((System.Collections.ObjectModel.ObservableCollection<ArticoliDocumenti>)EmissioneDocumenti_DataGrid.ItemsSource))
                    {
                        ArticoloGiacenze art = Controlli.GiacenzaArticolo(
                            articolo.CodiceArticolo,
                            EmissioneDocumenti_Magazzino_Entry.Text,
                            articolo.CodiceDeposito,
                            articolo.Ubicazione,
                            articolo.SottoUbicazione,
                            articolo.CodiceLotto,
                            articolo.DataLotto);
                        if (art.Quantita < articolo.Quantita)
                        {
                            // RowIndex 0 is the header row and is never recoloured.
                            if (e.RowIndex > 0)
                            {
                                e.Style.TextColor = Color.Firebrick;
                            }
                        }
                        else
                        {
                            if (e.RowIndex > 0)
                            {
                                e.Style.TextColor = Color.Black;
                            }
                        }
                    }
                }
            }
        }

        private static ColumnDefinitionCollection Colonne(string definizioni)
        {
            // Column definitions are parsed from the same star-size text form used in XAML. "2*,
            // 8*, 1*" gives three proportional columns.
            return (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(definizioni);
        }

        private void InitializeComponent()
        {
            BackgroundColor = Color.LightGray;
            Appearing += EmissioneDocumenti_Appearing;

            StackLayout paginaLayout = new StackLayout { Spacing = 2 };

            // Intestazione
            EmissioneDocumenti_Intestazione_Label = new Label
            {
                Text = "Emissione documenti",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 16
            };
            Frame intestazioneFrame = new Frame
            {
                BackgroundColor = Color.FromHex("#2196F3"),
                Padding = new Thickness(2),
                CornerRadius = 0,
                Content = EmissioneDocumenti_Intestazione_Label
            };
            paginaLayout.Children.Add(intestazioneFrame);

            // Sigla documento
            Grid siglaGrid = new Grid { ColumnDefinitions = Colonne("1*, 10*, 15*, 15*"), MinimumHeightRequest = 30 };
            siglaGrid.Children.Add(new Label(), 0, 0);
            EmissioneDocumenti_SiglaDoc_Label = new Label
            {
                Text = "Sigla Doc.",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            siglaGrid.Children.Add(EmissioneDocumenti_SiglaDoc_Label, 1, 0);
            EmissioneDocumenti_SiglaDoc_ComboBox = new SfComboBox
            {
                VerticalOptions = LayoutOptions.Center,
                IsEditableMode = false,
                EnableSelectionIndicator = true,
                ShowClearButton = false,
                SelectedIndex = 0
            };
            EmissioneDocumenti_SiglaDoc_ComboBox.ValueChanged += EmissioneDocumenti_SiglaDoc_ComboBox_ValueChanged;
            EmissioneDocumenti_SiglaDoc_ComboBox.ComboBoxSource = new List<string>
            {
                "IC", "IS", "BD", "PX", "PR", "PC", "BC", "FT", "OC", "OX", "BS",
                "DL", "CO", "FC", "OF", "BF", "FF", "RF", "IN", "CL", "SL"
            };
            siglaGrid.Children.Add(EmissioneDocumenti_SiglaDoc_ComboBox, 2, 0);
            siglaGrid.Children.Add(new Label(), 3, 0);
            paginaLayout.Children.Add(siglaGrid);

            // Magazzini
            EmissioneDocumenti_Magazzini = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            EmissioneDocumenti_Magazzini.Children.Add(new Label());
            EmissioneDocumenti_Magazzino_Button = new Button
            {
                Text = "Magaz.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Magazzino_Button.Clicked += EmissioneDocumenti_Magazzino_Button_Clicked;
            EmissioneDocumenti_Magazzini.Children.Add(EmissioneDocumenti_Magazzino_Button);
            EmissioneDocumenti_Magazzino_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            EmissioneDocumenti_Magazzini.Children.Add(EmissioneDocumenti_Magazzino_Entry);
            EmissioneDocumenti_AMagazzino_Button = new Button
            {
                Text = "A Magaz.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_AMagazzino_Button.Clicked += EmissioneDocumenti_AMagazzino_Button_Clicked;
            EmissioneDocumenti_Magazzini.Children.Add(EmissioneDocumenti_AMagazzino_Button);
            EmissioneDocumenti_AMagazzino_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            EmissioneDocumenti_Magazzini.Children.Add(EmissioneDocumenti_AMagazzino_Entry);
            EmissioneDocumenti_Magazzini.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Magazzini);

            // Cliente
            EmissioneDocumenti_Cliente = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            EmissioneDocumenti_Cliente.Children.Add(new Label());
            EmissioneDocumenti_Cliente_Button = new Button
            {
                Text = "Cliente",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Cliente_Button.Clicked += EmissioneDocumenti_Cliente_Button_Clicked;
            EmissioneDocumenti_Cliente.Children.Add(EmissioneDocumenti_Cliente_Button);
            EmissioneDocumenti_Cliente_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            EmissioneDocumenti_Cliente.Children.Add(EmissioneDocumenti_Cliente_Entry);
            EmissioneDocumenti_Cliente.Children.Add(new Label
            {
                Text = "L:",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            });
            EmissioneDocumenti_ClienteListino_Entry = new Label
            {
                Text = "0",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Cliente.Children.Add(EmissioneDocumenti_ClienteListino_Entry);
            EmissioneDocumenti_Cliente.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Cliente);

            // Indirizzi
            EmissioneDocumenti_Indirizzi = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            EmissioneDocumenti_Indirizzi.Children.Add(new Label());
            EmissioneDocumenti_Indirizzo_Button = new Button
            {
                IsEnabled = false,
                Text = "Indirizzo",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Indirizzo_Button.Clicked += EmissioneDocumenti_Indirizzo_Button_Clicked;
            EmissioneDocumenti_Indirizzi.Children.Add(EmissioneDocumenti_Indirizzo_Button);
            EmissioneDocumenti_Indirizzo_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            EmissioneDocumenti_Indirizzi.Children.Add(EmissioneDocumenti_Indirizzo_Entry);
            EmissioneDocumenti_Indirizzi.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Indirizzi);

            // Numero e data
            Grid numeroGrid = new Grid { ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"), MinimumHeightRequest = 30 };
            EmissioneDocumenti_Numero_Label = new Label
            {
                Text = "Numero",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            numeroGrid.Children.Add(EmissioneDocumenti_Numero_Label, 0, 0);
            EmissioneDocumenti_Numero_Entry = new Entry
            {
                Text = "1",
                Placeholder = "Numero Doc.",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Numero_Entry.Completed += EmissioneDocumenti_Numero_Entry_Completed;
            EmissioneDocumenti_Numero_Entry.Unfocused += EmissioneDocumenti_Numero_Entry_Unfocused;
            numeroGrid.Children.Add(EmissioneDocumenti_Numero_Entry, 1, 0);
            EmissioneDocumenti_DataOrdine_Label = new Label
            {
                Text = "del",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            numeroGrid.Children.Add(EmissioneDocumenti_DataOrdine_Label, 2, 0);
            EmissioneDocumenti_DataOrdine_Entry = new Entry
            {
                Placeholder = "Inserire Data",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_DataOrdine_Entry.SetBinding(Entry.TextProperty, new Binding(".", stringFormat: "{0:dd/MM/yyyy}", source: DateTime.Today));
            EmissioneDocumenti_DataOrdine_Entry.Completed += EmissioneDocumenti_DataOrdine_Entry_Completed;
            numeroGrid.Children.Add(EmissioneDocumenti_DataOrdine_Entry, 3, 0);
            numeroGrid.Children.Add(new Label());
            paginaLayout.Children.Add(numeroGrid);

            // Ordine
            EmissioneDocumenti_Ordine_Grid = new Grid
            {
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30,
                IsVisible = false
            };
            EmissioneDocumenti_Ordine_Grid.Children.Add(new Label
            {
                Text = "Ordine",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Ordine_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Ordine",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Ordine_Entry.Completed += EmissioneDocumenti_Ordine_Entry_Completed;
            EmissioneDocumenti_Ordine_Grid.Children.Add(EmissioneDocumenti_Ordine_Entry, 1, 0);
            EmissioneDocumenti_Ordine_Grid.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Ordine_Grid);

            // Barcode e quantita
            Grid barcodeGrid = new Grid { ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"), MinimumHeightRequest = 30 };
            barcodeGrid.Children.Add(new Label
            {
                Text = "Barcode",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Barcode_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Barcode",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Barcode_Entry.Completed += EmissioneDocumenti_Barcode_Entry_Completed;
            EmissioneDocumenti_Barcode_Entry.Unfocused += EmissioneDocumenti_Barcode_Unfocused;
            EmissioneDocumenti_Barcode_Entry.Focused += EmissioneDocumenti_Barcode_Focused;
            barcodeGrid.Children.Add(EmissioneDocumenti_Barcode_Entry, 1, 0);
            EmissioneDocumenti_Quantita_Label = new Label
            {
                Text = "Qtà",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            barcodeGrid.Children.Add(EmissioneDocumenti_Quantita_Label, 2, 0);
            EmissioneDocumenti_Quantita_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Qtà",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Quantita_Entry.Completed += EmissioneDocumenti_Quantita_Entry_Completed;
            EmissioneDocumenti_Quantita_Entry.Focused += EmissioneDocumenti_Quantita_Entry_Focused;
            barcodeGrid.Children.Add(EmissioneDocumenti_Quantita_Entry, 3, 0);
            barcodeGrid.Children.Add(new Label());
            paginaLayout.Children.Add(barcodeGrid);

            // Colli
            EmissioneDocumenti_Colli_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            EmissioneDocumenti_Colli_Grid.Children.Add(new Label
            {
                Text = "Colli",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            EmissioneDocumenti_Colli_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Colli",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Colli_Entry.Completed += EmissioneDocumenti_Colli_Entry_Completed;
            EmissioneDocumenti_Colli_Entry.Focused += EmissioneDocumenti_Colli_Entry_Focused;
            EmissioneDocumenti_Colli_Grid.Children.Add(EmissioneDocumenti_Colli_Entry, 3, 0);
            EmissioneDocumenti_Colli_Grid.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Colli_Grid);

            // Lotti
            EmissioneDocumenti_Lotti_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            EmissioneDocumenti_Lotti_Grid.Children.Add(new Label
            {
                Text = "Lotto",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Lotto_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Lotto",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Lotto_Entry.Completed += EmissioneDocumenti_Lotto_Entry_Completed;
            EmissioneDocumenti_Lotti_Grid.Children.Add(EmissioneDocumenti_Lotto_Entry, 1, 0);
            EmissioneDocumenti_Lotti_Grid.Children.Add(new Label
            {
                Text = "Scad.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            EmissioneDocumenti_Scadenza_Entry = new Entry
            {
                Text = "",
                Placeholder = "Scadenza",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Scadenza_Entry.Completed += EmissioneDocumenti_Scadenza_Entry_Completed;
            EmissioneDocumenti_Lotti_Grid.Children.Add(EmissioneDocumenti_Scadenza_Entry, 3, 0);
            EmissioneDocumenti_Lotti_Grid.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Lotti_Grid);

            // Ubicazioni
            EmissioneDocumenti_Ubicazione_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(new Label
            {
                Text = "Ubic.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Ubicazione_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Ubicazione",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Ubicazione_Entry.Completed += EmissioneDocumenti_Ubicazione_Entry_Completed;
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(EmissioneDocumenti_Ubicazione_Entry, 1, 0);
            EmissioneDocumenti_AUbicazione_Label = new Label
            {
                Text = "A Ubic.",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(EmissioneDocumenti_AUbicazione_Label, 2, 0);
            EmissioneDocumenti_AUbicazione_Entry = new Entry
            {
                Text = "",
                IsVisible = false,
                Placeholder = "a Ubicazione",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_AUbicazione_Entry.Completed += EmissioneDocumenti_AUbicazione_Entry_Completed;
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(EmissioneDocumenti_AUbicazione_Entry, 3, 0);
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Ubicazione_Grid);

            // Descrizione
            Grid descrizioneGrid = new Grid { ColumnDefinitions = Colonne("2*, 8*, 1*"), MinimumHeightRequest = 30 };
            descrizioneGrid.Children.Add(new Label
            {
                Text = "Desc.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Descrizione_Entry = new Entry
            {
                Text = "",
                IsEnabled = false,
                IsReadOnly = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            descrizioneGrid.Children.Add(EmissioneDocumenti_Descrizione_Entry, 1, 0);
            descrizioneGrid.Children.Add(new Label());
            paginaLayout.Children.Add(descrizioneGrid);

            // Griglia righe documento
            Grid righeGrid = new Grid { ColumnDefinitions = Colonne("1, 10*, 1") };
            righeGrid.Children.Add(new Label());
            EmissioneDocumenti_DataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                AutoGenerateColumnsMode = AutoGenerateColumnsMode.SmartReset,
                SelectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.None,
                SelectionUnit = SelectionUnit.Row,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSizer = ColumnSizer.Auto,
                RowHeight = 20,
                HeaderRowHeight = 20
            };
            EmissioneDocumenti_DataGrid.GridDoubleTapped += EmissioneDocumenti_DataGrid_GridDoubleTapped;
            EmissioneDocumenti_DataGrid.QueryRowStyle += EmissioneDocumenti_DataGrid_QueryRowStyle;
            EmissioneDocumenti_DataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Codice",
                MappingName = "CodiceArticolo",
                TextAlignment = TextAlignment.Start
            });
            EmissioneDocumenti_DataGrid_ColliColumn = new GridTextColumn
            {
                HeaderText = "Colli",
                MappingName = "Colli",
                IsHidden = true
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_ColliColumn);
            EmissioneDocumenti_DataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Qtà",
                MappingName = "Quantita"
            });
            EmissioneDocumenti_DataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Descrizione",
                MappingName = "DescrizioneArticolo",
                TextAlignment = TextAlignment.Start
            });
            EmissioneDocumenti_DataGrid_LottoColumn = new GridTextColumn
            {
                HeaderText = "Lotto",
                MappingName = "CodiceLotto",
                TextAlignment = TextAlignment.Start
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_LottoColumn);
            EmissioneDocumenti_DataGrid_ScadenzaColumn = new GridTextColumn
            {
                HeaderText = "Scadenza",
                MappingName = "DataLotto",
                TextAlignment = TextAlignment.Start
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_ScadenzaColumn);
            EmissioneDocumenti_DataGrid_UbicazioneColumn = new GridTextColumn
            {
                HeaderText = "Ubicazione",
                MappingName = "Ubicazione",
                TextAlignment = TextAlignment.Start
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_UbicazioneColumn);
            EmissioneDocumenti_DataGrid_AUbicazioneColumn = new GridTextColumn
            {
                HeaderText = "A Ubicazione",
                MappingName = "SottoUbicazione",
                IsHidden = true,
                TextAlignment = TextAlignment.Start
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_AUbicazioneColumn);
            EmissioneDocumenti_DataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Barcode",
                MappingName = "BarcodeArticolo",
                TextAlignment = TextAlignment.Start
            });
            righeGrid.Children.Add(EmissioneDocumenti_DataGrid, 1, 0);
            righeGrid.Children.Add(new Label());
            paginaLayout.Children.Add(righeGrid);

            // Totali
            EmissioneDocumenti_GrigliaTotali_Entry = new Grid
            {
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 2*, 1*"),
                IsVisible = false,
                MinimumHeightRequest = 30
            };
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(new Label
            {
                Text = "QTA",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_TotaleQTA_Entry = new Entry
            {
                Text = "0",
                Placeholder = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                IsReadOnly = true,
                HorizontalTextAlignment = TextAlignment.End
            };
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(EmissioneDocumenti_TotaleQTA_Entry, 1, 0);
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(new Label
            {
                Text = "Euro",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            EmissioneDocumenti_TotaleEuro_Entry = new Entry
            {
                Text = "0",
                Placeholder = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                IsReadOnly = true,
                FontSize = 12
            };
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(EmissioneDocumenti_TotaleEuro_Entry, 3, 0);
            Button ricalcolaButton = new Button
            {
                MinimumHeightRequest = 30,
                Text = "RT",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            ricalcolaButton.Clicked += EmissioneDocumenti_RicalcolaTotali_Button_Click;
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(ricalcolaButton, 4, 0);
            paginaLayout.Children.Add(EmissioneDocumenti_GrigliaTotali_Entry);

            // Chiudi
            EmissioneDocumenti_Chiudi_Button = new Button
            {
                MinimumHeightRequest = 30,
                Text = "Chiudi",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            EmissioneDocumenti_Chiudi_Button.Clicked += EmissioneDocumenti_Chiudi_Button_Click;
            paginaLayout.Children.Add(EmissioneDocumenti_Chiudi_Button);
            paginaLayout.Children.Add(new Label());

            Content = paginaLayout;
        }
    }
}
