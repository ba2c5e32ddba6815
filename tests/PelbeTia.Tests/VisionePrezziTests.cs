/*
 * Tests for the price lookup page, each run against a program started by Terminale in a fresh data
 * folder; some first seed the new database through the constructor's callback. Every test taps
 * into VisionePrezzi, types barcodes into the search entry through Cerca and checks the text of
 * the printed page. For labels, Etichetta takes the "[open]" line the program prints, checks the
 * PDF it names and returns the page's content stream so the tests can search it for label text.
 */
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using Xunit;

namespace PelbeTia.Tests
{
    public class VisionePrezziTests
    {
        const string Ricerca = "VisionePrezzi_Ricerca_Entry";

        /// <summary>
        /// Builds an entry as the screen prints it, e.g. Campo("VisionePrezzi_Prezzo_Entry",
        /// "31.5") gives VisionePrezzi_Prezzo_Entry Entry "31.5".
        /// </summary>
        static string Campo(string nome, string testo) => nome + " Entry \"" + testo + "\"";

        /// <summary>
        /// Invia with several commands returns only what the last one printed, so the caller sees
        /// the page after "enter", not after typing.
        /// </summary>
        static string Cerca(Terminale t, string barcode) => t.Invia("type " + Ricerca + " " + barcode, "enter " + Ricerca);

