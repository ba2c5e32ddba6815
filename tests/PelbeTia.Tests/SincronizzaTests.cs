/*
 * Starts an external sync server under mono on two free loopback ports, gives it a private
 * temporary copy of the data files, and blocks until its startup output has been read. A
 * background thread then keeps collecting the server's stdout into a shared, locked log. Each test
 * builds a Terminale seeded by Prepara, drives its pages with text commands, and waits for alerts
 * with Fino. It then checks three things: the server log, the rows the server wrote to
 * ricevuti.txt, and the terminal's SQLite tables.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SQLite;
using Xunit;

namespace PelbeTia.Tests
{
    /// <summary>
    /// The sync server's stand-in (stubs/SyncServer, built beside the tests) on free ports of
    /// 127.0.0.1, user "Utente" and password "Passw" as in the seeded configuration, with a copy of
    /// its data files.
    /// </summary>
    sealed class ServerSync : IDisposable
    {
        /// <summary>
        /// Each field makes its own PortaLibera call. Field initializers run before the constructor
        /// body, so both ports are known when the process arguments are built.
        /// </summary>
        public readonly int Porta = PortaLibera(), PortaHttp = PortaLibera();
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each instance gets its own
        /// folder. Tests can then rewrite or delete files without affecting other instances, and
        /// Dispose removes the folder.
        /// </summary>
        public readonly string Dati = Path.Combine(Path.GetTempPath(), "syncserver-" + Guid.NewGuid().ToString("N"));
        readonly Process processo;
        /// <summary>
        /// Written by the constructor and later by the reader thread, so every access after startup
        /// takes a lock on it.
        /// </summary>
        readonly StringBuilder log = new StringBuilder();

        public ServerSync()
        {
            Directory.CreateDirectory(Dati);
            // Every file in the data folder beside the test binaries is copied. Scrivi and
            // File.Delete only ever touch the copy.
            foreach (var file in Directory.GetFiles(Path.Combine(Terminale.Bin, "data")))
            {
                File.Copy(file, Path.Combine(Dati, Path.GetFileName(file)));
            }
            // The arguments are, in order: the executable path, the sync port, the user, the
            // password, the data folder and the HTTP port. The paths are quoted so spaces survive.
            processo = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} Utente Passw \"{2}\" {3}",
                Path.Combine(Terminale.Bin, "SyncServer.exe"), Porta, Dati, PortaHttp))
            {
                // Redirecting stdout requires UseShellExecute to be false.
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            string riga;
            // Reads until a line contains "UDM API", which is not appended, or the stream ends. If
            // the process dies early, ReadLine returns null and the check below fails.
            while ((riga = processo.StandardOutput.ReadLine()) != null && !riga.Contains("UDM API"))
            {
                log.AppendLine(riga);
            }
            // The listening line must have appeared before the "UDM API" line, which confirms the
            // server bound the chosen port.
            Assert.Contains("sync server listening on 127.0.0.1:" + Porta, log.ToString());
            // Keeps draining stdout so the server cannot stall on a full pipe. Later lines such as
            // "terminal=7" or "login refused" reach Log this way. IsBackground lets the test
            // process exit while the thread still blocks in ReadLine.
            new Thread(() =>
            {
                string altra;
                while ((altra = processo.StandardOutput.ReadLine()) != null)
                {
                    lock (log) { log.AppendLine(altra); }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Given to Terminale as its proxy so the web API calls reach this server's HTTP port.
        /// </summary>
        public string Proxy => "http://127.0.0.1:" + PortaHttp;

        /// <summary>
        /// Takes the same lock as the reader thread, so the snapshot never sees a half-appended
        /// line.
        /// </summary>
        public string Log { get { lock (log) { return log.ToString(); } } }

        /// <summary>The rows the terminal sent (ricevuti.txt), "" before any.</summary>
        public string Ricevuti => File.Exists(Path.Combine(Dati, "ricevuti.txt")) ? File.ReadAllText(Path.Combine(Dati, "ricevuti.txt")) : "";

        /// <summary>Replaces a data file: the header line, then the tab-separated rows.</summary>
        public void Scrivi(string tabella, params string[] righe)
        {
            // WriteAllLines overwrites the file, so the first element must be the header line.
            File.WriteAllLines(Path.Combine(Dati, tabella + ".txt"), righe);
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, which
            // makes a second Dispose harmless. PasswordErrataEServerAssenteNonInviano disposes
            // explicitly and then again through using. WaitForExit bounds the wait to 5 seconds.
            try { processo.Kill(); processo.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(Dati, true); } catch (IOException) { }
        }

        static int PortaLibera()
        {
            // Port 0 makes the OS pick a free port. The number is read before Stop, and Stop
            // releases the port so the server can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return porta;
        }
    }

    public class SincronizzaTests
    {
        /// <summary>
        /// The text printed for the Sincronizza button. Tests wait for it plus a newline and then
        /// assert "[disabled]" is absent, which confirms the buttons are active again.
        /// </summary>
        const string MenuAttivo = "Main_Sincronizza_Button Button \"Sincronizza\"";

        // Points the configuration at the server (at another port of 127.0.0.1 when porta is given)
        // and marks the seeded order line C41 as picked ("X", to be sent), plus one scanned line.
        static Action<Database> Prepara(ServerSync server, string password = "Passw", string layout = "", int porta = 0)
        {
            // The returned action is passed to Terminale's constructor to seed its database.
            return db =>
            {
                Terminale.Configura(db, configurazione =>
                {
                    configurazione.Indirizzo = "127.0.0.1";
                    // SincronizzaInviaERiceveTutto passes porta 1 and then corrects it on the
                    // configuration page.
                    configurazione.Porta = porta != 0 ? porta : server.Porta;
                    configurazione.Password = password;
                    configurazione.TipoLayout = layout;
                });
                // Adds one "X" row for C11. Together with C41 this gives DaInviare 2 before any
                // successful send.
                db.InsertMovimentiTable("MM", "IC", "1", "14/12/2026", "501.00002", "X", "C11", "11", "Articolo 11", "5", "", "", "1", "");
                // Single throws unless order 16 holds exactly one C41 row.
                var riga = db.RiempiGridMovimentiTable("OC", "OC", "16", "").Single(r => r.CodiceArticolo == "C41");
                riga.Evaso = "X";
                db.AggiornaRecordMovimentiTable(riga);
            };
        }

        // Sends the command and waits until the page shows the text; returns all that was printed.
        static string Fino(Terminale t, string comando, string testo)
        {
            var uscita = t.Invia(comando);
            // When Invia's output already contains the text, nothing more is awaited; otherwise
            // Attendi's output is appended.
            return uscita.Contains(testo) ? uscita : uscita + t.Attendi(testo);
        }

        static int DaInviare(Database db) => db.InvioMovimentiTable().Count;

        /// <summary>
        /// Opens a separate SQLite connection to the terminal's database file to read whole tables;
        /// using closes it afterwards.
        /// </summary>
        static System.Collections.Generic.List<T> Righe<T>(Terminale t) where T : new()
        {
            using (var sql = new SQLiteConnection(Path.Combine(t.Cartella, "PelbeTia.db")))
            {
                return sql.Table<T>().ToList();
            }
        }

        // From the start: settings typed on the configuration page, Sincronizza sends the "X"
        // rows (deleted on the terminal) and replaces every table with the server's; the buttons
        // come back. A Feedback with "Errore Esecuzione Sprix" is shown and leaves the orders alone
        // (the rows sent are still deleted).
        [Fact]
        public void SincronizzaInviaERiceveTutto()
        {
            using (var server = new ServerSync())
            using (var t = new Terminale(Prepara(server, porta: 1)))
            {
                // Sets the port to the real one and the terminal number to 7, which the server
                // logs as "terminal=7".
                t.Invia("tap Main_Configurazione_Button", "type FinConfigurazione_Porta_Entry " + server.Porta,
                    "type FinConfigurazione_Terminalino_Entry 7", "tap FinConfigurazione_Salva_Button", "tap Chiudi");
                var uscita = Fino(t, "tap Main_Sincronizza_Button", "[alert] Sincronizzazione | Sincronizzazione completa | OK");
                Assert.Contains("[alert] Sincronizzazione | Sincronizzazione completa | OK", uscita);
                Assert.DoesNotContain("[disabled]", t.Attendi(MenuAttivo + Environment.NewLine));
                Assert.Contains("terminal=7", server.Log);
                Assert.Contains("\tC41\t41\tArticolo 41\t", server.Ricevuti);
                Assert.Contains("\tC11\t11\tArticolo 11\t", server.Ricevuti);

                var db = t.Database;
                // Sent rows are deleted, and C41 disappears because the article table was replaced
                // by the server's.
                Assert.Equal(0, DaInviare(db));
                Assert.Empty(db.CercaCodiceArticoliTable("C41"));
                Assert.Equal("Pasta di semola 500 g", db.CercaAliasArticoliTable("8001234500016").Single().Descrizione);
                Assert.True(db.CercaCodiceArticoliTable("A200").Single().ConLotto);
                Assert.Equal(new[] { "A200 L2401 31/12/2026", "A200 L2402 30/06/2027" }, Righe<LottiTable>(t).Select(l => l.CodiceArticolo + " " + l.CodiceLotto + " " + l.DataScadenza).OrderBy(c => c));
                Assert.Empty(db.CercaCodiceMexalAnagraficheTable("501.00001"));
                Assert.Equal("Bar Centrale", db.CercaCodiceMexalAnagraficheTable("501.00011").Single().Descrizione);
                Assert.Equal("Via Roma 10 - Verbania", db.CercaCodiceIndirizziSpedizioneTable("501.00010", "1").Single().Descrizione);
                // The empty string is expected as one of the warehouse codes.
                Assert.Equal(new[] { "", "1", "5", "9" }, Righe<MagazziniTable>(t).Select(m => m.Codice).OrderBy(c => c));
                Assert.Equal("LUCIA", db.CercaPasswordUtentiTable("abcd").Single().Utente);
                Assert.Empty(db.RiempiGridMovimentiTable("OC", "OC", "16", "*"));
                Assert.Equal(2, db.RiempiGridMovimentiTable("OC", "OC", "125", "").Count);

                // A Feedback file plus a new order 126 checks that the feedback stops the order
                // import.
                server.Scrivi("Feedback", "Feedback", "Errore Esecuzione Sprix: ordine 126 bloccato");
                server.Scrivi("Ordini", "NumeroOrdine\tCodiceArticolo\tBarcode\tDescrizione\tQuantita\tQuantitaDelCollo\tNumeroDelCollo\tCodiceMagazzino\tCodiceCliente\tData\tNota\tUbicazione\tSiglaDoc\tExtra1\tExtra2\tExtra3\tExtra4\tExtra5",
                    "126\tA400\t8001234500047\tCaffe macinato 250 g\t3\t\t\t1\t501.00011\t16/03/2025\t\tSC04\tOC");
                // A new "X" row checks that rows are still sent and deleted when the feedback
                // appears.
                t.Database.InsertMovimentiTable("MM", "IC", "2", "14/12/2026", "501.00010", "X", "A300", "8001234500030", "Passata", "9", "", "", "1", "");
                uscita = Fino(t, "tap Main_Sincronizza_Button", "[alert] Messaggio Mexal");
                Assert.Contains("[alert] Messaggio Mexal | Errore Esecuzione Sprix: ordine 126 bloccato | OK", uscita);
                Assert.DoesNotContain("Sincronizzazione completa", uscita + t.Attendi(MenuAttivo + Environment.NewLine));
                // Order 125 keeps its 2 rows and 126 is not imported.
                Assert.Equal(2, t.Database.RiempiGridMovimentiTable("OC", "OC", "125", "").Count);
                Assert.Empty(t.Database.RiempiGridMovimentiTable("OC", "OC", "126", ""));
                Assert.Equal(0, DaInviare(t.Database));
                Assert.Contains("\tA300\t8001234500030\tPassata\t", server.Ricevuti);
            }
        }

        // With a server that sends no IndirizziSpedizione table: the sync completes and the
        // terminal keeps its addresses.
        [Fact]
        public void SenzaIndirizziSpedizioneTieneQuelliDelTerminale()
        {
            using (var server = new ServerSync())
            using (var t = new Terminale(db =>
            {
                Prepara(server)(db);
                db.InsertIndirizziSpedizioneTable("501.00001", "D1", "Via Roma 1", "", "", "", "", "");
            }))
            {
                // Without this file the server sends no IndirizziSpedizione table, so the
                // terminal's D1 address must survive.
                File.Delete(Path.Combine(server.Dati, "IndirizziSpedizione.txt"));
                var uscita = Fino(t, "tap Main_Sincronizza_Button", "[alert]");
                Assert.Contains("[alert] Sincronizzazione | Sincronizzazione completa | OK", uscita);
                Assert.Equal("Via Roma 1", t.Database.CercaCodiceIndirizziSpedizioneTable("501.00001", "D1").Single().Descrizione);
                Assert.Equal("Bar Centrale", t.Database.CercaCodiceMexalAnagraficheTable("501.00011").Single().Descrizione);
            }
        }

        // Invio dati veloce sends and deletes the "X" rows and replaces only the orders
        // (a quantity in packs of QuantitaDelCollo becomes pieces while Gestione Colli Quantità
        // is off); articles, customers and operators stay as they were.
        [Fact]
        public void InvioDatiVeloceInviaERinnovaSoloOrdini()
        {
            using (var server = new ServerSync())
            using (var t = new Terminale(Prepara(server)))
            {
                // Row A100 has 2 packs of 6, expected as 2 × 6 = 12 pieces. Row A300 has 4 packs
                // of 1, expected as 4.
                server.Scrivi("Ordini", "NumeroOrdine\tCodiceArticolo\tBarcode\tDescrizione\tQuantita\tQuantitaDelCollo\tNumeroDelCollo\tCodiceMagazzino\tCodiceCliente\tData\tNota\tUbicazione\tSiglaDoc\tExtra1\tExtra2\tExtra3\tExtra4\tExtra5",
                    "127\tA100\t8001234500016\tPasta di semola 500 g\t2\t6\t\t1\t501.00010\t17/03/2025\t\tSC01\tOC",
                    "127\tA300\t8001234500030\tPassata di pomodoro 700 g\t4\t1\t\t1\t501.00010\t17/03/2025\t\tSC03\tOC");
                var uscita = Fino(t, "tap Main_InvioDati_Button", "Sincronizzazione completa");
                Assert.Contains("[alert] Sincronizzazione | Sincronizzazione completa | OK", uscita);
                Assert.DoesNotContain("[disabled]", t.Attendi(MenuAttivo + Environment.NewLine));
                // The server logs "modo=1" for the fast send.
                Assert.Contains("modo=1", server.Log);
                Assert.Contains("\tC41\t41\tArticolo 41\t", server.Ricevuti);

                var db = t.Database;
                Assert.Equal(0, DaInviare(db));
                // C41 remains, A100 is not added, customer 501.00001 remains and operators stay
                // empty, so only orders were replaced.
                Assert.Single(db.CercaCodiceArticoliTable("C41"));
                Assert.Empty(db.CercaCodiceArticoliTable("A100"));
                Assert.Single(db.CercaCodiceMexalAnagraficheTable("501.00001"));
                Assert.Empty(db.PrendiUtentiTable());
                Assert.Empty(db.RiempiGridMovimentiTable("OC", "OC", "16", "*"));
                var ordine = db.RiempiGridMovimentiTable("OC", "OC", "127", "");
                Assert.Equal(new[] { "12", "4" }, ordine.OrderBy(r => r.CodiceArticolo).Select(r => r.Quantita));
                // A100 is expected with an empty Colli and A300 with "1".
                Assert.Equal(new[] { "", "1" }, ordine.OrderBy(r => r.CodiceArticolo).Select(r => r.Colli));
            }
        }

        // With layout JALLAVEL the sync ends with the UDM download from the web API (through
        // http_proxy); when the API refuses the login, "Errore API" is shown and UdmTable keeps
        // its rows.
        [Fact]
        public void SincronizzaJallavelScaricaUdm()
        {
            using (var server = new ServerSync())
            using (var t = new Terminale(Prepara(server, layout: "JALLAVEL"), server.Proxy))
            {
                var uscita = Fino(t, "tap Main_Sincronizza_Button", "Sincronizzazione completa");
                Assert.DoesNotContain("Errore API", uscita);
                Assert.Contains("3 UDM rows sent", server.Log);
                var db = t.Database;
                Assert.Equal("SC01", db.CercaUDM("U2025000101").Single().Ubicazione);
                // The lowercase code finds the uppercase UDM row, so the lookup is expected to
                // ignore case.
                Assert.Equal("DN07", db.CercaUDM("u2025000103").Single().Ubicazione);
                Assert.Equal(0, DaInviare(db));

                // Waits for the buttons to come back before the second tap.
                t.Attendi(MenuAttivo + Environment.NewLine);
                // New credentials in udm_login make the API refuse the terminal's login.
                server.Scrivi("udm_login", "username\tpassword", "ALTRO\tALTRA");
                uscita = Fino(t, "tap Main_Sincronizza_Button", "[alert] Attenzione! | Errore API (");
                Assert.Contains("[alert] Attenzione! | Errore API (", uscita);
                Assert.Contains("login refused for API_USERNAME", server.Log);
                // The row from the first download must still be present after the failed one.
                Assert.Single(t.Database.CercaUDM("U2025000102"));
            }
        }

        // A wrong password and a server that is not running both show their error, leave the "X"
        // rows unsent and give the buttons back; so does a failure before the connection (no
        // configuration row).
        [Fact]
        public void PasswordErrataEServerAssenteNonInviano()
        {
            using (var server = new ServerSync())
            using (var t = new Terminale(Prepara(server, password: "Sbagliata")))
            {
                var uscita = Fino(t, "tap Main_Sincronizza_Button", "[alert]");
                Assert.Contains("[alert] Errore | Utente e Password errati!!! | OK", uscita);
                Assert.DoesNotContain("[disabled]", t.Attendi(MenuAttivo + Environment.NewLine));
                Assert.Contains("login refused", server.Log);
                // Nothing was received, and both "X" rows stay pending.
                Assert.Equal("", server.Ricevuti);
                Assert.Equal(2, DaInviare(t.Database));

                // Stops the server and deletes its data, so the next attempt gets a refused
                // connection.
                server.Dispose();
                uscita = Fino(t, "tap Main_InvioDati_Button", "[alert]");
                Assert.Contains("[alert] Errore | Connection refused | OK", uscita);
                Assert.DoesNotContain("[disabled]", t.Attendi(MenuAttivo + Environment.NewLine));
                Assert.Equal(2, DaInviare(t.Database));
                // Order 16 still shows both rows under the "*" filter.
                Assert.Equal(2, t.Database.RiempiGridMovimentiTable("OC", "OC", "16", "*").Count);

                using (var sql = new SQLiteConnection(Path.Combine(t.Cartella, "PelbeTia.db")))
                {
                    // With no configuration row the sync fails before connecting, and the
                    // exception name appears in the error alert.
                    sql.DeleteAll<ConfigurazioneTable>();
                }
                Assert.Contains("[alert] Errore | System.ArgumentOutOfRangeException", Fino(t, "tap Main_Sincronizza_Button", "[alert]"));
                Assert.DoesNotContain("[disabled]", t.Attendi(MenuAttivo + Environment.NewLine));
            }
        }
    }
}
