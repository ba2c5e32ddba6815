/*
 * Drive the document-issuing page from the main menu through a Terminale, and check the screen
 * text together with the MM rows stored under each document number. Apri opens the page and enters
 * a number. Scansiona types a barcode, optionally overwrites the proposed quantity, then presses
 * Enter on the quantity. Righe reads the MM rows of one number. Settings change through
 * Terminale.Configura, either in the constructor's setup action or between steps after Chiudi. In
 * the latter case the page is opened again so that it reads the new settings. Each test uses its
 * own Terminale and its own document numbers.
 */
using System;
using System.Linq;
using Xunit;

namespace PelbeTia.Tests
{
    // Emissione documenti, driven through the screen from the main menu.
    public class EmissioneDocumentiTests
    {
        const string Barcode = "EmissioneDocumenti_Barcode_Entry";
        const string Quantita = "EmissioneDocumenti_Quantita_Entry";

        // Opens the page (again, so that it reads the configuration) on a document number.
        static string Apri(Terminale t, string numero)
        {
            t.Invia("tap Main_EmissioneDocumenti_Button");
            // Enter on the number loads any rows it already has, which also decides whether the
            // header is locked.
            return t.Invia("type EmissioneDocumenti_Numero_Entry " + numero, "enter EmissioneDocumenti_Numero_Entry");
        }

        static string Scansiona(Terminale t, string barcode, string quantita = null)
        {
            t.Invia("type " + Barcode + " " + barcode, "enter " + Barcode);
            // With no quantita the value the page proposed (1, or the pieces of the article) is
            // kept.
            if (quantita != null)
            {
                t.Invia("type " + Quantita + " " + quantita);
            }
            // Enter on the quantity writes the row, or moves on to lot and expiry when those are
            // needed.
            return t.Invia("enter " + Quantita);
        }

        static System.Collections.Generic.List<MovimentiTable> Righe(Terminale t, string numero)
        {
            // The rows found carry whatever sigla was picked, as the BC and OF checks below show.
            return t.Database.RiempiGridMovimentiTable("MM", "*", numero, "*");
        }

