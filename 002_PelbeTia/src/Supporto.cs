using System;
using System.Collections.Generic;
using System.Globalization;

namespace PelbeTia
{
    /// <summary>
    /// Helpers shared by the pages: English texts for the IRDENG layout, barcode decoding
    /// (GS1-128 and weighted EAN-13) and short expiry dates typed on the terminal.
    /// </summary>
    public static class Supporto
    {
        #region Traduzione

        // Italian text as the pages pass it -> English text for IRDENG.
        private static readonly Dictionary<string, string> Inglese = new Dictionary<string, string>
        {
            // Titoli e pulsanti dei messaggi
            { "Attenzione", "Warning" },
            { "Errore", "Error" },
            { "Conferma", "Confirm" },
            { "SI", "YES" },
            { "Annulla", "Cancel" },
            // MainPage
            { "Emissione documenti", "Issue documents" },
            { "Evasione ordini", "Order fulfilment" },
            { "Riscontro Bolle", "Delivery note check" },
            { "Lista ordini", "Order list" },
            { "Lista Bolle", "Delivery note list" },
            { "Lista bolle", "Delivery note list" },
            { "Visione prezzi", "Price check" },
            { "Invio dati veloce", "Quick data send" },
            { "Sincronizza", "Synchronise" },
            { "Sincronizzo...", "Synchronising..." },
            { "Aggiorna Articoli e Bolle", "Update items and delivery notes" },
            { "Configurazione", "Configuration" },
            { "Attesa altri connessi...", "Waiting for other connected devices..." },
            { "Autenticato...", "Authenticated..." },
            { "Utente e Password errati!!!", "Wrong user or password!!!" },
            { "Errore lato SERVER", "SERVER side error" },
            { "Errore pacchetto", "Packet error" },
            { "Errore pacchetto!!!", "Packet error!!!" },
            { "Connessione caduta", "Connection lost" },
            { "Connessione Caduta", "Connection lost" },
            { "Connessione Caduta - ATTENZIONE potrebbero duplicarsi i dati al prossimo invio!", "Connection lost - WARNING the data may be duplicated on the next send!" },
            { "Invio...", "Sending..." },
            { "Invio OK...", "Sent OK..." },
            { "Autenticazione pacchetto fallita", "Packet authentication failed" },
            { "Ultimo pacchetto errato", "Last packet is wrong" },
            { "Sincronizzazione", "Synchronisation" },
            { "Sincronizzazione completa", "Synchronisation complete" },
            // FinPassword
            { "Autenticazione", "Authentication" },
            { "Inserire Password", "Enter password" },
            { "Invia", "Send" },
            { "Chiudi", "Close" },
            { "Password non riconosciuta", "Password not recognised" },
            // ListaOrdini, SceltaMagazzino, VisionePrezzi
            { "Scegli", "Choose" },
            { "Filtro", "Filter" },
            { "Ordine", "Order" },
            { "Data", "Date" },
            { "Note", "Notes" },
            { "Scelta Magazzino", "Choose warehouse" },
            { "Prezzo", "Price" },
            { "Giacenza", "Stock" },
            { "Inserire Barcode articolo", "Enter item barcode" },
            { "Nessun articolo trovato", "No item found" },
            // EmissioneDocumenti e OrdineCliente: etichette e colonne
            { "Sigla Doc.", "Doc. type" },
            { "Magaz.", "Wareh." },
            { "A Magaz.", "To wareh." },
            { "Cliente", "Customer" },
            { "Fornit.", "Supplier" },
            { "Numero", "Number" },
            { "del", "dated" },
            { "Qtà", "Qty" },
            { "Chiudi e Invia", "Close and send" },
            { "Non Trovato", "Not found" },
            { "Codice", "Code" },
            { "Colli", "Packages" },
            { "Descrizione", "Description" },
            { "Lotto", "Lot" },
            { "Scadenza", "Expiry" },
            { "Ubicazione", "Location" },
            { "A Ubicazione", "To location" },
            { "Mag", "Wh" },
            { "Ubi", "Loc" },
            { "Collo", "Package" },
            { "UdM C", "Pkg UoM" },
            { "UdM P", "Pallet UoM" },
            // EmissioneDocumenti e OrdineCliente: messaggi
            { "Magazzino configurato NON trovato in lista", "Configured warehouse NOT found in the list" },
            { "Devi inserire prima un Barcode", "You must enter a barcode first" },
            { "Devi inserire il numero documento", "You must enter the document number" },
            { "Devi inserire la data documento", "You must enter the document date" },
            { "Il Magazzino di Partenza NON è presente", "The source warehouse is missing" },
            { "Il Magazzino di Destinazione NON è presente (obbligatorio per BD)", "The destination warehouse is missing (required for BD)" },
            { "'Ubic' e 'A Ubic.' devono essere differenti.", "'Loc.' and 'To loc.' must be different." },
            { "Devi inserire il Magazzino di Destinazione", "You must enter the destination warehouse" },
            { "NON puoi inserire lo stesso Magazzino", "You can NOT enter the same warehouse" },
            { "Devi inserire il cliente/fornitore", "You must enter the customer/supplier" },
            { "Barcode non trovato!", "Barcode not found!" },
            { "Barcode non trovato, vuoi inserirlo lo stesso?", "Barcode not found, do you want to insert it anyway?" },
            { "Questo articolo richiede il Lotto", "This item requires the lot" },
            { "Questo articolo richiede la Data Scadenza", "This item requires the expiry date" },
            { "L'Ubicazione è obbligatoria", "The location is required" },
            { "La Quantità non è valida", "The quantity is not valid" },
            { "Il numero Colli non è valido", "The number of packages is not valid" },
            { "La Data Scadenza non è valida", "The expiry date is not valid" },
            { "Sei sicuro di voler eliminare la riga selezionata?", "Are you sure you want to delete the selected row?" },
            { "Sei sicuro di voler eliminare la riga dalla tua lista?", "Are you sure you want to remove the row from your list?" },
            { "Solo le righe che hai inserito tu si possono cancellare", "Only the rows you entered can be deleted" },
            { "Magazzino NON è presente", "The warehouse is missing" },
            { "Devi inserire prima UDM Collo", "You must enter the package unit first" },
            { "Devi inserire il numero Ordine", "You must enter the order number" },
            { "Devi inserire la data Ordine", "You must enter the order date" },
            { "Devi inserire il cliente", "You must enter the customer" },
            { "Barcode non trovato da evadere", "Barcode not found among the lines to fulfil" },
            { " con questa quantità", " with this quantity" },
            { ", vuoi inserirlo lo stesso?", ", do you want to insert it anyway?" },
            { "Non tutte le righe sono state evase, vuoi uscire lo stesso?", "Not all rows have been fulfilled, do you want to exit anyway?" },
            // AlimentaArticoli
            { "Devi inserire un Barcode valido!", "You must enter a valid barcode!" },
            { "Questo Alias esiste già per questo Articolo!", "This alias already exists for this item!" },
            { "Questo Alias esiste già per l'articolo", "This alias already exists for item" },
            { "vuoi inserirlo lo stesso ?", "do you want to insert it anyway?" },
        };