        // Alias, shared alias through SceltaArticolo, code without alias, unknown barcode.
        [Fact]
        public void MostraArticoloPerAliasCodiceEAliasCondiviso()
        {
            using (var t = new Terminale())
            {
                t.Invia("tap Main_VisionePrezzi_Button");

                // The search entry is rewritten to the found code, so the barcode "41" is checked
                // as "C41".
                string pagina = Cerca(t, "41");
                Assert.Contains(Campo(Ricerca, "C41"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Descrizione_Entry", "Articolo 41"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Prezzo_Entry", "31.5"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Giacenza_Entry", "8"), pagina);

                // "1" is expected to match two articles, so a chooser page opens instead of the
                // result.
                pagina = Cerca(t, "1");
                Assert.Contains("== SceltaArticolo", pagina);
                Assert.Contains("| C1 | Articolo 1 | 1", pagina);
                Assert.Contains("| C1b | Articolo 1b | 1", pagina);
                // Row 2 is C1b; Attendi keeps sending "wait 500" until the price of C1b shows,
                // because the page may come back after the tap's output has ended.
                t.Invia("row SceltaArticolo_DataGrid 2", "tap SceltaArticolo_Scegli_Button");
                pagina = t.Attendi(Campo("VisionePrezzi_Prezzo_Entry", "1.51"));
                Assert.Contains("== VisionePrezzi", pagina);
                Assert.Contains(Campo(Ricerca, "C1b"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Descrizione_Entry", "Articolo 1b"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Giacenza_Entry", "4"), pagina);

                // A lowercase code with no alias still finds Articolo 2.
                pagina = Cerca(t, "c2");
                Assert.Contains(Campo("VisionePrezzi_Descrizione_Entry", "Articolo 2"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Prezzo_Entry", "1.6"), pagina);

                // An unknown barcode leaves price and stock empty, puts the message in the
                // description and prints no exception.
                pagina = Cerca(t, "999999");
                Assert.Contains(Campo("VisionePrezzi_Descrizione_Entry", "Nessun articolo trovato"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Prezzo_Entry", ""), pagina);
                Assert.Contains(Campo("VisionePrezzi_Giacenza_Entry", ""), pagina);
                Assert.DoesNotContain("[exception]", pagina);
            }
        }

        // The alias slice BarcodeDa..BarcodeA (only when the barcode reaches BarcodeA), applied
        // also to the code decoded from a weighted EAN-13 or a GS1-128 barcode.
        [Fact]
        public void TagliaAliasEDecodificaBarcode()
        {
            using (var t = new Terminale(db =>
            {
                // With BarcodeDa 1 and BarcodeA 6 the alias is the first six characters:
                // "000041XYZ" is cut to "000041", the alias of P41.
                Terminale.Configura(db, c => { c.BarcodeDa = 1; c.BarcodeA = 6; c.CodiciAPeso = true; c.CodiciGS1_128 = true; });
                db.InsertArticoliTable("P41", "000041", "Peso 41", "9.9", "", "", false, "1", "nota P", "", "", "", "");
                db.InsertArticoliTable("G08", "080000", "GS1 art", "2.2", "", "", false, "3", "", "", "", "", "");
            }))
            {
                t.Invia("tap Main_VisionePrezzi_Button");

                string pagina = Cerca(t, "000041XYZ");
                Assert.Contains(Campo(Ricerca, "P41"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Note_Entry", "nota P"), pagina);

                // A weighted EAN-13 barcode must reach P41 through the same slice once decoded.
                pagina = Cerca(t, "2000041012343");
                Assert.Contains(Campo(Ricerca, "P41"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Descrizione_Entry", "Peso 41"), pagina);

                // A GS1-128 barcode must likewise reach the alias of G08.
                pagina = Cerca(t, "010800000000041510L1");
                Assert.Contains(Campo(Ricerca, "G08"), pagina);
                Assert.Contains(Campo("VisionePrezzi_Descrizione_Entry", "GS1 art"), pagina);

                // Shorter than BarcodeA: the whole barcode is the alias.
                pagina = Cerca(t, "41");
                Assert.Contains(Campo(Ricerca, "C41"), pagina);
            }
        }

        // The label of the shown article, a 65x40 mm PDF in the data folder, handed to the
        // launcher; with no article shown (no price) no label is made.
        [Fact]
        public void EtichettaScriveEApreIlPdf()
        {
            // The description is longer than 35 characters, so the label has to split it over two
            // lines.
            const string lunga = "Articolo con una descrizione molto lunga da due righe";
            using (var t = new Terminale(db => db.InsertArticoliTable("L1", "77", lunga, "3.5", "", "", false, "2", "", "", "", "", "")))
            {
                t.Invia("tap Main_VisionePrezzi_Button");
                // An unknown search first clears the page, so the label tap must print no "[open]"
                // line.
                Cerca(t, "999999");
                string pagina = t.Invia("tap VisionePrezzi_Etichetta_Button");
                Assert.DoesNotContain("[open]", pagina);
                Assert.DoesNotContain("[exception]", pagina);

                Cerca(t, "41");
                string contenuto = Etichetta(t, t.Invia("tap VisionePrezzi_Etichetta_Button"));
                Assert.Contains("(ARTICOLO 41)", contenuto);
                Assert.Contains("(C41)", contenuto);
                Assert.Contains("(31,50 euro)", contenuto);
                // Lines ending in " re" are PDF rectangle operators; more than ten of them are
                // taken as the drawn barcode bars.
                Assert.True(contenuto.Split('\n').Count(r => r.EndsWith(" re")) > 10, "barcode bars");

                Cerca(t, "77");
                contenuto = Etichetta(t, t.Invia("tap VisionePrezzi_Etichetta_Button"));
                // The label text is uppercased and broken after the 35th character.
                Assert.Contains("(" + lunga.Substring(0, 35).ToUpper() + ")", contenuto);
                Assert.Contains("(" + lunga.Substring(35).ToUpper() + ")", contenuto);
                Assert.Contains("(L1)", contenuto);
                Assert.Contains("(3,50 euro)", contenuto);
            }
        }

        // The file opened by the launcher: one page of 65x40 mm; returns its content stream.
        static string Etichetta(Terminale t, string uscita)
        {
            string riga = uscita.Split('\n').FirstOrDefault(r => r.StartsWith("[open] "));
            Assert.NotNull(riga);
            // The prefix "[open] " has seven characters; what follows is the file path.
            string file = riga.Substring(7).Trim();
            Assert.Equal(t.Cartella, Path.GetDirectoryName(file));
            Assert.EndsWith(".pdf", file);
            var lettore = new PdfReader(File.ReadAllBytes(file));
            Assert.Equal(1, lettore.NumberOfPages);
            var pagina = lettore.GetPageSize(1);
            // 65 mm is about 184.25 points and 40 mm about 113.39 (72 points per 25.4 mm); the
            // ranges leave room for rounding.
            Assert.InRange(pagina.Width, 183.5f, 185f);
            Assert.InRange(pagina.Height, 112.5f, 114f);
            // The raw stream is read as Windows-1252 so the text operators, such as "(31,50 euro)"
            // with a decimal comma, can be searched as plain strings.
            return Encoding.GetEncoding(1252).GetString(lettore.GetPageContent(1));
        }
    }
}