        [Fact]
        public void DocumentoCompletoConScelteETotali()
        {
            using (var t = new Terminale(db =>
            {
                // Four switches together: totals, warehouse choice, shipping addresses and merging
                // of repeated scans. Customer 501.00001 gets two shipping addresses, D1 and D2.
                Terminale.Configura(db, c => { c.TotaliDocumenti = true; c.SceltaMagazzino = true; c.GestioneIndirizziSpedizione = true; c.RaggruppaQuantita = true; });
                db.InsertIndirizziSpedizioneTable("501.00001", "D1", "Via Roma 1", "", "", "", "", "");
                db.InsertIndirizziSpedizioneTable("501.00001", "D2", "Via Milano 2", "", "", "", "", "");
            }))
            {
                // The sigla is picked before the number, because a number with rows locks the
                // combo.
                t.Invia("tap Main_EmissioneDocumenti_Button", "pick EmissioneDocumenti_SiglaDoc_ComboBox BC");
                // leave, not enter: leaving the number field also takes it.
                t.Invia("type EmissioneDocumenti_Numero_Entry 20", "leave EmissioneDocumenti_Numero_Entry");

                // Each chooser hands its choice back to the page.
                t.Invia("tap EmissioneDocumenti_Magazzino_Button", "type SceltaMagazzino_Ricerca_Entry Centrale", "enter SceltaMagazzino_Ricerca_Entry");
                // Enter on the search field takes the single match; the entry then shows code and
                // name.
                Assert.Contains("EmissioneDocumenti_Magazzino_Entry Entry \"1 - Centrale\"", t.Attendi("EmissioneDocumenti_Magazzino_Entry Entry \"1 - Centrale\""));
                // Here the chooser is closed with Scegli instead of Enter.
                t.Invia("tap EmissioneDocumenti_AMagazzino_Button", "type SceltaMagazzino_Ricerca_Entry Resi", "tap Scegli");
                Assert.Contains("EmissioneDocumenti_AMagazzino_Entry Entry \"2 - Resi\"", t.Attendi("EmissioneDocumenti_AMagazzino_Entry Entry \"2 - Resi\""));
                t.Invia("tap EmissioneDocumenti_Cliente_Button", "type SceltaAnagrafica_Ricerca_Entry Esempio", "enter SceltaAnagrafica_Ricerca_Entry");
                Assert.Contains("EmissioneDocumenti_Cliente_Entry Entry \"Esempio\"", t.Attendi("EmissioneDocumenti_Cliente_Entry Entry \"Esempio\""));
                // "Milano" matches only the second address, D2, which ends up in Extra1 of each
                // row.
                t.Invia("tap EmissioneDocumenti_Indirizzo_Button", "type SceltaIndirizzo_Ricerca_Entry Milano", "enter SceltaIndirizzo_Ricerca_Entry");
                Assert.Contains("EmissioneDocumenti_Indirizzo_Entry Entry \"Via Milano 2\"", t.Attendi("EmissioneDocumenti_Indirizzo_Entry Entry \"Via Milano 2\""));

                Assert.Contains("[sound] Inserito.mp3", Scansiona(t, "41"));
                Scansiona(t, "42", "3");
                // With RaggruppaQuantita the second scan of 41 adds 2 to the first row's 1, giving
                // one C41 row of 3.
                var pagina = Scansiona(t, "41", "2");
                Assert.Contains("| C41 | 3 | Articolo 41 | 41", pagina);

                pagina = t.Invia("tap RT");
                // TotaleQTA is 3 of C41 plus 3 of C42 = 6; the euro total uses the comma as
                // decimal separator.
                Assert.Contains("EmissioneDocumenti_TotaleQTA_Entry Entry \"6\"", pagina);
                Assert.Contains("EmissioneDocumenti_TotaleEuro_Entry Entry \"158,40\"", pagina);

                var righe = Righe(t, "20").OrderBy(r => r.CodiceArticolo).ToList();
                Assert.Equal(new[] { "C41", "C42" }, righe.Select(r => r.CodiceArticolo));
                Assert.Equal(new[] { "3", "3" }, righe.Select(r => r.Quantita));
                // Every row takes the header as it was when written: sigla, Evaso X, customer,
                // both warehouses and the address code.
                Assert.All(righe, r =>
                {
                    Assert.Equal("BC", r.SiglaDoc);
                    Assert.Equal("X", r.Evaso);
                    Assert.Equal("501.00001", r.CodiceAnagrafica);
                    Assert.Equal("1", r.Magazzino);
                    Assert.Equal("2", r.AMagazzino);
                    Assert.Equal("D2", r.Extra1);
                });
                // The sigla used is saved as UltimaSigla in the configuration.
                Assert.Equal("BC", t.Database.GetConfigurazioneTable().First().UltimaSigla);

                // The number that has rows reloads them and locks the header.
                t.Invia("tap EmissioneDocumenti_Chiudi_Button");
                // Reopening on number 20 reloads its rows and restores the header from them, with
                // the header controls disabled.
                pagina = Apri(t, "20");
                Assert.Contains("EmissioneDocumenti_SiglaDoc_ComboBox SfComboBox \"BC\" [disabled]", pagina);
                Assert.Contains("EmissioneDocumenti_Cliente_Button Button \"Cliente\" [disabled]", pagina);
                Assert.Contains("EmissioneDocumenti_Cliente_Entry Entry \"Esempio\"", pagina);
                Assert.Contains("EmissioneDocumenti_Indirizzo_Entry Entry \"Via Milano 2\"", pagina);
                Assert.Contains("| C42 | 3 | Articolo 42 | 42", pagina);
            }
        }