        /// <summary>
        /// English text for the IRDENG layout; any other layout, and any text not in the table,
        /// gets the text back unchanged.
        /// </summary>
        public static string Traduzione(string tipoLayout, string testo)
        {
            if (testo == null || !string.Equals((tipoLayout ?? "").Trim(), "IRDENG", StringComparison.OrdinalIgnoreCase))
                return testo;

            string tradotto;
            if (Inglese.TryGetValue(testo, out tradotto))
                return tradotto;

            // "[articolo/barcode] messaggio" (OrdineCliente, TWOWAY): the prefix stays as it is.
            int fine = testo.IndexOf("] ", StringComparison.Ordinal);
            if (testo.StartsWith("[") && fine > 0 && Inglese.TryGetValue(testo.Substring(fine + 2), out tradotto))
                return testo.Substring(0, fine + 2) + tradotto;

            return testo;
        }

        #endregion

        #region Barcode

        private const char GS = (char)29;   // FNC1 / group separator of the raw GS1 form

        // Quantities go to the Qtà entries, which the pages parse under it-IT: comma decimals.
        private static readonly NumberFormatInfo FormatoQuantita = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "" };

        // GS1 application identifiers read here: maximum length and whether it is fixed.
        private static readonly Dictionary<string, KeyValuePair<int, bool>> AI = new Dictionary<string, KeyValuePair<int, bool>>
        {
            { "01", new KeyValuePair<int, bool>(14, true) },    // GTIN -> codice
            { "10", new KeyValuePair<int, bool>(20, false) },   // lotto
            { "17", new KeyValuePair<int, bool>(6, true) },     // scadenza
            { "30", new KeyValuePair<int, bool>(8, false) },    // pezzi -> quantita
            { "37", new KeyValuePair<int, bool>(8, false) },    // pezzi contenuti -> quantita
            { "3100", new KeyValuePair<int, bool>(6, true) },   // peso netto kg, n decimali
            { "3101", new KeyValuePair<int, bool>(6, true) },
            { "3102", new KeyValuePair<int, bool>(6, true) },
            { "3103", new KeyValuePair<int, bool>(6, true) },
            { "3104", new KeyValuePair<int, bool>(6, true) },
            { "3105", new KeyValuePair<int, bool>(6, true) },
        };

