using System.Linq;
using Xunit;

namespace PelbeTia.Tests
{
    public class ConfigurazioneTests
    {
        // The settings typed on the page are saved into the ConfigurazioneTable row and shown
        // again when the page is reopened; a port that is not a number is refused and the row keeps
        // the previous one; "Crea Clienti Test" adds the test customers.
        [Fact]
        public void ConfigurazioneSalvaRileggeERifiutaPortaNonValida()
        {
            using (var t = new Terminale())
            {
                Assert.Contains("== FinConfigurazione", t.Invia("tap Main_Configurazione_Button"));
                var pagina = t.Invia(
                    "type FinConfigurazione_Indirizzo_Entry 127.0.0.1",
                    "type FinConfigurazione_Porta_Entry 12345",
                    "type FinConfigurazione_Terminalino_Entry 7",
                    "toggle FinConfigurazione_GestioneLotti_Switch on",
                    "toggle FinConfigurazione_SceltaMagazzino_Switch on",
                    "tap FinConfigurazione_Salva_Button");
                Assert.Contains("[toast] Dati salvati correttamente", pagina);
                Assert.Contains("== MainPage", t.Invia("tap Chiudi"));

                pagina = t.Invia("tap Main_Configurazione_Button");
                Assert.Contains("FinConfigurazione_Indirizzo_Entry Entry \"127.0.0.1\"", pagina);
                Assert.Contains("FinConfigurazione_Porta_Entry Entry \"12345\"", pagina);
                Assert.Contains("FinConfigurazione_Terminalino_Entry Entry \"7\"", pagina);
                Assert.Contains("FinConfigurazione_GestioneLotti_Switch Switch on", pagina);
                Assert.Contains("FinConfigurazione_SceltaMagazzino_Switch Switch on", pagina);
                Assert.Contains("FinConfigurazione_CodiciAPeso_Switch Switch off", pagina);
                var riga = t.Database.GetConfigurazioneTable().Single();
                Assert.Equal("127.0.0.1", riga.Indirizzo);
                Assert.Equal(12345, riga.Porta);
                Assert.Equal("7", riga.Terminalino);
                Assert.True(riga.GestioneLotti && riga.SceltaMagazzino);
                Assert.False(riga.CodiciAPeso);
                Assert.Equal("Passw", riga.Password);

                pagina = t.Invia("type FinConfigurazione_Porta_Entry abc", "type FinConfigurazione_Terminalino_Entry 8", "tap FinConfigurazione_Salva_Button");
                Assert.Contains("[toast] Porta non valida", pagina);
                riga = t.Database.GetConfigurazioneTable().Single();
                Assert.Equal(12345, riga.Porta);
                Assert.Equal("8", riga.Terminalino);

                t.Invia("tap FinConfigurazione_CreaClientiTest_Button");
                Assert.Single(t.Database.CercaCodiceMexalAnagraficheTable("501.00003"));
                Assert.Single(t.Database.CercaCodiceMexalAnagraficheTable("501.00100"));
                Assert.Single(t.Database.CercaCodiceMexalAnagraficheTable("501.00001"));
            }
        }

        // With a protected layout the settings open only after the SystemConfig password;
        // a wrong one is refused, Chiudi goes back to the menu, and saving keeps the layout.
        [Fact]
        public void ConfigurazioneProtettaChiedePassword()
        {
            using (var t = new Terminale(db => Terminale.Configura(db, c => c.TipoLayout = "PROTETTO")))
            {
                Assert.Contains("== FinPassword", t.Invia("tap Main_Configurazione_Button"));
                var pagina = t.Invia("type FinPassword_Entry 123", "enter FinPassword_Entry");
                Assert.Contains("[alert] Errore | Password non riconosciuta | OK", pagina);
                Assert.Contains("== FinPassword", pagina);
                t.Invia("tap FinPassword_Chiudi_Button");
                Assert.Contains("== MainPage", t.Attendi("== MainPage"));

                Assert.Contains("== FinPassword", t.Invia("tap Main_Configurazione_Button"));
                t.Invia("type FinPassword_Entry 7777", "enter FinPassword_Entry");
                pagina = t.Attendi("== FinConfigurazione");
                Assert.Contains("FinConfigurazione_TipoLayout_Entry Entry \"PROTETTO\"", pagina);
                Assert.Contains("[toast] Dati salvati correttamente", t.Invia("type FinConfigurazione_Azienda_Entry AZ2", "tap FinConfigurazione_Salva_Button"));
                var riga = t.Database.GetConfigurazioneTable().Single();
                Assert.Equal("AZ2", riga.Azienda);
                Assert.Equal("PROTETTO", riga.TipoLayout);
            }
        }

        // With operators in UtentiTable the pages ask for the password first: a wrong one is
        // refused, the right one (any case) opens the page and puts the operator in the header,
        // and the next page opens without asking again.
        [Fact]
        public void LoginOperatore()
        {
            using (var t = new Terminale(db => db.InsertUtentiTable("MARIO", "abc1", "", "", "", "", "")))
            {
                Assert.Contains("== FinPassword", t.Invia("tap Main_EmissioneDocumenti_Button"));
                var pagina = t.Invia("type FinPassword_Entry xyz", "enter FinPassword_Entry");
                Assert.Contains("[alert] Errore | Password non riconosciuta | OK", pagina);
                t.Invia("tap FinPassword_Chiudi_Button");
                pagina = t.Attendi("== MainPage");
                Assert.Contains("MainPage_Intestazione_Label Label \"PelbeTia (1.57)\"", pagina);

                Assert.Contains("== FinPassword", t.Invia("tap Main_ListaOrdini_Button"));
                t.Invia("type FinPassword_Entry ABC1", "enter FinPassword_Entry");
                Assert.Contains("== ListaOrdini", t.Attendi("== ListaOrdini"));
                t.Invia("tap ListaOrdini_Chiudi_Button");
                pagina = t.Attendi("== MainPage");
                Assert.Contains("MainPage_Intestazione_Label Label \"MARIO\"", pagina);

                Assert.Contains("== EmissioneDocumenti", t.Invia("tap Main_EmissioneDocumenti_Button"));
            }
        }
    }
}
