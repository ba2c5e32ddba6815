using System;
using LibSQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinConfigurazione : ContentPage
    {
        private void FinConfigurazione_Chiudi_Button_Click(object sender, EventArgs e)
        {
            // Values reach Properties only in the save handler, so closing the page without saving
            // leaves the stored settings as they were.
            Navigation.PopAsync();
        }

        private void FinConfigurazione_Salva_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // The indexer adds the key when it is absent and overwrites it when present, so
                // both branches store the same value.
                if (Application.Current.Properties.ContainsKey("Server_Apache") == false)
                {
                    // Text fields are saved trimmed, so leading or trailing spaces typed on the
                    // terminal never reach the stored settings.
                    Application.Current.Properties["Server_Apache"] = FinConfigurazione_Indirizzo_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_Apache"] = FinConfigurazione_Indirizzo_Entry.Text.Trim();
                }

                if (Application.Current.Properties.ContainsKey("Server_Porta") == false)
                {
                    // The port is stored as a string. It is not converted to a number here.
                    Application.Current.Properties["Server_Porta"] = FinConfigurazione_Porta_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_Porta"] = FinConfigurazione_Porta_Entry.Text.Trim();
                }

                if (Application.Current.Properties.ContainsKey("Server_Utente") == false)
                {
                    Application.Current.Properties["Server_Utente"] = FinConfigurazione_Utente_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_Utente"] = FinConfigurazione_Utente_Entry.Text.Trim();
                }

                if (Application.Current.Properties.ContainsKey("Server_Password") == false)
                {
                    // The password is trimmed like the other text fields, so spaces at either end
                    // are not kept.
                    Application.Current.Properties["Server_Password"] = FinConfigurazione_Password_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_Password"] = FinConfigurazione_Password_Entry.Text.Trim();
                }

                if (Application.Current.Properties.ContainsKey("Server_Terminalino") == false)
                {
                    // The terminal number is stored as text, exactly as entered apart from
                    // trimming.
                    Application.Current.Properties["Server_Terminalino"] = PelbeTia.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_Terminalino"] = PelbeTia.Text.Trim();
                }

                if (Application.Current.Properties.ContainsKey("Server_Azienda") == false)
                {
                    Application.Current.Properties["Server_Azienda"] = FinConfigurazione_Azienda_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_Azienda"] = FinConfigurazione_Azienda_Entry.Text.Trim();
                }

                // The start and end of the barcode range are stored independently. Their order is
                // not compared here.
                if (Application.Current.Properties.ContainsKey("Server_BarcodeDa") == false)
                {
                    Application.Current.Properties["Server_BarcodeDa"] = FinConfigurazione_BarcodeDa_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_BarcodeDa"] = FinConfigurazione_BarcodeDa_Entry.Text.Trim();
                }

                if (Application.Current.Properties.ContainsKey("Server_BarcodeA") == false)
                {
                    Application.Current.Properties["Server_BarcodeA"] = FinConfigurazione_BarcodeA_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_BarcodeA"] = FinConfigurazione_BarcodeA_Entry.Text.Trim();
                }

                if (Application.Current.Properties.ContainsKey("GestioneIndirizzi") == false)
                {
                    // Switch settings are stored as bool values, while the entry fields above are
                    // stored as strings. Code that reads these keys back must expect those types.
                    Application.Current.Properties["GestioneIndirizzi"] = FinConfigurazione_GestioneIndirizzi_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["GestioneIndirizzi"] = FinConfigurazione_GestioneIndirizzi_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("SceltaMagazzino") == false)
                {
                    Application.Current.Properties["SceltaMagazzino"] = FinConfigurazione_SceltaMagazzino_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["SceltaMagazzino"] = FinConfigurazione_SceltaMagazzino_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("GestioneLotti") == false)
                {
                    Application.Current.Properties["GestioneLotti"] = FinConfigurazione_GestioneLotti_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["GestioneLotti"] = FinConfigurazione_GestioneLotti_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("LottiObbligatori") == false)
                {
                    Application.Current.Properties["LottiObbligatori"] = FinConfigurazione_LottiObbligatori_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["LottiObbligatori"] = FinConfigurazione_LottiObbligatori_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("ScadenzeObbligatorie") == false)
                {
                    Application.Current.Properties["ScadenzeObbligatorie"] = FinConfigurazione_ScadenzeObbligatorie_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["ScadenzeObbligatorie"] = FinConfigurazione_ScadenzeObbligatorie_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("InserimentoUbicazioni") == false)
                {
                    Application.Current.Properties["InserimentoUbicazioni"] = FinConfigurazione_InserimentoUbicazioni_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["InserimentoUbicazioni"] = FinConfigurazione_InserimentoUbicazioni_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("UbicazioniObbligatorie") == false)
                {
                    Application.Current.Properties["UbicazioniObbligatorie"] = FinConfigurazione_UbicazioniObbligatorie_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["UbicazioniObbligatorie"] =
                        FinConfigurazione_UbicazioniObbligatorie_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("GestioneColliQuantita") == false)
                {
                    Application.Current.Properties["GestioneColliQuantita"] = FinConfigurazione_GestioneColliQuantita_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["GestioneColliQuantita"] = FinConfigurazione_GestioneColliQuantita_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("NumeroCollo") == false)
                {
                    Application.Current.Properties["NumeroCollo"] = FinConfigurazione_NumeroCollo_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["NumeroCollo"] = FinConfigurazione_NumeroCollo_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("BattezzaCollo") == false)
                {
                    Application.Current.Properties["BattezzaCollo"] = FinConfigurazione_BattezzaCollo_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["BattezzaCollo"] = FinConfigurazione_BattezzaCollo_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("NumeroPallet") == false)
                {
                    Application.Current.Properties["NumeroPallet"] = FinConfigurazione_NumeroPallet_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["NumeroPallet"] = FinConfigurazione_NumeroPallet_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("BattezzaPallet") == false)
                {
                    Application.Current.Properties["BattezzaPallet"] = FinConfigurazione_BattezzaPallet_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["BattezzaPallet"] = FinConfigurazione_BattezzaPallet_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("RaggruppaQuantita") == false)
                {
                    Application.Current.Properties["RaggruppaQuantita"] = FinConfigurazione_RaggruppaQuantita_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["RaggruppaQuantita"] = FinConfigurazione_RaggruppaQuantita_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("QuantitaAuto") == false)
                {
                    Application.Current.Properties["QuantitaAuto"] = FinConfigurazione_QuantitaAuto_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["QuantitaAuto"] = FinConfigurazione_QuantitaAuto_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("CodiciAPeso") == false)
                {
                    Application.Current.Properties["CodiciAPeso"] = FinConfigurazione_CodiciAPeso_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["CodiciAPeso"] = FinConfigurazione_CodiciAPeso_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("CodiciGS1_128") == false)
                {
                    Application.Current.Properties["CodiciGS1_128"] = FinConfigurazione_CodiciGS1_128_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["CodiciGS1_128"] = FinConfigurazione_CodiciGS1_128_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("EvasionePerCodice") == false)
                {
                    Application.Current.Properties["EvasionePerCodice"] = FinConfigurazione_EvasionePerCodice_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["EvasionePerCodice"] = FinConfigurazione_EvasionePerCodice_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("EvasionePerBarcodeDa") == false)
                {
                    Application.Current.Properties["EvasionePerBarcodeDa"] = FinConfigurazione_EvasionePerBarcodeDa_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["EvasionePerBarcodeDa"] = FinConfigurazione_EvasionePerBarcodeDa_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("EvasionePerUbicazione") == false)
                {
                    Application.Current.Properties["EvasionePerUbicazione"] = FinConfigurazione_EvasionePerUbicazione_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["EvasionePerUbicazione"] = FinConfigurazione_EvasionePerUbicazione_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("EvasionePerTaglia") == false)
                {
                    Application.Current.Properties["EvasionePerTaglia"] = FinConfigurazione_EvasionePerTaglia_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["EvasionePerTaglia"] = FinConfigurazione_EvasionePerTaglia_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("FiltraPerUtente") == false)
                {
                    Application.Current.Properties["FiltraPerUtente"] = FinConfigurazione_FiltraPerUtente_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["FiltraPerUtente"] = FinConfigurazione_FiltraPerUtente_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("LayoutTablet") == false)
                {
                    Application.Current.Properties["LayoutTablet"] = FinConfigurazione_LayoutTablet_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["LayoutTablet"] = FinConfigurazione_LayoutTablet_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("AlimentaUbicazioni") == false)
                {
                    Application.Current.Properties["AlimentaUbicazioni"] = FinConfigurazione_AlimentaUbicazioni_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["AlimentaUbicazioni"] = FinConfigurazione_AlimentaUbicazioni_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("NascondiBarcodeOrdine") == false)
                {
                    Application.Current.Properties["NascondiBarcodeOrdine"] = FinConfigurazione_NascondiBarcodeOrdine_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["NascondiBarcodeOrdine"] = FinConfigurazione_NascondiBarcodeOrdine_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("TotaliDocumenti") == false)
                {
                    Application.Current.Properties["TotaliDocumenti"] = FinConfigurazione_TotaliDocumenti_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["TotaliDocumenti"] = FinConfigurazione_TotaliDocumenti_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("CopiaArticoloDoppioClick") == false)
                {
                    Application.Current.Properties["CopiaArticoloDoppioClick"] = FinConfigurazione_CopiaArticoloDoppioClick_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["CopiaArticoloDoppioClick"] = FinConfigurazione_CopiaArticoloDoppioClick_Switch.IsToggled;
                }

                // The default location is stored as trimmed text, like the server fields.
                if (Application.Current.Properties.ContainsKey("UbicazioneDefault") == false)
                {
                    Application.Current.Properties["UbicazioneDefault"] = FinConfigurazione_UbicazioneDefault_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["UbicazioneDefault"] = FinConfigurazione_UbicazioneDefault_Entry.Text.Trim();
                }

                if (Application.Current.Properties.ContainsKey("EvadiPerMagazzinoRiga") == false)
                {
                    Application.Current.Properties["EvadiPerMagazzinoRiga"] = FinConfigurazione_EvadiPerMagazzinoRiga_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["EvadiPerMagazzinoRiga"] = FinConfigurazione_EvadiPerMagazzinoRiga_Switch.IsToggled;
                }

                if (Application.Current.Properties.ContainsKey("EliminaCaratteriSporchiDaBarcodeLotto") == false)
                {
                    Application.Current.Properties["EliminaCaratteriSporchiDaBarcodeLotto"] = FinConfigurazione_EliminaCaratteriSporchiDaBarcodeLotto_Switch.IsToggled;
                }
                else
                {
                    Application.Current.Properties["EliminaCaratteriSporchiDaBarcodeLotto"] = FinConfigurazione_EliminaCaratteriSporchiDaBarcodeLotto_Switch.IsToggled;
                }
                                
                // The flag is set to true before verification so the steps below run with the new
                // connection marked as usable. If verification fails, it is turned back to false
                // further down.
                Application.Current.Properties["SetParametriConnessione"] = true;

                // Properties are kept in memory until this call writes them out. The returned task
                // is not awaited, so the handler carries on while the write is still in progress.
                Application.Current.SavePropertiesAsync(); // Da chiamare esplicitamente

                // This runs only after every value has been assigned above, so it sees the values
                // just entered rather than the previous ones.
                DM_Documenti_Old.InizializzaImpostazioni();

                // The page fields are reloaded from the stored properties, so the checks below
                // work on what was actually saved.
                LeggiCampiDaApplication();

                // An empty string means the data passed the checks; any other text is the message
                // shown to the user.
                string errorText = VerificaDati();

                if (errorText != "")
                {
                    // The entered values stay stored even when the checks fail. Only this flag
                    // marks the connection settings as not usable.
                    Application.Current.Properties["SetParametriConnessione"] = false;

                    Application.Current.SavePropertiesAsync(); // Da chiamare esplicitamente

                    DependencyService.Get<iMessage>().shortAlert(errorText);
                }
                else
                {
                    // The timestamp is updated only when verification succeeds.
                    UltimaConnessioneVerificataData = DateTime.Now;
                    
                    DependencyService.Get<iMessage>().shortAlert("Dati salvati correttamente");
                }
            }
            catch (Exception err)
            {
                // Any exception from the steps above ends up here and is shown as a short alert.
                // Values assigned before the exception stay in Properties.
                DependencyService.Get<iMessage>().shortAlert(err.Message);
            }
        }

        private void FinConfigurazione_CreaClientiTest_Button_Click(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// The Completed handlers move focus to the next entry in the same order as the fields
        /// appear on the page, so the keyboard's done key walks through the form.
        /// </summary>
        private void FinConfigurazione_Indirizzo_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_Porta_Entry.Focus();
        }

        private void FinConfigurazione_Porta_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_Utente_Entry.Focus();
        }

        private void FinConfigurazione_Utente_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_Password_Entry.Focus();
        }

        private void FinConfigurazione_Password_Entry_Completed(Object sender, System.EventArgs e)
        {
            PelbeTia.Focus();
        }

        private void FinConfigurazione_Terminalino_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_Azienda_Entry.Focus();
        }

        private void FinConfigurazione_Azienda_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_BarcodeDa_Entry.Focus();
        }

        private void FinConfigurazione_BarcodeDa_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_BarcodeA_Entry.Focus();
        }

        private void FinConfigurazione_BarcodeA_Entry_Completed(Object sender, System.EventArgs e)
        {
            // Focus passes to the Tipo Layout entry, although the save handler does not store that
            // field.
            FinConfigurazione_TipoLayout_Entry.Focus();
        }

        private void FinConfigurazione_TipoLayout_Entry_Completed(Object sender, System.EventArgs e)
        {
            // The default location entry has no Completed handler, so the focus chain ends at this
            // field.
            FinConfigurazione_UbicazioneDefault_Entry.Focus();
        }
    }
}
