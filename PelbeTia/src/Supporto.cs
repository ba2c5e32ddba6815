/*
 * Static helpers the pages call with plain strings: a table lookup for fixed UI texts, a barcode
 * decoder that fills four out strings, and a parser for expiry dates typed in short form. The
 * barcode and date paths share the private helpers. SoloCifre is checked before every integer
 * parse, so int.Parse never sees letters or signs. FormattaData is the one place where a day,
 * month and year become text, and it returns "" for an impossible date so callers can test for
 * failure. No state is kept beyond the read-only table and number format, so the methods can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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
            { "Lista Bolle", "Delivery note list" },
            { "Lista bolle", "Delivery note list" },
            { "Visione prezzi", "Price check" },
            { "Invio dati veloce", "Quick data send" },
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
            // Set by TryGetValue only when the text is in the table.
            string Tradotto;
            // The layout name is compared ignoring case, but the text must match a key exactly;
            // that is why the table has separate entries such as "Lista Bolle" and "Lista bolle".
            // The null check comes first because TryGetValue throws on a null key.
            if (testo != null && string.Equals(tipoLayout, "IRDENG", StringComparison.OrdinalIgnoreCase) && Inglese.TryGetValue(testo, out Tradotto))
            {
                return Tradotto;
            }
            // Reached for another layout, for null and for any text not in the table.
            return testo;
        }

        #endregion

        #region Barcode

        // Group separator (FNC1) that ends a variable-length GS1 field.
        private const char GS = (char)29;

        // Quantities go to the Qtà entries, which the pages parse under it-IT: comma decimals.
        private static readonly NumberFormatInfo FormatoQuantita = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "" };

        /// <summary>
        /// Decodes a scanned barcode. With codiciGS1_128 a raw GS1-128 string gives code (AI 01),
        /// lot (10), expiry (17) and the 310n weight as quantity; with codiciAPeso a weighted
        /// EAN-13 (prefix 2) gives code and weight in kg. Parts not decoded are "", and codice is
        /// "" when the barcode is neither, so callers keep the scanned text.
        /// </summary>
        public static void AnalizzaBarcode(string barcode, out string codice, out string quantita, out string lotto, out string scadenza, bool codiciAPeso, bool codiciGS1_128)
        {
            // Every out is set to "" first, so all return paths leave them assigned and callers
            // can test codice against "".
            codice = "";
            quantita = "";
            lotto = "";
            scadenza = "";
            // GS1 decoding comes first. When it finds no code, control falls through to the
            // weighted-EAN check.
            if (codiciGS1_128)
            {
                // Fields go into locals and are copied to the outs only when an AI 01 code was
                // read. A lot, expiry or weight read without a code is dropped, and the
                // weighted-EAN check still gets a clean start.
                string Codice = "";
                string Quantita = "";
                string Lotto = "";
                string Scadenza = "";
                // The fields are read in turn; an unknown AI or a bad value stops the reading and
                // what was read before it is kept.
                bool Valido = true;
                // Index of the next field in barcode; each branch below moves it past what it
                // consumed.
                int Pos = 0;
                // A null barcode throws here, or in the EAN check, whenever the matching flag is
                // on. Each branch either advances Pos or clears Valido, so the loop always ends.
                while (Valido && Pos < barcode.Length)
                {
                    // Resto is the unread tail, so every AI test is a StartsWith on it.
                    string Resto = barcode.Substring(Pos);
                    // A separator between fields is skipped one character at a time.
                    if (Resto[0] == GS)
                    {
                        Pos = Pos + 1;
                    }
                    else if (Resto.StartsWith("01") && Resto.Length >= 16)
                    {
                        // AI 01 is fixed length: the next 14 characters are the item code.
                        // Example: "0108012345678901" gives Codice "08012345678901" and moves Pos
                        // 16 characters on.
                        Codice = Resto.Substring(2, 14);
                        Pos = Pos + 16;
                    }
                    else if (Resto.StartsWith("10"))
                    {
                        // AI 10 is variable length, so the lot runs to the next GS or to the end
                        // of the string. Fine is at least 2 because Resto starts with "10", so Pos
                        // always advances. Example: "10ABC" + GS + "17251231" gives Lotto "ABC"
                        // and leaves Pos on the GS, which the first branch then skips.
                        int Fine = Resto.IndexOf(GS);
                        if (Fine < 0)
                        {
                            Fine = Resto.Length;
                        }
                        // Fine - 2 drops the two AI digits from the length. A GS right after "10"
                        // gives an empty lot.
                        Lotto = Resto.Substring(2, Fine - 2);
                        Pos = Pos + Fine;
                    }
                    else if (Resto.StartsWith("17") && Resto.Length >= 8)
                    {
                        // AI 17 is six characters, YYMMDD. An unreadable date clears Valido, which
                        // ends the loop; the step of 8 then no longer matters.
                        Scadenza = DataGS1(Resto.Substring(2, 6));
                        Valido = Scadenza != "";
                        Pos = Pos + 8;
                    }
                    else if (Resto.StartsWith("310") && Resto.Length >= 10 && Resto[3] <= '5' && SoloCifre(Resto.Substring(3, 7)))
                    {
                        // In AI 310n the fourth digit n is the number of decimals, held to 0 to 5
                        // by the check above. The next six digits are the net weight in kg.
                        // Example: "3103001250" gives 1250 / 10^3 = 1.25, formatted "1,25".
                        int Decimali = Resto[3] - '0';
                        // Math.Pow is exact for powers of ten up to 10^5, so the cast to decimal
                        // gives an exact divisor.
                        Quantita = FormattaQuantita(decimal.Parse(Resto.Substring(4, 6), CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, Decimali));
                        Pos = Pos + 10;
                    }
                    else
                    {
                        // Any other start ends decoding, including 01 or 17 with too few
                        // characters left. Fields read before this point are kept.
                        Valido = false;
                    }
                }
                // The code decides: with no AI 01 the outs stay "".
                if (Codice != "")
                {
                    codice = Codice;
                    quantita = Quantita;
                    lotto = Lotto;
                    scadenza = Scadenza;
                    return;
                }
            }
            // Weighted in-store EAN-13: 2 CCCCCC PPPPP K (code, grams, check digit).
            if (codiciAPeso && barcode.Length == 13 && barcode[0] == '2' && SoloCifre(barcode))
            {
                // Layout 2 CCCCCC PPPPP K, with the last digit not read. Example: "2123456012505"
                // gives codice "123456" and 01250 grams, which is 1.25 kg, so quantita "1,25".
                codice = barcode.Substring(1, 6);
                // A weight of 00000 becomes 0, which FormattaQuantita leaves as "", so the page
                // keeps its own quantity.
                quantita = FormattaQuantita(int.Parse(barcode.Substring(7, 5), CultureInfo.InvariantCulture) / 1000m);
            }
        }

        // YYMMDD -> dd/MM/yyyy; day 00 is the last day of the month. "" when not a date.
        private static string DataGS1(string Valore)
        {
            string Data = "";
            // Only digits reach int.Parse; a value such as "25AB31" gives "".
            if (SoloCifre(Valore))
            {
                // Two-digit years always map into 2000 to 2099: "251231" gives 31/12/2025.
                int Anno = 2000 + int.Parse(Valore.Substring(0, 2));
                int Mese = int.Parse(Valore.Substring(2, 2));
                int Giorno = int.Parse(Valore.Substring(4, 2));
                // Day 00 is replaced only for a real month. DaysInMonth would throw on month 00 or
                // 13, and for those months FormattaData returns "" anyway. Example: "250200" gives
                // 28/02/2025.
                if (Giorno == 0 && Mese >= 1 && Mese <= 12)
                {
                    Giorno = DateTime.DaysInMonth(Anno, Mese);
                }
                Data = FormattaData(Anno, Mese, Giorno);
            }
            return Data;
        }

        // Zero is left "" so the page keeps its default quantity of 1.
        private static string FormattaQuantita(decimal Valore)
        {
            string Quantita = "";
            // Comparing with 0 also catches values such as "000000", which parse to zero.
            if (Valore != 0)
            {
                // Up to six decimals with trailing zeros dropped, a comma as the separator and no
                // grouping: 1250.5 gives "1250,5" and 2.000 gives "2".
                Quantita = Valore.ToString("0.######", FormatoQuantita);
            }
            return Quantita;
        }

        private static bool SoloCifre(string Testo)
        {
            // Empty text fails, which protects the int.Parse calls that follow. Only ASCII 0-9
            // count, unlike char.IsDigit, which also accepts digits of other scripts that
            // int.Parse would reject.
            return Testo.Length > 0 && Testo.All(c => c >= '0' && c <= '9');
        }

        #endregion

        #region Date

        /// <summary>
        /// Expiry typed in short form to dd/MM/yyyy: "3112" (current year), "311225", "31122025",
        /// "31/12", "31/12/25", "31-12-2025", "31.12.25". "" stays ""; text that is not a valid
        /// date comes back unchanged, so the page's own check refuses it.
        /// </summary>
        public static string DataBreve(string text)
        {
            // Data starts as the typed text, so every path that does not build a date returns the
            // input unchanged.
            string Data = text;
            string Giorno = "";
            string Mese = "";
            string Anno = "";
            // text must not be null. All three characters act as separators, so a mixed form such
            // as "31/12-25" also splits into three parts.
            string[] Parti = text.Split('/', '-', '.');
            // With no separator the length decides: 4 is ddMM, 6 ddMMyy and 8 ddMMyyyy, and the
            // year is whatever follows the first four characters. Example: "311225" gives day
            // "31", month "12", year "25". Lengths 0, 5 or 7 leave the parts empty, so "" stays
            // "".
            if (Parti.Length == 1 && (text.Length == 4 || text.Length == 6 || text.Length == 8))
            {
                Giorno = text.Substring(0, 2);
                Mese = text.Substring(2, 2);
                Anno = text.Substring(4);
            }
            else if (Parti.Length == 2 || Parti.Length == 3)
            {
                // With separators the day always comes first; a two-part form has no year.
                Giorno = Parti[0];
                Mese = Parti[1];
                if (Parti.Length == 3)
                {
                    Anno = Parti[2];
                }
            }
            // The day and the month take one or two digits, so "1/2" works, and the year takes
            // none, two or four. An empty part, as in "31//25", fails the checks. SoloCifre on the
            // joined text rejects letters, spaces and signs in any part.
            if (Giorno != "" && Giorno.Length <= 2 && Mese != "" && Mese.Length <= 2 && (Anno.Length == 0 || Anno.Length == 2 || Anno.Length == 4) && SoloCifre(Giorno + Mese + Anno))
            {
                // With no year the current year is used, read from the device clock.
                int AnnoCompleto = DateTime.Today.Year;
                if (Anno.Length == 2)
                {
                    // Two digits always map into 2000 to 2099, as in DataGS1.
                    AnnoCompleto = 2000 + int.Parse(Anno);
                }
                else if (Anno.Length == 4)
                {
                    AnnoCompleto = int.Parse(Anno);
                }
                // An impossible date such as "31/02" gives "" here, so the typed text is returned
                // and the page's own check refuses it. Example: "3/1" gives "03/01/" followed by
                // the current year.
                string Risultato = FormattaData(AnnoCompleto, int.Parse(Mese), int.Parse(Giorno));
                if (Risultato != "")
                {
                    Data = Risultato;
                }
            }
            return Data;
        }

        // dd/MM/yyyy, or "" when the day, month or year is out of range.
        private static string FormattaData(int Anno, int Mese, int Giorno)
        {
            string Data = "";
            // The month is checked to be 1 to 12 before DaysInMonth is called, because DaysInMonth
            // throws outside that range. Anno >= 1 keeps a typed year 0000 out.
            if (Anno >= 1 && Mese >= 1 && Mese <= 12 && Giorno >= 1 && Giorno <= DateTime.DaysInMonth(Anno, Mese))
            {
                // The invariant culture makes the "/" in the format a literal slash; under another
                // device culture it could become that culture's date separator.
                Data = new DateTime(Anno, Mese, Giorno).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            }
            return Data;
        }

        #endregion
    }
}
