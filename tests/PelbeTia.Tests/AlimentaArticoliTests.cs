/*
 * Drive the article-feeding page through a Terminale with text commands, and check both the
 * printed page and the AB rows the database then holds. Scansiona and NuovoAlias each type into an
 * entry and press Enter in one Invia call, so the page they return is the state after that entry
 * was handled. Righe reads the stored rows back in ID order. Each test compares what the screen
 * showed with what was written. Each test builds its own Terminale in a using block, so no test
 * sees rows fed by another.
 */
using System.Linq;
using Xunit;

namespace PelbeTia.Tests
{
    public class AlimentaArticoliTests
    {
        const string Barcode = "AlimentaArticoli_Barcode_Entry";
        const string Alias = "AlimentaArticoli_Alias_Entry";
        /// <summary>
        /// The opening quote at the end lets a test append a description and a closing quote to
        /// match the shown value exactly, as in Descrizione + "Articolo 2\"".
        /// </summary>
        const string Descrizione = "AlimentaArticoli_Descrizione_Entry Entry \"";

        /// <summary>
        /// Typing and Enter go in one Invia, so the returned text already shows the article found,
        /// a chooser page or an alert.
        /// </summary>
        static string Scansiona(Terminale t, string barcode) => t.Invia("type " + Barcode + " " + barcode, "enter " + Barcode);

        static string NuovoAlias(Terminale t, string alias) => t.Invia("type " + Alias + " " + alias, "enter " + Alias);

        /// <summary>
        /// Each row becomes SiglaDoc:Codice:Barcode:Descrizione:Ubicazione, joined in ID order, so
        /// an expected string checks the insertion order too. An empty location leaves a trailing
        /// colon, as in "AB:C2:8001:Articolo 2:".
        /// </summary>
        static string Righe(Terminale t) => string.Join(" ", t.Database.RiempiGridMovimentiTable("AB", "*", "", "X")
            .OrderBy(r => r.ID).Select(r => r.SiglaDoc + ":" + r.CodiceArticolo + ":" + r.BarcodeArticolo + ":" + r.DescrizioneArticolo + ":" + r.Ubicazione));

        // Aliases fed to an article found by alias and to one found by code.
        [Fact]
        public void AlimentaAliasScriveRigheAB()
        {
            using (var t = new Terminale())
            {
                t.Invia("tap Main_AlimentaArticoli_Button");
                Assert.Contains(Descrizione + "Articolo 2\"", Scansiona(t, "2"));
                // Two aliases go to the article found by barcode 2; the article stays selected
                // between them.
                NuovoAlias(t, "8001");
                NuovoAlias(t, "8002");
                // c11 finds Articolo 11 by its code rather than by a barcode.
                Assert.Contains(Descrizione + "Articolo 11\"", Scansiona(t, "c11"));
                string pagina = NuovoAlias(t, "8011");

                // The grid lists the newest row first: 8011, fed last, is row 1, while Righe in ID
                // order has it last.
                Assert.Contains("1| C11 | Articolo 11 | 8011", pagina);
                Assert.Contains("2| C2 | Articolo 2 | 8002", pagina);
                Assert.Contains("3| C2 | Articolo 2 | 8001", pagina);
                Assert.Equal("AB:C2:8001:Articolo 2: AB:C2:8002:Articolo 2: AB:C11:8011:Articolo 11:", Righe(t));
                // InvioMovimentiTable must also hold exactly three AB records, one per alias fed.
                Assert.Equal(3, t.Database.InvioMovimentiTable().Count(r => r.TipoRecord == "AB"));
            }
        }