        /// <summary>
        /// Decodes a scanned barcode. With codiciGS1_128 a GS1-128 string (raw or with the AIs in
        /// parentheses) gives code, quantity (310n weight or 30/37 count), lot and expiry; with
        /// codiciAPeso a weighted EAN-13 (prefix 2) gives code and weight in kg. Parts not decoded
        /// are "", and codice is "" when the barcode is neither, so callers keep the scanned text.
        /// </summary>
        public static void AnalizzaBarcode(string barcode, out string codice, out string quantita, out string lotto, out string scadenza, bool codiciAPeso, bool codiciGS1_128)
        {
            codice = "";
            quantita = "";
            lotto = "";
            scadenza = "";
            string testo = (barcode ?? "").Trim();
            if (testo == "")
                return;

            if (codiciGS1_128 && AnalizzaGS1(testo, out codice, out quantita, out lotto, out scadenza))
                return;
            codice = quantita = lotto = scadenza = "";

            if (codiciAPeso && AnalizzaPeso(testo, out codice, out quantita))
                return;
            codice = quantita = "";
        }

        // GS1-128: true when an item code (AI 01) was read. Parsing stops at the first
        // unknown AI or bad value; what was read before it is kept.
        private static bool AnalizzaGS1(string testo, out string codice, out string quantita, out string lotto, out string scadenza)
        {
            codice = quantita = lotto = scadenza = "";
            string peso = "", pezzi = "";

            // Symbology identifier (]C1, ]d2, ]Q3 ...) and leading FNC1
            if (testo.StartsWith("]"))
                testo = testo.Length > 3 ? testo.Substring(3) : "";
            testo = testo.TrimStart(GS);
            bool parentesi = testo.StartsWith("(");

            int pos = 0;
            while (pos < testo.Length)
            {
                string ai = null;
                string valore;
                KeyValuePair<int, bool> formato = default(KeyValuePair<int, bool>);
                if (parentesi)
                {
                    // "(AI)valore": the value runs to the next parenthesis
                    int chiusa = testo.IndexOf(')', pos);
                    if (testo[pos] != '(' || chiusa < 0)
                        break;
                    ai = testo.Substring(pos + 1, chiusa - pos - 1);
                    if (!AI.TryGetValue(ai, out formato))
                        break;
                    int prossima = testo.IndexOf('(', chiusa);
                    if (prossima < 0)
                        prossima = testo.Length;
                    valore = testo.Substring(chiusa + 1, prossima - chiusa - 1).Replace(GS.ToString(), "").Trim();
                    pos = prossima;
                }
                else
                {
                    // Raw: 2-digit AIs first, then the 4-digit 310n
                    if (pos + 2 <= testo.Length && AI.TryGetValue(testo.Substring(pos, 2), out formato))
                        ai = testo.Substring(pos, 2);
                    else if (pos + 4 <= testo.Length && AI.TryGetValue(testo.Substring(pos, 4), out formato))
                        ai = testo.Substring(pos, 4);
                    else
                        break;
                    pos += ai.Length;
                    if (formato.Value)
                    {
                        valore = testo.Substring(pos, Math.Min(formato.Key, testo.Length - pos));
                        pos += valore.Length;
                    }
                    else
                    {
                        int fine = testo.IndexOf(GS, pos);
                        if (fine < 0)
                            fine = testo.Length;
                        valore = testo.Substring(pos, fine - pos);
                        pos = fine;
                    }
                    // a separator may follow a fixed field too
                    while (pos < testo.Length && testo[pos] == GS)
                        pos++;
                }

                if (formato.Value ? valore.Length != formato.Key : valore.Length == 0 || valore.Length > formato.Key)
                    break;

                if (ai == "01")
                {
                    if (!CifraControlloValida(valore))
                        break;
                    codice = valore;
                }
                else if (ai == "10")
                {
                    lotto = valore;
                }
                else if (ai == "30" || ai == "37")
                {
                    if (!SoloCifre(valore))
                        break;
                    pezzi = FormattaQuantita(decimal.Parse(valore, CultureInfo.InvariantCulture));
                }
                else if (ai.StartsWith("310"))
                {
                    if (!SoloCifre(valore))
                        break;
                    int decimali = ai[3] - '0';
                    peso = FormattaQuantita(decimal.Parse(valore, CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, decimali));
                }
                else if (ai == "17")
                {
                    scadenza = DataGS1(valore);
                    if (scadenza == null)
                        break;
                }
            }

            quantita = peso != "" ? peso : pezzi;
            scadenza = scadenza ?? "";
            return codice != "";
        }

