using System;
using Xunit;

namespace PelbeTia.Tests
{
    public class SupportoTests
    {
        private const string GS = "\u001d";

        private static string[] Analizza(string barcode, bool codiciAPeso, bool codiciGS1_128)
        {
            string codice, quantita, lotto, scadenza;
            Supporto.AnalizzaBarcode(barcode, out codice, out quantita, out lotto, out scadenza, codiciAPeso, codiciGS1_128);
            return new[] { codice, quantita, lotto, scadenza };
        }

        // GS1-128: 01 code, 10 lot, 17 expiry, 310n weight (kg, comma decimals), 30/37 count.
        [Theory]
        [InlineData("(01)08001234567897(10)ABC123(17)251231(3103)001500", "08001234567897", "1,5", "ABC123", "31/12/2025")]
        [InlineData("]C10108001234567897" + "10ABC123" + GS + "17251231" + "3103001500", "08001234567897", "1,5", "ABC123", "31/12/2025")]
        [InlineData("0108001234567897" + "17260200" + "3102012345" + "10L9", "08001234567897", "123,45", "L9", "28/02/2026")]
        [InlineData("(01)08001234567897(37)12", "08001234567897", "12", "", "")]
        public void GS1_128_DecodificaCodiceQuantitaLottoScadenza(string barcode, string codice, string quantita, string lotto, string scadenza)
        {
            Assert.Equal(new[] { codice, quantita, lotto, scadenza }, Analizza(barcode, false, true));
        }

        // Parsing stops at an unknown AI or a bad value; what came before is kept, and without
        // an item code nothing is returned, so the page keeps the scanned text.
        [Theory]
        [InlineData("(01)08001234567897(99)XYZ(10)LOT", "08001234567897", "")]
        [InlineData("(01)08001234567897(10)LOT(17)251332", "08001234567897", "LOT")]
        [InlineData("(01)08001234567894(10)LOT", "", "")]      // wrong GTIN check digit
        [InlineData("(01)0800123(10)LOT", "", "")]              // GTIN too short
        [InlineData("(10)LOT(17)251231", "", "")]               // no item code
        [InlineData("8001234567897", "", "")]                   // plain EAN-13
        public void GS1_128_Malformato(string barcode, string codice, string lotto)
        {
            string[] r = Analizza(barcode, false, true);
            Assert.Equal(codice, r[0]);
            Assert.Equal(lotto, r[2]);
            Assert.Equal("", r[1]);
            Assert.Equal("", r[3]);
        }

        // Weighted EAN-13: 2 + 6-digit code + 5-digit grams + check digit -> kg.
        [Theory]
        [InlineData("2123456015003", true, "123456", "1,5")]
        [InlineData("2123456012347", true, "123456", "1,234")]
        [InlineData("2123456015004", true, "", "")]             // wrong check digit
        [InlineData("2123456015003", false, "", "")]            // option off
        [InlineData("8001234567897", true, "", "")]             // not prefix 2
        public void EAN13APeso(string barcode, bool codiciAPeso, string codice, string quantita)
        {
            Assert.Equal(new[] { codice, quantita, "", "" }, Analizza(barcode, codiciAPeso, false));
        }

        [Theory]
        [InlineData("(01)08001234567897(10)LOT")]
        [InlineData("2123456015003")]
        [InlineData("ABC-123")]
        public void OpzioniSpente_NessunaDecodifica(string barcode)
        {
            Assert.Equal(new[] { "", "", "", "" }, Analizza(barcode, false, false));
        }

        [Theory]
        [InlineData("", "")]
        [InlineData("311225", "31/12/2025")]
        [InlineData("31122025", "31/12/2025")]
        [InlineData("31/12/25", "31/12/2025")]
        [InlineData("1-2-2025", "01/02/2025")]
        [InlineData("31.12.25", "31/12/2025")]
        [InlineData("310225", "310225")]                        // not a date: unchanged
        [InlineData("abc", "abc")]
        public void DataBreve_Forme(string testo, string atteso)
        {
            Assert.Equal(atteso, Supporto.DataBreve(testo));
        }

        [Fact]
        public void DataBreve_GiornoMese_AnnoCorrente()
        {
            Assert.Equal("31/12/" + DateTime.Today.Year, Supporto.DataBreve("3112"));
        }
    }
}