        // RicercaArticolo for an unknown barcode, the alias rules (repeat skipped, alias of the
        // same article refused, of another article only when confirmed), no article, delete.
        [Fact]
        public void RicercaArticoloDuplicatiEdEliminazione()
        {
            using (var t = new Terminale())
            {
                t.Invia("tap Main_AlimentaArticoli_Button");
                // zzz matches no article, so the search page opens instead of a description.
                string pagina = Scansiona(t, "zzz");
                Assert.Contains("== RicercaArticolo", pagina);
                // The filter matches inside descriptions: "icolo 4" keeps Articolo 41 and 42 and
                // drops Articolo 2.
                pagina = t.Invia("type RicercaArticolo_Ricerca_Entry icolo 4");
                Assert.Contains("| C41 | Articolo 41", pagina);
                Assert.Contains("| C42 | Articolo 42", pagina);
                Assert.DoesNotContain("| C2 |", pagina);
                // Row 2 is C42. The chosen article's code then replaces the scanned text in the
                // barcode entry, as checked just below.
                t.Invia("row RicercaArticolo_DataGrid 2", "tap Scegli");
                pagina = t.Attendi(Descrizione + "Articolo 42\"");
                Assert.Contains("AlimentaArticoli_Barcode_Entry Entry \"C42\"", pagina);

                NuovoAlias(t, "8042");
                // Repeating 8042 adds no row; only one 8042 row is left at the end.
                NuovoAlias(t, "8042");
                // 42 already leads to C42 itself, so it is refused with only OK.
                Assert.Contains("[alert] Attenzione | Questo Alias esiste già per questo Articolo! | OK", NuovoAlias(t, "42"));
                // 41 leads to C41, so the operator is asked. "no" writes nothing, and the second
                // try answered "yes" writes the alias.
                Assert.Contains("[alert] Conferma | Questo Alias esiste già per l'articolo [C41], vuoi inserirlo lo stesso ? | SI/Annulla", NuovoAlias(t, "41"));
                t.Invia("answer no");
                NuovoAlias(t, "41");
                pagina = t.Invia("answer yes");
                Assert.Contains("1| C42 | Articolo 42 | 41", pagina);
                Assert.Contains("2| C42 | Articolo 42 | 8042", pagina);
                Assert.Equal("AB:C42:8042:Articolo 42: AB:C42:41:Articolo 42:", Righe(t));

                // An empty scan keeps the barcode field; an alias with no article is refused.
                t.Invia("tap Barcode");
                // After tapping Barcode and scanning nothing, the entry stays empty and focused,
                // and a new alias then has no article to go to.
                pagina = Scansiona(t, "");
                Assert.Contains("AlimentaArticoli_Barcode_Entry Entry \"\" [focused]", pagina);
                Assert.Contains("[alert] Attenzione | Devi inserire un Barcode valido! | OK", NuovoAlias(t, "9999"));

                // Row 1 is the newest row, alias 41. A double tap asks first, and "no" keeps the
                // row.
                Assert.Contains("[alert] Conferma | Sei sicuro di voler eliminare la riga selezionata? | SI/Annulla", t.Invia("doubletap AlimentaArticoli_DataGrid 1"));
                t.Invia("answer no");
                t.Invia("doubletap AlimentaArticoli_DataGrid 1");
                // "yes" removes the row from both the grid and the table.
                pagina = t.Invia("answer yes");
                Assert.DoesNotContain("| C42 | Articolo 42 | 41", pagina);
                Assert.Contains("1| C42 | Articolo 42 | 8042", pagina);
                Assert.Equal("AB:C42:8042:Articolo 42:", Righe(t));
            }
        }

        // With AlimentaUbicazioni: the shared alias through SceltaArticolo, the location, and a
        // barcode already fed at the same location skipped (at another location written).
        [Fact]
        public void AliasCondivisoEUbicazioni()
        {
            // The setup action runs on the database before start; here it switches on
            // AlimentaUbicazioni, which adds the Ubic. column.
            using (var t = new Terminale(db => Terminale.Configura(db, c => c.AlimentaUbicazioni = true)))
            {
                Assert.Contains("| Codice | Descrizione | Alias | Ubic.", t.Invia("tap Main_AlimentaArticoli_Button"));
                // Alias 1 belongs to two articles, so a chooser opens; row 2 is C1b.
                Assert.Contains("== SceltaArticolo", Scansiona(t, "1"));
                t.Invia("row SceltaArticolo_DataGrid 2", "tap SceltaArticolo_Scegli_Button");
                t.Attendi(Descrizione + "Articolo 1b\"");
                NuovoAlias(t, "7001");
                // With locations on, the row is written when the location is entered, not when the
                // alias is, and focus goes back to an emptied barcode entry.
                string pagina = t.Invia("type AlimentaArticoli_Ubicazione_Entry U1", "enter AlimentaArticoli_Ubicazione_Entry");
                Assert.Contains("1| C1b | Articolo 1b | 7001 | U1", pagina);
                Assert.Contains("AlimentaArticoli_Barcode_Entry Entry \"\" [focused]", pagina);

                // 7001 is fed to C2 at U1 and then at U2. At U1 the barcode was already fed (for
                // C1b), so nothing is written; at U2 a row is written.
                foreach (var ubicazione in new[] { "U1", "U2" })
                {
                    Scansiona(t, "2");
                    NuovoAlias(t, "7001");
                    t.Invia("type AlimentaArticoli_Ubicazione_Entry " + ubicazione, "enter AlimentaArticoli_Ubicazione_Entry");
                }
                Assert.Equal("AB:C1b:7001:Articolo 1b:U1 AB:C2:7001:Articolo 2:U2", Righe(t));
            }
        }
    }
}