        [Fact]
        public void BarcodeSconosciutoEVuotoRifiutati()
        {
            using (var t = new Terminale())
            {
                Apri(t, "21");
                // An unknown barcode asks first; "no" writes nothing.
                Assert.Contains("[alert] Conferma | Barcode non trovato, vuoi inserirlo lo stesso? | SI/Annulla", Scansiona(t, "999"));
                t.Invia("answer no");
                Assert.Empty(Righe(t, "21"));

                Scansiona(t, "999");
                t.Invia("answer yes");
                // Accepted, the row keeps the scanned barcode with an empty article code.
                var riga = Assert.Single(Righe(t, "21"));
                Assert.Equal("", riga.CodiceArticolo);
                Assert.Equal("999", riga.BarcodeArticolo);

                // An empty barcode is refused even with a quantity typed, and the row count stays
                // at one.
                Assert.Contains("[alert] Errore | Devi inserire prima un Barcode | OK", Scansiona(t, "", "1"));
                Assert.Single(Righe(t, "21"));

                // The IRD layouts refuse an unknown barcode outright.
                t.Invia("tap EmissioneDocumenti_Chiudi_Button");
                // The IRD layout is set while the page is closed. The warehouse must then be
                // chosen before the number, since SceltaMagazzino is on.
                Terminale.Configura(t.Database, c => { c.TipoLayout = "IRD"; c.SceltaMagazzino = true; });
                t.Invia("tap Main_EmissioneDocumenti_Button", "tap EmissioneDocumenti_Magazzino_Button", "type SceltaMagazzino_Ricerca_Entry Centrale", "enter SceltaMagazzino_Ricerca_Entry");
                t.Attendi("EmissioneDocumenti_Magazzino_Entry Entry \"1 - Centrale\"");
                t.Invia("type EmissioneDocumenti_Numero_Entry 22", "enter EmissioneDocumenti_Numero_Entry");
                // Under IRD the unknown barcode gets a plain error with no way to insert it.
                Assert.Contains("[alert] Errore | Barcode non trovato! | OK", Scansiona(t, "999"));
                Assert.Empty(Righe(t, "22"));
            }
        }

        [Fact]
        public void AliasCondivisoPortaIlLottoDellArticoloScelto()
        {
            // Lots are managed, and both lot and expiry are obligatory.
            using (var t = new Terminale(db => Terminale.Configura(db, c => { c.GestioneLotti = true; c.LottiObbligatori = true; c.ScadenzeObbligatorie = true; })))
            {
                Apri(t, "23");
                // Alias 1 opens the article chooser; row 2 is C1b, which is kept by lot.
                t.Invia("type " + Barcode + " 1", "enter " + Barcode, "row SceltaArticolo_DataGrid 2", "tap Scegli");
                t.Attendi("EmissioneDocumenti_Descrizione_Entry Entry \"Articolo 1b\"");
                // C1b is kept by lot: the lot and expiry follow the quantity.
                Assert.Contains("EmissioneDocumenti_Lotto_Entry Entry \"\" [focused]", t.Invia("enter " + Quantita));
                // An empty lot passes its own Enter; the check on obligatory values comes at the
                // expiry's Enter.
                t.Invia("enter EmissioneDocumenti_Lotto_Entry");
                Assert.Contains("[alert] Errore | Questo articolo richiede il Lotto | OK", t.Invia("enter EmissioneDocumenti_Scadenza_Entry"));
                t.Invia("type EmissioneDocumenti_Lotto_Entry L7", "enter EmissioneDocumenti_Lotto_Entry");
                Assert.Contains("[alert] Errore | Questo articolo richiede la Data Scadenza | OK", t.Invia("enter EmissioneDocumenti_Scadenza_Entry"));
                // 99/99/99 is not a date, so it is refused and no row is written yet.
                Assert.Contains("[alert] Errore | La Data Scadenza non è valida | OK", t.Invia("type EmissioneDocumenti_Scadenza_Entry 99/99/99", "enter EmissioneDocumenti_Scadenza_Entry"));
                Assert.Empty(Righe(t, "23"));
                // 311227 is read as day 31, month 12, year 27 and stored as 31/12/2027.
                t.Invia("type EmissioneDocumenti_Scadenza_Entry 311227", "enter EmissioneDocumenti_Scadenza_Entry");
                var riga = Assert.Single(Righe(t, "23"));
                Assert.Equal(new[] { "C1b", "L7", "31/12/2027" }, new[] { riga.CodiceArticolo, riga.CodiceLotto, riga.DataLotto });

                // C1 (the first row, as offered) has no lot: it is written at once.
                t.Invia("type " + Barcode + " 1", "enter " + Barcode, "tap Scegli");
                // Scegli with no row picked takes the first row, C1.
                t.Attendi("EmissioneDocumenti_Descrizione_Entry Entry \"Articolo 1\"");
                // C1 has no lot, so Enter on the quantity writes it at once, with empty lot and
                // expiry columns.
                Assert.Contains("| C1 | 1 | Articolo 1 |  |  | 1", t.Invia("enter " + Quantita));

                // Without the obligations a lot article goes in without lot and expiry.
                t.Invia("tap EmissioneDocumenti_Chiudi_Button");
                // Only the obligations are dropped; lots stay on, so C3 still goes through the lot
                // and expiry entries.
                Terminale.Configura(t.Database, c => { c.LottiObbligatori = false; c.ScadenzeObbligatorie = false; });
                Apri(t, "24");
                t.Invia("type " + Barcode + " 3", "enter " + Barcode, "enter " + Quantita, "enter EmissioneDocumenti_Lotto_Entry");
                Assert.Contains("| C3 | 1 | Articolo 3 |  |  | 3", t.Invia("enter EmissioneDocumenti_Scadenza_Entry"));
            }
        }

