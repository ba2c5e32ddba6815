/*
 * Check what a new Terminale shows and stores at start: the main menu text and the seeded
 * database, and the menu labels under the IRDENG layout. Avvio is read as the text of the first
 * screen, and Database is queried directly.
 */
using System.Linq;
using Xunit;

namespace PelbeTia.Tests
{
    public class AvvioTests
    {
        // The start creates and seeds the database and shows the main menu.
        [Fact]
        public void AvvioMostraMenuEPopolaDatabase()
        {
            using (var t = new Terminale())
            {
                Assert.Contains("== MainPage", t.Avvio);
                Assert.Contains("Main_EmissioneDocumenti_Button Button \"Emissione documenti\"", t.Avvio);
                var db = t.Database;
                // The seed gives alias 1 to two articles, and order 16 has two open lines.
                Assert.Equal(2, db.CercaAliasArticoliTable("1").Count);
                Assert.Equal(2, db.RiempiGridMovimentiTable("OC", "OC", "16", "").Count);
            }
        }

        // With TipoLayout IRDENG the main menu is in English.
        [Fact]
        public void LayoutIrdengTraduceMenu()
        {
            // The configuration is edited before start, so the first screen is already translated.
            using (var t = new Terminale(db => Terminale.Configura(db, c => c.TipoLayout = "IRDENG")))
            {
                Assert.Contains("Main_EmissioneDocumenti_Button Button \"Issue documents\"", t.Avvio);
                Assert.Contains("Main_Sincronizza_Button Button \"Update items and delivery notes\"", t.Avvio);
                Assert.Contains("Main_Configurazione_Button Button \"Configuration\"", t.Avvio);
            }
        }
    }
}
