using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace PelbeTia.Tests
{
    // Evasione ordini and Lista ordini, driven through the screen from the main menu, on the
    // seeded order 16 (C41: Quantita 2 x Colli 3 = 6 open; C42: 3 open).
    public class OrdiniTests
    {
        const string Barcode = "OrdineCliente_Barcode_Entry";
        const string Quantita = "OrdineCliente_Quantita_Entry";

        // The configuration, with the sync server on a port of 127.0.0.1 where nothing listens, so
        // that a send is attempted and refused at once.
        static Action<Database> Configura(Action<ConfigurazioneTable> modifica = null)
        {
            return db => Terminale.Configura(db, configurazione =>
            {
                var libera = new TcpListener(IPAddress.Loopback, 0);
                libera.Start();
                configurazione.Indirizzo = "127.0.0.1";
                configurazione.Porta = ((IPEndPoint)libera.LocalEndpoint).Port;
                libera.Stop();
                modifica?.Invoke(configurazione);
            });
        }

        static string Apri(Terminale t, string numero)
        {
            t.Invia("tap Main_EvasioneOrdini_Button", "type OrdineCliente_NOrdine_Entry " + numero);
            return t.Invia("enter OrdineCliente_NOrdine_Entry");
        }

        static string Scansiona(Terminale t, string barcode, string quantita = null)
        {
            t.Invia("type " + Barcode + " " + barcode, "enter " + Barcode);
            if (quantita != null)
            {
                t.Invia("type " + Quantita + " " + quantita);
            }
            return t.Invia("enter " + Quantita);
        }

        // What a command printed, or, when the text is not there yet, the page once it shows it.
        static string Atteso(Terminale t, string uscita, string testo)
        {
            return uscita.Contains(testo) ? uscita : t.Attendi(testo);
        }

        static List<MovimentiTable> Righe(Terminale t, string numero, string evaso)
        {
            return t.Database.RiempiGridMovimentiTable("OC", "*", numero, evaso);
        }

        // Order 16 picked in full; the open lines go, the picked rows "X" stay.
        [Fact]
        public void EvasioneCompletaOrdine16()
        {
            using (var t = new Terminale())
            {
                var pagina = Apri(t, "16");
                Assert.Contains("OrdineCliente_Cliente_Entry Entry \"Esempio\" [readonly]", pagina);
                Assert.Contains("OrdineCliente_DataOrdine_Entry Entry \"01/01/2021\" [disabled]", pagina);
                Assert.Contains("1| C42 | 3 | Articolo 42 | 42" + Environment.NewLine, pagina);

                // 2 of the 6 leave the line as 2 packages of 2; 4 more close it.
                Assert.Contains("[sound] Inserito.mp3", Scansiona(t, "41", "2"));
                var c41 = Righe(t, "16", "").Single(r => r.CodiceArticolo == "C41");
                Assert.Equal("2|2", c41.Quantita + "|" + c41.Colli);
                Scansiona(t, "41", "4");
                Scansiona(t, "42");
                Scansiona(t, "42");
                pagina = Scansiona(t, "42");

                Assert.Empty(Righe(t, "16", ""));
                var evase = Righe(t, "16", "X");
                Assert.Equal(new[] { "C41:2", "C41:4", "C42:1", "C42:1", "C42:1" }, evase.Select(r => r.CodiceArticolo + ":" + r.Quantita).OrderBy(s => s));
                Assert.All(evase, r => Assert.Equal("501.00001|01/01/2021|OC", r.CodiceAnagrafica + "|" + r.DataDoc + "|" + r.SiglaDoc));
                // The grid shows only picked rows, all green.
                Assert.Equal(5, pagina.Split('\n').Count(r => r.Contains("(#FF90EE90)")));
                Assert.DoesNotContain("| C42 | 3 |", pagina);

                // Nothing open: Chiudi asks nothing.
                pagina = t.Invia("tap OrdineCliente_Chiudi_Button");
                Assert.DoesNotContain("[alert]", pagina);
                Assert.Contains("== MainPage", pagina);
            }
        }

        // The list filters as the operator types; Enter and a double tap open the order with
        // its number locked; "Chiudi e Invia" sends and reopens the list with the same filter.
        [Fact]
        public void ListaOrdiniApreOrdineEInvia()
        {
            using (var t = new Terminale(Configura()))
            {
                var pagina = t.Invia("tap Main_ListaOrdini_Button");
                Assert.Contains("== ListaOrdini", pagina);
                Assert.Contains("1| 16 | 01/01/2021 | Esempio | Salumeria", pagina);
                Assert.DoesNotContain("| 16 |", t.Invia("type ListaOrdini_Ricerca_Entry zzz"));
                Assert.Contains("1*| 16 | 01/01/2021 | Esempio | Salumeria", t.Invia("type ListaOrdini_Ricerca_Entry Salum"));

                pagina = t.Invia("enter ListaOrdini_Ricerca_Entry");
                Assert.Contains("== OrdineCliente", pagina);
                Assert.Contains("OrdineCliente_NOrdine_Entry Entry \"16\" [disabled]", pagina);
                Assert.Contains("| C41 | 2 | Articolo 41 | 41", pagina);
                Scansiona(t, "42");
                t.Invia("tap OrdineCliente_Chiudi_Button");
                pagina = t.Invia("answer yes");
                Assert.Contains("== ListaOrdini", pagina);
                Assert.Contains("ListaOrdini_Ricerca_Entry Entry \"Salum\"", pagina);

                pagina = t.Invia("doubletap ListaOrdini_DataGrid 1");
                Assert.Contains("OrdineCliente_NOrdine_Entry Entry \"16\" [disabled]", pagina);
                Assert.Contains("| C42 | 1 | Articolo 42 | 42  (#FF90EE90)", pagina);

                t.Invia("tap OrdineCliente_ChiudiEInvia_Button");
                pagina = Atteso(t, t.Invia("answer yes"), "[alert] Errore | Connection refused");
                pagina = Atteso(t, pagina, "== ListaOrdini");
                Assert.Contains("ListaOrdini_Ricerca_Entry Entry \"Salum\"", pagina);
                // The send failed: the picked row is still there to send.
                Assert.Equal("C42:1", string.Join(",", Righe(t, "16", "X").Select(r => r.CodiceArticolo + ":" + r.Quantita)));
                Assert.Contains("== MainPage", t.Invia("tap ListaOrdini_Chiudi_Button"));
            }
        }

        // What is refused or asked about, deleting by double tap, Chiudi with open lines,
        // "Chiudi e Invia" handing on to the send, and an order number that is not there.
        [Fact]
        public void RifiutiChiusuraEInvio()
        {
            using (var t = new Terminale(Configura()))
            {
                Apri(t, "16");
                Assert.Contains("[alert] Conferma | Barcode non trovato da evadere, vuoi inserirlo lo stesso? | SI/Annulla", Scansiona(t, "11"));
                t.Invia("answer no");
                Assert.Contains("[alert] Conferma | Barcode non trovato da evadere con questa quantità, vuoi inserirlo lo stesso? | SI/Annulla", Scansiona(t, "42", "4"));
                t.Invia("answer no");
                Assert.Contains("[alert] Errore | Barcode non trovato, vuoi inserirlo lo stesso? | SI/Annulla", Scansiona(t, "999"));
                t.Invia("answer no");
                Assert.Empty(Righe(t, "16", "X"));
                Assert.Equal("C41:2,C42:3", string.Join(",", Righe(t, "16", "").Select(r => r.CodiceArticolo + ":" + r.Quantita).OrderBy(s => s)));

                // Accepted, more than is open closes the line.
                Scansiona(t, "42", "4");
                var pagina = t.Invia("answer yes");
                Assert.Contains("1| C42 | 4 | Articolo 42 | 42  (#FF90EE90)", pagina);
                Assert.Equal("C41", Righe(t, "16", "").Single().CodiceArticolo);

                // Only picked rows can be deleted.
                Assert.Contains("[alert] Attenzione | Solo le righe che hai inserito tu si possono cancellare | OK", t.Invia("doubletap OrdineCliente_DataGrid 2"));
                t.Invia("doubletap OrdineCliente_DataGrid 1");
                Assert.DoesNotContain("(#FF90EE90)", t.Invia("answer yes"));
                Assert.Empty(Righe(t, "16", "X"));
                Scansiona(t, "41");

                // Chiudi with open lines asks; "no" stays on the order.
                Assert.Contains("[alert] Conferma | Non tutte le righe sono state evase, vuoi uscire lo stesso? | SI/Annulla", t.Invia("tap OrdineCliente_Chiudi_Button"));
                Assert.Contains("OrdineCliente_NOrdine_Entry Entry \"16\"", t.Invia("answer no"));

                // "Chiudi e Invia": the send is attempted, then a new empty order opens.
                Assert.Contains("[alert] Conferma | Non tutte le righe sono state evase", t.Invia("tap OrdineCliente_ChiudiEInvia_Button"));
                pagina = Atteso(t, t.Invia("answer yes"), "[alert] Errore | Connection refused");
                pagina = Atteso(t, pagina, "OrdineCliente_NOrdine_Entry Entry \"\"");
                Assert.Contains("== OrdineCliente", pagina);
                Assert.Equal("C41:1", string.Join(",", Righe(t, "16", "X").Select(r => r.CodiceArticolo + ":" + r.Quantita)));

                // An order number that is not there: no lines, and no customer to pick for.
                pagina = t.Invia("type OrdineCliente_NOrdine_Entry 77", "enter OrdineCliente_NOrdine_Entry");
                Assert.Contains("OrdineCliente_Cliente_Button Button \"Cliente\"" + Environment.NewLine, pagina);
                Assert.DoesNotContain("| C4", pagina);
                Assert.Contains("[alert] Errore | Devi inserire il cliente | OK", Scansiona(t, "41"));
                Assert.Empty(Righe(t, "77", "*"));
            }
        }

        // Packages*pieces of the article: a plain number (C2: "3") is the packages, pieces
        // stay 1; found by code, "2*6" gives 6 pieces.
        [Fact]
        public void ColliEPezziDellArticolo()
        {
            using (var t = new Terminale(db =>
            {
                Terminale.Configura(db, c => c.GestioneColliQuantita = true);
                db.InsertArticoliTable("P6", "", "Pacco da 6", "1", "", "", false, "1", "", "2*6", "", "", "");
            }))
            {
                Apri(t, "16");
                var pagina = t.Invia("type " + Barcode + " 2", "enter " + Barcode);
                Assert.DoesNotContain("[exception]", pagina);
                Assert.Contains("OrdineCliente_Descrizione_Entry Entry \"Articolo 2\"", pagina);
                Assert.Contains(Quantita + " Entry \"1\"", pagina);

                Assert.Contains(Quantita + " Entry \"6\"", t.Invia("type " + Barcode + " P6", "enter " + Barcode));
            }
        }

        // An expiry that is not a date is refused before the order lines are touched.
        [Fact]
        public void ScadenzaErrataNonToccaLOrdine()
        {
            using (var t = new Terminale(Configura(c => c.GestioneLotti = true)))
            {
                Apri(t, "16");
                t.Invia("type " + Barcode + " 41", "enter " + Barcode, "type OrdineCliente_Scadenza_Entry 99/99/99");
                Assert.Contains("[alert] Errore | La Data Scadenza non è valida | OK", t.Invia("enter " + Quantita));
                var c41 = Righe(t, "16", "").Single(r => r.CodiceArticolo == "C41");
                Assert.Equal("2|3", c41.Quantita + "|" + c41.Colli);

                t.Invia("type OrdineCliente_Scadenza_Entry 311227");
                Assert.Contains("| C41 | 1 | Articolo 41 |  | 31/12/2027 | 41  (#FF90EE90)", t.Invia("enter " + Quantita));
                Assert.Equal("5", Righe(t, "16", "").Single(r => r.CodiceArticolo == "C41").Quantita);
            }
        }

        // Another document with the order's number is neither listed nor hides the order.
        [Fact]
        public void ListaOrdiniSoloOrdini()
        {
            using (var t = new Terminale(db => db.InsertMovimentiTable("MM", "IC", "16", "14/12/2026", "501.00002", "X", "C11", "11", "Articolo 11", "1", "", "", "1", "")))
            {
                var pagina = t.Invia("tap Main_ListaOrdini_Button");
                Assert.Contains("1| 16 | 01/01/2021 | Esempio | Salumeria", pagina);
                Assert.DoesNotContain("2|", pagina);
            }
        }

        // By article code, with automatic quantity and grouping: the scan is inserted at once,
        // picks of one barcode add up in one row, and a shared alias asks which article.
        [Fact]
        public void EvasionePerCodiceConQuantitaAutoERaggruppamento()
        {
            using (var t = new Terminale(db =>
            {
                Configura(c => { c.EvasionePerCodice = true; c.QuantitaAuto = true; c.RaggruppaQuantita = true; })(db);
                db.InsertOrdiniTable("16", "C1b", "1b", "Articolo 1b", "2", "", "", "", "501.00001", "01/01/2021", "Salumeria", "", "OC", "", "", "", "", "");
            }))
            {
                Apri(t, "16");
                Assert.Contains("[sound] Inserito.mp3", t.Invia("type " + Barcode + " 42", "enter " + Barcode));
                t.Invia("type " + Barcode + " 42", "enter " + Barcode);
                Assert.Equal("C42:2", string.Join(",", Righe(t, "16", "X").Select(r => r.CodiceArticolo + ":" + r.Quantita)));

                // Alias 1 is C1 and C1b; the order line of C1b has another barcode.
                Assert.Contains("== SceltaArticolo", t.Invia("type " + Barcode + " 1", "enter " + Barcode));
                var pagina = Atteso(t, t.Invia("row SceltaArticolo_DataGrid 2", "tap SceltaArticolo_Scegli_Button"), "[sound] Inserito.mp3");
                pagina = Atteso(t, pagina, "| C1b | 1 | Articolo 1b | 1  (#FF90EE90)");
                Assert.Equal("C1b:1,C41:2,C42:1", string.Join(",", Righe(t, "16", "").Select(r => r.CodiceArticolo + ":" + r.Quantita).OrderBy(s => s)));
            }
        }

        // By warehouse and location: no warehouse is refused; only the open line in the chosen
        // warehouse and location is picked from.
        [Fact]
        public void EvasionePerMagazzinoEUbicazione()
        {
            using (var t = new Terminale(db =>
            {
                Configura(c => { c.EvadiPerMagazzinoRiga = true; c.EvasionePerUbicazione = true; c.InserimentoUbicazioni = true; })(db);
                var riga = db.RiempiGridMovimentiTable("OC", "*", "16", "").Single(r => r.CodiceArticolo == "C41");
                riga.Magazzino = "2";
                riga.Ubicazione = "U1";
                db.AggiornaRecordMovimentiTable(riga);
            }))
            {
                Apri(t, "16");
                Scansiona(t, "41");
                Assert.Contains("[alert] Errore | Magazzino NON è presente | OK", t.Invia("type OrdineCliente_Ubicazione_Entry U1", "enter OrdineCliente_Ubicazione_Entry"));

                t.Invia("tap OrdineCliente_Magazzino_Button", "type SceltaMagazzino_Ricerca_Entry Resi", "enter SceltaMagazzino_Ricerca_Entry");
                t.Attendi("OrdineCliente_Magazzino_Entry Entry \"2 - Resi\"");
                Assert.Contains("[alert] Conferma | Barcode non trovato da evadere, vuoi inserirlo lo stesso?", t.Invia("type OrdineCliente_Ubicazione_Entry U2", "enter OrdineCliente_Ubicazione_Entry"));
                t.Invia("answer no");
                Assert.Contains("[sound] Inserito.mp3", t.Invia("type OrdineCliente_Ubicazione_Entry U1", "enter OrdineCliente_Ubicazione_Entry"));

                var evasa = Righe(t, "16", "X").Single();
                Assert.Equal("C41|1|U1", evasa.CodiceArticolo + "|" + evasa.Quantita + "|" + evasa.Ubicazione);
                var aperta = Righe(t, "16", "").Single(r => r.CodiceArticolo == "C41");
                Assert.Equal("5|", aperta.Quantita + "|" + aperta.Colli);
            }
        }
    }
}