        [Fact]
        public void SiglaFornitoreVuoleUnFornitore()
        {
            using (var t = new Terminale())
            {
                t.Invia("tap Main_EmissioneDocumenti_Button", "pick EmissioneDocumenti_SiglaDoc_ComboBox BC", "tap EmissioneDocumenti_Cliente_Button", "type SceltaAnagrafica_Ricerca_Entry Esempio", "enter SceltaAnagrafica_Ricerca_Entry");
                t.Attendi("EmissioneDocumenti_Cliente_Entry Entry \"Esempio\"");
                // A supplier sigla drops the customer and asks for a supplier.
                var pagina = t.Invia("pick EmissioneDocumenti_SiglaDoc_ComboBox OF");
                // Picking the supplier sigla OF clears the customer and relabels the button.
                Assert.Contains("EmissioneDocumenti_Cliente_Button Button \"Fornit.\"", pagina);
                Assert.Contains("EmissioneDocumenti_Cliente_Entry Entry \"\"", pagina);
                t.Invia("type EmissioneDocumenti_Numero_Entry 50", "enter EmissioneDocumenti_Numero_Entry");
                // With no supplier chosen the scan is refused and nothing is written.
                Assert.Contains("[alert] Errore | Devi inserire il cliente/fornitore | OK", Scansiona(t, "41"));
                Assert.Empty(Righe(t, "50"));

                // The chooser now lists suppliers only: "0000" shows 601.00002 but no 501 customer
                // code.
                pagina = t.Invia("tap EmissioneDocumenti_Cliente_Button", "type SceltaAnagrafica_Ricerca_Entry 0000");
                Assert.Contains("| 601.00002 | Fornitore2", pagina);
                Assert.DoesNotContain("501.00001", pagina);
                t.Invia("type SceltaAnagrafica_Ricerca_Entry Fornitore2", "enter SceltaAnagrafica_Ricerca_Entry");
                t.Attendi("EmissioneDocumenti_Cliente_Entry Entry \"Fornitore2\"");
                Scansiona(t, "41");
                var riga = Assert.Single(Righe(t, "50"));
                Assert.Equal(new[] { "OF", "601.00002" }, new[] { riga.SiglaDoc, riga.CodiceAnagrafica });
            }
        }

