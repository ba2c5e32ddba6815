/*
 * Edits the terminal's connection settings and feature switches. The page opens with its fields
 * filled from the first row of the configuration table. Salva copies every field except Tipo
 * Layout into Application.Current.Properties and asks for them to be persisted. It then calls
 * DM_Documenti_Old.InizializzaImpostazioni, reloads the fields from Properties and checks that the
 * port and the barcode range are whole numbers. If that check fails, the SetParametriConnessione
 * flag goes back to false and the error is shown, while the entered values stay saved. Entries are
 * stored as strings and switches as bools, and LeggiCampiDaApplication relies on those exact types
 * when it casts them back.
 */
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
        /// <summary>
        /// Set to DateTime.Now only after a save passes VerificaDati. Until then it holds
        /// default(DateTime). It lives on the page instance, so each newly built page starts from
        /// the default again.
        /// </summary>
        private DateTime UltimaConnessioneVerificataData;

        /// <summary>
        /// Fills the form from the database row, not from Application.Current.Properties. The save
        /// handler writes to Properties and not to this row, so the page's starting values and the
        /// saved values come from separate stores. The code takes element [0] and assumes at least
        /// one configuration row is returned.
        /// </summary>
        public FinConfigurazione()
        {
            // Must run first: the named entries and switches used below are created and assigned
            // by the XAML loaded here.
            InitializeComponent();

            // The fields start from the configuration row, the table every page reads.
            ConfigurazioneTable Configurazione = App.Database.GetConfigurazioneTable()[0];
            // Entries take text as it is stored in the row. Trimming happens only when saving.
            FinConfigurazione_Indirizzo_Entry.Text = Configurazione.Indirizzo;
            // The port is turned into text for the entry. On save it goes back to Properties as a
            // string, and VerificaDati later tests that text with int.TryParse.
            FinConfigurazione_Porta_Entry.Text = Configurazione.Porta.ToString();
            FinConfigurazione_Utente_Entry.Text = Configurazione.Utente;
            FinConfigurazione_Password_Entry.Text = Configurazione.Password;
            FinConfigurazione_Terminalino_Entry.Text = Configurazione.Terminalino;
            FinConfigurazione_Azienda_Entry.Text = Configurazione.Azienda;
            // The barcode range bounds are shown as text like the port, and both are checked as
            // whole numbers only after saving.
            FinConfigurazione_BarcodeDa_Entry.Text = Configurazione.BarcodeDa.ToString();
            FinConfigurazione_BarcodeA_Entry.Text = Configurazione.BarcodeA.ToString();
            // Tipo Layout is loaded here but never written by Salva, so edits to this entry are
            // not kept.
            FinConfigurazione_TipoLayout_Entry.Text = Configurazione.TipoLayout;
            // The column is GestioneIndirizziSpedizione, but Salva stores this switch under the
            // key "GestioneIndirizzi". Each of the other switches uses a key with the same name as
            // its column.
            FinConfigurazione_GestioneIndirizzi_Switch.IsToggled = Configurazione.GestioneIndirizziSpedizione;
            FinConfigurazione_SceltaMagazzino_Switch.IsToggled = Configurazione.SceltaMagazzino;
            FinConfigurazione_GestioneLotti_Switch.IsToggled = Configurazione.GestioneLotti;
            FinConfigurazione_LottiObbligatori_Switch.IsToggled = Configurazione.LottiObbligatori;
            FinConfigurazione_ScadenzeObbligatorie_Switch.IsToggled = Configurazione.ScadenzeObbligatorie;
            FinConfigurazione_InserimentoUbicazioni_Switch.IsToggled = Configurazione.InserimentoUbicazioni;
            FinConfigurazione_UbicazioniObbligatorie_Switch.IsToggled = Configurazione.UbicazioniObbligatorie;
            FinConfigurazione_GestioneColliQuantita_Switch.IsToggled = Configurazione.GestioneColliQuantita;
            FinConfigurazione_NumeroCollo_Switch.IsToggled = Configurazione.NumeroCollo;
            FinConfigurazione_BattezzaCollo_Switch.IsToggled = Configurazione.BattezzaCollo;
            FinConfigurazione_NumeroPallet_Switch.IsToggled = Configurazione.NumeroPallet;
            FinConfigurazione_BattezzaPallet_Switch.IsToggled = Configurazione.BattezzaPallet;
            FinConfigurazione_RaggruppaQuantita_Switch.IsToggled = Configurazione.RaggruppaQuantita;
            FinConfigurazione_QuantitaAuto_Switch.IsToggled = Configurazione.QuantitaAuto;
            FinConfigurazione_CodiciAPeso_Switch.IsToggled = Configurazione.CodiciAPeso;
            FinConfigurazione_CodiciGS1_128_Switch.IsToggled = Configurazione.CodiciGS1_128;
            FinConfigurazione_EvasionePerCodice_Switch.IsToggled = Configurazione.EvasionePerCodice;
            FinConfigurazione_EvasionePerBarcodeDa_Switch.IsToggled = Configurazione.EvasionePerBarcodeDa;
            FinConfigurazione_EvasionePerUbicazione_Switch.IsToggled = Configurazione.EvasionePerUbicazione;
            FinConfigurazione_EvasionePerTaglia_Switch.IsToggled = Configurazione.EvasionePerTaglia;
            FinConfigurazione_FiltraPerUtente_Switch.IsToggled = Configurazione.FiltraPerUtente;
            FinConfigurazione_LayoutTablet_Switch.IsToggled = Configurazione.LayoutTablet;
            FinConfigurazione_AlimentaUbicazioni_Switch.IsToggled = Configurazione.AlimentaUbicazioni;
            FinConfigurazione_NascondiBarcodeOrdine_Switch.IsToggled = Configurazione.NascondiBarcodeOrdine;
            FinConfigurazione_TotaliDocumenti_Switch.IsToggled = Configurazione.TotaliDocumenti;
            FinConfigurazione_CopiaArticoloDoppioClick_Switch.IsToggled = Configurazione.CopiaArticoloDoppioClick;
            // This is the only entry among the switches. It is saved as a trimmed string, and
            // LeggiCampiDaApplication reads it back with a string cast.
            FinConfigurazione_UbicazioneDefault_Entry.Text = Configurazione.UbicazioneDefault;
            FinConfigurazione_EvadiPerMagazzinoRiga_Switch.IsToggled = Configurazione.EvadiPerMagazzinoRiga;
            FinConfigurazione_EliminaCaratteriSporchiDaBarcodeLotto_Switch.IsToggled = Configurazione.EliminaCaratteriSporchiDaBarcodeLotto;
        }

        /// <summary>
        /// PopAsync returns a task that is not awaited, so the handler returns as soon as the pop
        /// has started.
        /// </summary>
        private void FinConfigurazione_Chiudi_Button_Click(object sender, EventArgs e)
        {
            // Values reach Properties only in the save handler, so closing the page without saving
            // leaves the stored settings as they were.
            Navigation.PopAsync();
        }

        /// <summary>
        /// The steps run in this order: store every field, mark the connection as set, persist,
        /// reinitialise settings, reload the fields from Properties, then validate. Validation
        /// comes after storing, so text like "80a" for the port is saved first and rejected
        /// afterwards.
        /// </summary>
        private void FinConfigurazione_Salva_Button_Click(object sender, EventArgs e)
        {
            // Everything in the handler, the alerts included, is inside this try, so any exception
            // ends as a short alert with its message and no rethrow.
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
                    // If the entry's Text is null, Trim throws and the catch shows the message.
                    // Keys written before that point keep their new values.
                    Application.Current.Properties["Server_Apache"] = FinConfigurazione_Indirizzo_Entry.Text.Trim();
                }

                // Example: a port typed as " 8080 " is stored as "8080", reloaded as "8080", and
                // then passes int.TryParse in VerificaDati.
                if (Application.Current.Properties.ContainsKey("Server_Porta") == false)
                {
                    // The port is stored as a string. It is not converted to a number here.
                    Application.Current.Properties["Server_Porta"] = FinConfigurazione_Porta_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_Porta"] = FinConfigurazione_Porta_Entry.Text.Trim();
                }

                // User, password, terminal and company are each stored as trimmed strings with no
                // further checks, so an empty entry is saved as "".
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

                // The terminal value is never parsed, so letters are accepted and kept as typed.
                if (Application.Current.Properties.ContainsKey("Server_Terminalino") == false)
                {
                    // The terminal number is stored as text, exactly as entered apart from
                    // trimming.
                    Application.Current.Properties["Server_Terminalino"] = FinConfigurazione_Terminalino_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_Terminalino"] = FinConfigurazione_Terminalino_Entry.Text.Trim();
                }

                // The company is the last of the server fields. Every "Server_" key written here
                // is cast back to string by LeggiCampiDaApplication.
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
                    // A value such as "A12" is stored here without complaint. It is rejected only
                    // later, when VerificaDati parses the reloaded entry.
                    Application.Current.Properties["Server_BarcodeDa"] = FinConfigurazione_BarcodeDa_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_BarcodeDa"] = FinConfigurazione_BarcodeDa_Entry.Text.Trim();
                }

                // Nothing requires this bound to be greater than BarcodeDa. For example, Da "500"
                // with A "100" is stored and passes VerificaDati.
                if (Application.Current.Properties.ContainsKey("Server_BarcodeA") == false)
                {
                    Application.Current.Properties["Server_BarcodeA"] = FinConfigurazione_BarcodeA_Entry.Text.Trim();
                }
                else
                {
                    Application.Current.Properties["Server_BarcodeA"] = FinConfigurazione_BarcodeA_Entry.Text.Trim();
                }

                // The key is "GestioneIndirizzi", not the constructor's column name
                // GestioneIndirizziSpedizione. Any code reading the setting must use this key.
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

                // Lot switches are stored independently: LottiObbligatori or ScadenzeObbligatorie
                // can be saved as true while GestioneLotti is false, because no dependency between
                // them is checked here.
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

                // The same holds for locations: UbicazioniObbligatorie is stored as toggled
                // whatever InserimentoUbicazioni is set to.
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

                // The box (collo) and pallet switches are four separate keys. Numbering and the
                // matching Battezza switch are not tied together here.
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

                // RaggruppaQuantita and QuantitaAuto are stored as separate bools. Neither one
                // limits the other at save time.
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

                // Both barcode format switches, weight codes and GS1-128, can be stored as true
                // together, because no combination is rejected here.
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

                // The four Evasione switches are saved one by one with no exclusivity check, so
                // any number of them, including none, can end up true.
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

                // LayoutTablet is saved as a bool key, while the Tipo Layout text entry is not
                // saved at all.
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

                // These last two switches are stored after UbicazioneDefault, in the same order
                // the constructor fills them.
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

                // VerificaDati returns the literal "" on success, so an exact comparison with ""
                // is enough to tell success from failure.
                if (errorText != "")
                {
                    // The entered values stay stored even when the checks fail. Only this flag
                    // marks the connection settings as not usable.
                    Application.Current.Properties["SetParametriConnessione"] = false;

                    // This second write persists the false flag. Like the first call it is not
                    // awaited, so the two writes are only requested in order.
                    Application.Current.SavePropertiesAsync(); // Da chiamare esplicitamente

                    // DependencyService resolves the platform implementation of iMessage
                    // registered for the app, and the error text is passed to it unchanged, for
                    // example "Porta non valida".
                    DependencyService.Get<iMessage>().shortAlert(errorText);
                }
                else
                {
                    // The timestamp is updated only when verification succeeds.
                    UltimaConnessioneVerificataData = DateTime.Now;
                    
                    // This message appears only when both numeric checks pass.
                    // SetParametriConnessione then stays true, as set before the checks.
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

        /// <summary>
        /// Fills the fields from the saved Properties: entries from strings, switches from bools.
        /// Tipo Layout is not among the saved keys and keeps its text.
        /// </summary>
        private void LeggiCampiDaApplication()
        {
            // Proprieta refers to the same dictionary that Salva has just written, not to a copy.
            var Proprieta = Application.Current.Properties;
            // The cast throws InvalidCastException if the stored value is not a string, and a
            // missing key throws KeyNotFoundException. When called from Salva, every key read here
            // has just been written with the matching type, and any exception would reach Salva's
            // catch.
            FinConfigurazione_Indirizzo_Entry.Text = (string)Proprieta["Server_Apache"];
            FinConfigurazione_Porta_Entry.Text = (string)Proprieta["Server_Porta"];
            FinConfigurazione_Utente_Entry.Text = (string)Proprieta["Server_Utente"];
            FinConfigurazione_Password_Entry.Text = (string)Proprieta["Server_Password"];
            FinConfigurazione_Terminalino_Entry.Text = (string)Proprieta["Server_Terminalino"];
            FinConfigurazione_Azienda_Entry.Text = (string)Proprieta["Server_Azienda"];
            FinConfigurazione_BarcodeDa_Entry.Text = (string)Proprieta["Server_BarcodeDa"];
            FinConfigurazione_BarcodeA_Entry.Text = (string)Proprieta["Server_BarcodeA"];
            // Unboxes a bool. If a bool key held a string, the unboxing would throw, so these keys
            // must keep the bool type that Salva gives them.
            FinConfigurazione_GestioneIndirizzi_Switch.IsToggled = (bool)Proprieta["GestioneIndirizzi"];
            FinConfigurazione_SceltaMagazzino_Switch.IsToggled = (bool)Proprieta["SceltaMagazzino"];
            FinConfigurazione_GestioneLotti_Switch.IsToggled = (bool)Proprieta["GestioneLotti"];
            FinConfigurazione_LottiObbligatori_Switch.IsToggled = (bool)Proprieta["LottiObbligatori"];
            FinConfigurazione_ScadenzeObbligatorie_Switch.IsToggled = (bool)Proprieta["ScadenzeObbligatorie"];
            FinConfigurazione_InserimentoUbicazioni_Switch.IsToggled = (bool)Proprieta["InserimentoUbicazioni"];
            FinConfigurazione_UbicazioniObbligatorie_Switch.IsToggled = (bool)Proprieta["UbicazioniObbligatorie"];
            FinConfigurazione_GestioneColliQuantita_Switch.IsToggled = (bool)Proprieta["GestioneColliQuantita"];
            FinConfigurazione_NumeroCollo_Switch.IsToggled = (bool)Proprieta["NumeroCollo"];
            FinConfigurazione_BattezzaCollo_Switch.IsToggled = (bool)Proprieta["BattezzaCollo"];
            FinConfigurazione_NumeroPallet_Switch.IsToggled = (bool)Proprieta["NumeroPallet"];
            FinConfigurazione_BattezzaPallet_Switch.IsToggled = (bool)Proprieta["BattezzaPallet"];
            FinConfigurazione_RaggruppaQuantita_Switch.IsToggled = (bool)Proprieta["RaggruppaQuantita"];
            FinConfigurazione_QuantitaAuto_Switch.IsToggled = (bool)Proprieta["QuantitaAuto"];
            FinConfigurazione_CodiciAPeso_Switch.IsToggled = (bool)Proprieta["CodiciAPeso"];
            FinConfigurazione_CodiciGS1_128_Switch.IsToggled = (bool)Proprieta["CodiciGS1_128"];
            FinConfigurazione_EvasionePerCodice_Switch.IsToggled = (bool)Proprieta["EvasionePerCodice"];
            FinConfigurazione_EvasionePerBarcodeDa_Switch.IsToggled = (bool)Proprieta["EvasionePerBarcodeDa"];
            FinConfigurazione_EvasionePerUbicazione_Switch.IsToggled = (bool)Proprieta["EvasionePerUbicazione"];
            FinConfigurazione_EvasionePerTaglia_Switch.IsToggled = (bool)Proprieta["EvasionePerTaglia"];
            FinConfigurazione_FiltraPerUtente_Switch.IsToggled = (bool)Proprieta["FiltraPerUtente"];
            FinConfigurazione_LayoutTablet_Switch.IsToggled = (bool)Proprieta["LayoutTablet"];
            FinConfigurazione_AlimentaUbicazioni_Switch.IsToggled = (bool)Proprieta["AlimentaUbicazioni"];
            FinConfigurazione_NascondiBarcodeOrdine_Switch.IsToggled = (bool)Proprieta["NascondiBarcodeOrdine"];
            FinConfigurazione_TotaliDocumenti_Switch.IsToggled = (bool)Proprieta["TotaliDocumenti"];
            FinConfigurazione_CopiaArticoloDoppioClick_Switch.IsToggled = (bool)Proprieta["CopiaArticoloDoppioClick"];
            // UbicazioneDefault is the one string key among the bool keys, and it matches how
            // Salva stores it.
            FinConfigurazione_UbicazioneDefault_Entry.Text = (string)Proprieta["UbicazioneDefault"];
            FinConfigurazione_EvadiPerMagazzinoRiga_Switch.IsToggled = (bool)Proprieta["EvadiPerMagazzinoRiga"];
            FinConfigurazione_EliminaCaratteriSporchiDaBarcodeLotto_Switch.IsToggled = (bool)Proprieta["EliminaCaratteriSporchiDaBarcodeLotto"];
        }

        /// <summary>
        /// "" when the port and the barcode range are whole numbers, otherwise the message to show.
        /// </summary>
        private string VerificaDati()
        {
            // Numero is only a required out target. The parsed values are discarded, because only
            // success or failure counts.
            int Numero;
            // int.TryParse returns false for null, for "" and for text such as "80a". With the
            // default style it allows surrounding spaces and a sign, so "+21" and "-1" pass. No
            // port range is checked: any value an int can hold is accepted.
            if (!int.TryParse(FinConfigurazione_Porta_Entry.Text, out Numero))
            {
                // The port is checked first, so when the port and the barcodes are both invalid
                // only this message is returned.
                return "Porta non valida";
            }
            // With the short-circuit ||, BarcodeA is parsed only when BarcodeDa succeeds. Example:
            // Da "12", A "x" fails on the second parse, and Da "x" fails without reading A.
            if (!int.TryParse(FinConfigurazione_BarcodeDa_Entry.Text, out Numero) || !int.TryParse(FinConfigurazione_BarcodeA_Entry.Text, out Numero))
            {
                return "Barcode Da / Barcode A non validi";
            }
            // Success is signalled by the empty string that Salva compares against.
            return "";
        }

        /// <summary>
        /// Unlike Salva, this handler has no try block, so an exception from the database call is
        /// not turned into an alert.
        /// </summary>
        private void FinConfigurazione_CreaClientiTest_Button_Click(object sender, EventArgs e)
        {
            // The seed holds 501.00001 and 501.00002, so the test customers follow from 3.
            App.Database.CreaClientiTest(3, 100);
        }
        
        /// <summary>
        /// The Completed handlers move focus to the next entry in the same order as the fields
        /// appear on the page, so the keyboard's done key walks through the form.
        /// </summary>
        private void FinConfigurazione_Indirizzo_Entry_Completed(Object sender, System.EventArgs e)
        {
            // Focus moves on whatever was typed. Text is never checked here, only by VerificaDati
            // after a save.
            FinConfigurazione_Porta_Entry.Focus();
        }

        /// <summary>
        /// Moving away from the port does not parse it, so a non-numeric port is reported only when
        /// Salva is pressed.
        /// </summary>
        private void FinConfigurazione_Porta_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_Utente_Entry.Focus();
        }

        /// <summary>
        /// The user entry passes focus to the password, which is the next field stored by Salva.
        /// </summary>
        private void FinConfigurazione_Utente_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_Password_Entry.Focus();
        }

        /// <summary>
        /// Password is followed by the terminal entry, in the same order the constructor and Salva
        /// use.
        /// </summary>
        private void FinConfigurazione_Password_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_Terminalino_Entry.Focus();
        }

        /// <summary>
        /// The terminal entry passes focus to the company entry.
        /// </summary>
        private void FinConfigurazione_Terminalino_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_Azienda_Entry.Focus();
        }

        /// <summary>
        /// After the company, focus goes to the start of the barcode range.
        /// </summary>
        private void FinConfigurazione_Azienda_Entry_Completed(Object sender, System.EventArgs e)
        {
            FinConfigurazione_BarcodeDa_Entry.Focus();
        }

        /// <summary>
        /// The two range bounds are visited one after the other, but their relative order is never
        /// compared.
        /// </summary>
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

        /// <summary>
        /// UbicazioneDefault sits among the switches in the constructor and in Salva, yet in the
        /// focus chain it comes right after Tipo Layout.
        /// </summary>
        private void FinConfigurazione_TipoLayout_Entry_Completed(Object sender, System.EventArgs e)
        {
            // The default location entry has no Completed handler, so the focus chain ends at this
            // field.
            FinConfigurazione_UbicazioneDefault_Entry.Focus();
        }
    }
}
