using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace PelbeTia.Tests
{
    /// <summary>
    /// Starts the program as the README says (the Droid head on the host's text screen), each in
    /// its own data folder, and drives it through the screen's commands.
    /// </summary>
    public sealed class Terminale : IDisposable
    {
        public static readonly string Bin = Path.GetDirectoryName(typeof(Terminale).Assembly.Location);
        public readonly string Cartella = Path.Combine(Path.GetTempPath(), "pelbetia-" + Guid.NewGuid().ToString("N"));
        readonly Process processo;

        /// <summary>The first page the program shows.</summary>
        public readonly string Avvio;

        /// <param name="prepara">Runs on the new database before the program starts.</param>
        /// <param name="proxy">http_proxy for the program (the UDM API's stand-in).</param>
        public Terminale(Action<Database> prepara = null, string proxy = null)
        {
            Directory.CreateDirectory(Cartella);
            prepara?.Invoke(Database);
            var avvio = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "PelbeTia.Droid.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            avvio.EnvironmentVariables["XDG_DATA_HOME"] = Cartella;
            avvio.EnvironmentVariables["http_proxy"] = proxy ?? "";
            processo = Process.Start(avvio);
            Avvio = Leggi();
        }

        /// <summary>Changes the configuration row, the one every page reads.</summary>
        public static void Configura(Database db, Action<ConfigurazioneTable> modifica)
        {
            var configurazione = db.GetConfigurazioneTable()[0];
            modifica(configurazione);
            db.SaveConfigurazioneTable(configurazione);
        }

        /// <summary>The program's database, opened beside it.</summary>
        public Database Database => new Database(Path.Combine(Cartella, "PelbeTia.db"));

        /// <summary>Sends one command; returns what was printed up to the end of the page.</summary>
        public string Invia(string comando)
        {
            processo.StandardInput.WriteLine(comando);
            processo.StandardInput.Flush();
            return Leggi();
        }

        /// <summary>Sends the commands in turn; returns what the last one printed.</summary>
        public string Invia(params string[] comandi)
        {
            string uscita = "";
            foreach (var comando in comandi)
            {
                uscita = Invia(comando);
            }
            return uscita;
        }

        /// <summary>Repeats "wait" until the page shows the text (at most about a minute).</summary>
        public string Attendi(string testo)
        {
            var uscita = "";
            for (int i = 0; i < 120 && !uscita.Contains(testo); i++)
            {
                uscita = Invia("wait 500");
            }
            return uscita;
        }

        string Leggi()
        {
            var testo = new StringBuilder();
            string riga;
            while ((riga = processo.StandardOutput.ReadLine()) != null && riga != "==")
            {
                testo.AppendLine(riga);
            }
            return testo.ToString();
        }

        public void Dispose()
        {
            try
            {
                processo.StandardInput.Close();
                if (!processo.WaitForExit(10000))
                {
                    processo.Kill();
                }
            }
            catch (InvalidOperationException)
            {
            }
            try
            {
                Directory.Delete(Cartella, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