        [Fact]
        public void RaggruppaQuantitaUnisceLaScansioneRipetuta()
        {
            using (var t = new Terminale(db => Terminale.Configura(db, c => c.RaggruppaQuantita = true)))
            {
                Apri(t, "30");
                Scansiona(t, "41");
                Scansiona(t, "41", "2");
                // The second scan adds 2 to the first 1, so one row holds 3.
                var riga = Assert.Single(Righe(t, "30"));
                Assert.Equal("3", riga.Quantita);

                // A row of more than one package (C2 comes with 3 colli) is never merged.
                Scansiona(t, "2");
                Scansiona(t, "2");
                // C2 comes in packages of 3, so its repeated scans stay two separate rows.
                Assert.Equal(2, Righe(t, "30").Count(r => r.CodiceArticolo == "C2"));

                t.Invia("tap EmissioneDocumenti_Chiudi_Button");
                Terminale.Configura(t.Database, c => c.RaggruppaQuantita = false);
                Apri(t, "31");
                Scansiona(t, "41");
                Scansiona(t, "41");
                // With grouping off each scan of 41 is its own row of 1.
                Assert.Equal(new[] { "1", "1" }, Righe(t, "31").Select(r => r.Quantita));
            }
        }

        // The saved sigla IN keeps the destination warehouse locked, also on a number with no rows.
        [Fact]
        public void SiglaINSenzaMagazzinoDiDestinazione()
        {
            using (var t = new Terminale(db => Terminale.Configura(db, c => { c.UltimaSigla = "IN"; c.SceltaMagazzino = true; })))
            {
                const string Bloccato = "EmissioneDocumenti_AMagazzino_Button Button \"A Magaz.\" [disabled]";
                // With the saved sigla IN, the destination-warehouse button is disabled when the
                // page opens.
                Assert.Contains(Bloccato, t.Invia("tap Main_EmissioneDocumenti_Button"));
                // It stays disabled after a number with no rows is entered.
                Assert.Contains(Bloccato, t.Invia("type EmissioneDocumenti_Numero_Entry 70", "enter EmissioneDocumenti_Numero_Entry"));
            }
        }

        // An article found by its code and sold as packages*pieces ("2*6") takes the pieces as quantity.
        [Fact]
        public void ArticoloPerCodiceConColliPerPezzi()
        {
            // P6 has no barcode; "2*6" is 2 packages of 6 pieces.
            using (var t = new Terminale(db => db.InsertArticoliTable("P6", "", "Pacco da 6", "1", "", "", false, "1", "", "2*6", "", "", "")))
            {
                Apri(t, "71");
                // Found by its code, P6 proposes 6 pieces as the quantity.
                Assert.Contains("EmissioneDocumenti_Quantita_Entry Entry \"6\"", t.Invia("type " + Barcode + " P6", "enter " + Barcode));
                Scansiona(t, "P6");
                Assert.Equal("6", Assert.Single(Righe(t, "71")).Quantita);
            }
        }

        [Fact]
        public void DoppioToccoEliminaLaRigaDopoLaDomanda()
        {
            using (var t = new Terminale())
            {
                Apri(t, "40");
                Scansiona(t, "41");
                Scansiona(t, "42");
                // Row 1 is the newest row, C42; a double tap asks before deleting.
                Assert.Contains("[alert] Conferma | Sei sicuro di voler eliminare la riga selezionata? | SI/Annulla", t.Invia("doubletap EmissioneDocumenti_DataGrid 1"));
                Assert.Contains("| C42 |", t.Invia("answer no"));
                Assert.Equal(2, Righe(t, "40").Count);

                t.Invia("doubletap EmissioneDocumenti_DataGrid 1");
                var pagina = t.Invia("answer yes");
                Assert.DoesNotContain("| C42 |", pagina);
                // With one row left the header stays locked on the sigla IC.
                Assert.Contains("EmissioneDocumenti_SiglaDoc_ComboBox SfComboBox \"IC\" [disabled]", pagina);
                Assert.Equal("C41", Assert.Single(Righe(t, "40")).CodiceArticolo);

                // With the last row gone the header is free again.
                t.Invia("doubletap EmissioneDocumenti_DataGrid 1");
                pagina = t.Invia("answer yes");
                // With no rows left the combo is no longer marked disabled, so its line ends right
                // after the quoted value. The \r is removed so the check holds with either line
                // ending.
                Assert.Contains("EmissioneDocumenti_SiglaDoc_ComboBox SfComboBox \"IC\"\n", pagina.Replace("\r", ""));
                Assert.Empty(Righe(t, "40"));
            }
        }
    }
}
