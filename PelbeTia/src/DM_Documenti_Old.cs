/*
 * Copies the operator's settings from Application.Current.Properties into the first configuration
 * row and writes that row back through App.Database. Every key is read with a direct cast. A key
 * missing from Properties throws KeyNotFoundException, and a value of another type throws
 * InvalidCastException, so all keys must have been saved before this runs. Text fields are cast to
 * string, while the port and barcode bounds are parsed from text by LeggiNumero. The switches must
 * be stored as real booleans.
 */
using Xamarin.Forms;

namespace PelbeTia
{
    public static class DM_Documenti_Old
    {
        /// <summary>
        /// Hands the settings saved in Application.Current.Properties on to the configuration row,
        /// the table every page reads. The row is updated in place, so what the page does not save
        /// (UltimaSigla, TipoLayout) is kept. A port or barcode bound that is not a number keeps the
        /// row's previous value; VerificaDati reports it.
        /// </summary>
        public static void InizializzaImpostazioni()
        {
            // Properties is the Forms dictionary that persists across runs; its indexer throws for
            // a key that was never stored.
            var Proprieta = Application.Current.Properties;
            // Indexing with [0] needs at least one row in the table; an empty result throws here,
            // before any setting is read. Only the first row is taken.
            ConfigurazioneTable Configurazione = App.Database.GetConfigurazioneTable()[0];

            // A string cast lets null through, so a stored null becomes a null field in the row
            // instead of an error.
            Configurazione.Indirizzo = (string)Proprieta["Server_Apache"];
            Configurazione.Porta = LeggiNumero((string)Proprieta["Server_Porta"], Configurazione.Porta);
            Configurazione.Utente = (string)Proprieta["Server_Utente"];
            Configurazione.Password = (string)Proprieta["Server_Password"];
            Configurazione.Terminalino = (string)Proprieta["Server_Terminalino"];
            Configurazione.Azienda = (string)Proprieta["Server_Azienda"];
            Configurazione.BarcodeDa = LeggiNumero((string)Proprieta["Server_BarcodeDa"], Configurazione.BarcodeDa);
            Configurazione.BarcodeA = LeggiNumero((string)Proprieta["Server_BarcodeA"], Configurazione.BarcodeA);
            // Unboxing to bool throws on null as well as on any other type, so each of these
            // switches must hold a stored true or false.
            Configurazione.GestioneIndirizziSpedizione = (bool)Proprieta["GestioneIndirizzi"];
            Configurazione.SceltaMagazzino = (bool)Proprieta["SceltaMagazzino"];
            Configurazione.GestioneLotti = (bool)Proprieta["GestioneLotti"];
            Configurazione.LottiObbligatori = (bool)Proprieta["LottiObbligatori"];
            Configurazione.ScadenzeObbligatorie = (bool)Proprieta["ScadenzeObbligatorie"];
            Configurazione.InserimentoUbicazioni = (bool)Proprieta["InserimentoUbicazioni"];
            Configurazione.UbicazioniObbligatorie = (bool)Proprieta["UbicazioniObbligatorie"];
            Configurazione.GestioneColliQuantita = (bool)Proprieta["GestioneColliQuantita"];
            Configurazione.NumeroCollo = (bool)Proprieta["NumeroCollo"];
            Configurazione.BattezzaCollo = (bool)Proprieta["BattezzaCollo"];
            Configurazione.NumeroPallet = (bool)Proprieta["NumeroPallet"];
            Configurazione.BattezzaPallet = (bool)Proprieta["BattezzaPallet"];
            Configurazione.RaggruppaQuantita = (bool)Proprieta["RaggruppaQuantita"];
            Configurazione.QuantitaAuto = (bool)Proprieta["QuantitaAuto"];
            Configurazione.CodiciAPeso = (bool)Proprieta["CodiciAPeso"];
            Configurazione.CodiciGS1_128 = (bool)Proprieta["CodiciGS1_128"];
            Configurazione.EvasionePerCodice = (bool)Proprieta["EvasionePerCodice"];
            Configurazione.EvasionePerBarcodeDa = (bool)Proprieta["EvasionePerBarcodeDa"];
            Configurazione.EvasionePerUbicazione = (bool)Proprieta["EvasionePerUbicazione"];
            Configurazione.EvasionePerTaglia = (bool)Proprieta["EvasionePerTaglia"];
            Configurazione.FiltraPerUtente = (bool)Proprieta["FiltraPerUtente"];
            Configurazione.LayoutTablet = (bool)Proprieta["LayoutTablet"];
            Configurazione.AlimentaUbicazioni = (bool)Proprieta["AlimentaUbicazioni"];
            Configurazione.NascondiBarcodeOrdine = (bool)Proprieta["NascondiBarcodeOrdine"];
            Configurazione.TotaliDocumenti = (bool)Proprieta["TotaliDocumenti"];
            Configurazione.CopiaArticoloDoppioClick = (bool)Proprieta["CopiaArticoloDoppioClick"];
            Configurazione.UbicazioneDefault = (string)Proprieta["UbicazioneDefault"];
            Configurazione.EvadiPerMagazzinoRiga = (bool)Proprieta["EvadiPerMagazzinoRiga"];
            Configurazione.EliminaCaratteriSporchiDaBarcodeLotto = (bool)Proprieta["EliminaCaratteriSporchiDaBarcodeLotto"];

            // The row is written only once, at the end, so nothing is saved if any read above
            // throws.
            App.Database.SaveConfigurazioneTable(Configurazione);
        }

        /// <summary>
        /// Turns the text of a numeric setting into an int, falling back to the value already in
        /// the row.
        /// </summary>
        private static int LeggiNumero(string Testo, int ValorePrecedente)
        {
            int Numero;
            // TryParse uses the current culture and accepts surrounding spaces and a sign. "8080"
            // gives 8080 and " -1 " gives -1. null, "", "80a" or a number beyond the int range
            // return ValorePrecedente.
            return int.TryParse(Testo, out Numero) ? Numero : ValorePrecedente;
        }
    }
}