        // Weighted in-store EAN-13: 2 CCCCCC PPPPP K (code, grams, check digit).
        private static bool AnalizzaPeso(string testo, out string codice, out string quantita)
        {
            codice = quantita = "";
            if (testo.Length != 13 || testo[0] != '2' || !SoloCifre(testo) || !CifraControlloValida(testo))
                return false;
            codice = testo.Substring(1, 6);
            quantita = FormattaQuantita(int.Parse(testo.Substring(7, 5), CultureInfo.InvariantCulture) / 1000m);
            return true;
        }

        // YYMMDD -> dd/MM/yyyy; day 00 is the last day of the month. null when not a date.
        private static string DataGS1(string valore)
        {
            if (!SoloCifre(valore))
                return null;
            int anno = 2000 + int.Parse(valore.Substring(0, 2));
            int mese = int.Parse(valore.Substring(2, 2));
            int giorno = int.Parse(valore.Substring(4, 2));
            if (mese < 1 || mese > 12)
                return null;
            if (giorno == 0)
                giorno = DateTime.DaysInMonth(anno, mese);
            if (giorno > DateTime.DaysInMonth(anno, mese))
                return null;
            return FormattaData(anno, mese, giorno);
        }

        // Zero is left "" so the page keeps its default quantity of 1.
        private static string FormattaQuantita(decimal valore)
        {
            return valore == 0 ? "" : valore.ToString("0.######", FormatoQuantita);
        }

        // GTIN / EAN check digit (last digit), weights 3,1,3... from the right.
        private static bool CifraControlloValida(string cifre)
        {
            if (cifre.Length < 2 || !SoloCifre(cifre))
                return false;
            int somma = 0;
            for (int i = cifre.Length - 2, peso = 3; i >= 0; i--, peso = 4 - peso)
                somma += (cifre[i] - '0') * peso;
            return (10 - somma % 10) % 10 == cifre[cifre.Length - 1] - '0';
        }

        private static bool SoloCifre(string testo)
        {
            if (testo.Length == 0)
                return false;
            foreach (char c in testo)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }

        #endregion

        #region Date

        /// <summary>
        /// Expiry typed in short form to dd/MM/yyyy: "3112" (current year), "311225", "31122025",
        /// "31/12/25", "31-12-2025", "31.12.25". "" stays ""; text that is not a valid date comes
        /// back unchanged, so the page's own check refuses it.
        /// </summary>
        public static string DataBreve(string text)
        {
            string testo = (text ?? "").Trim();
            if (testo == "")
                return "";

            string g, m, a;
            string[] parti = testo.Split('/', '-', '.');
            if (parti.Length == 1)
            {
                if (!SoloCifre(testo) || (testo.Length != 4 && testo.Length != 6 && testo.Length != 8))
                    return text;
                g = testo.Substring(0, 2);
                m = testo.Substring(2, 2);
                a = testo.Substring(4);
            }
            else if (parti.Length == 2 || parti.Length == 3)
            {
                g = parti[0];
                m = parti[1];
                a = parti.Length == 3 ? parti[2] : "";
                if (g.Length > 2 || m.Length > 2 || !SoloCifre(g) || !SoloCifre(m) || (a != "" && !SoloCifre(a)))
                    return text;
            }
            else
            {
                return text;
            }

            int anno;
            if (a.Length == 0)
                anno = DateTime.Today.Year;
            else if (a.Length == 2)
                anno = 2000 + int.Parse(a);
            else if (a.Length == 4)
                anno = int.Parse(a);
            else
                return text;

            int mese = int.Parse(m);
            int giorno = int.Parse(g);
            if (anno < 1 || mese < 1 || mese > 12 || giorno < 1 || giorno > DateTime.DaysInMonth(anno, mese))
                return text;
            return FormattaData(anno, mese, giorno);
        }

        private static string FormattaData(int anno, int mese, int giorno)
        {
            return new DateTime(anno, mese, giorno).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
