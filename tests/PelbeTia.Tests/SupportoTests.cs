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

        // GS1-128: 01 code, 10 lot (ended by GS), 17 expiry (day 00: end of month), 310n weight
        // (kg, comma decimals).
        [Fact]
        public void GS1_128_DecodificaCodiceQuantitaLottoScadenza()
        {
            Assert.Equal(new[] { "08001234567897", "1,5", "ABC123", "28/02/2026" },
                Analizza("0108001234567897" + "10ABC123" + GS + "17260200" + "3103001500", false, true));
        }

        // Parsing stops at an unknown AI or a bad value; what came before is kept, and without
        // an item code nothing is returned, so the page keeps the scanned text.
        [Theory]
        [InlineData("0108001234567897" + "99XYZ" + "10LOT", "08001234567897", "")]
        [InlineData("0108001234567897" + "10LOT" + GS + "17251332" + "3103001500", "08001234567897", "LOT")]
        [InlineData("10LOT" + GS + "17251231", "", "")]
        public void GS1_128_Malformato(string barcode, string codice, string lotto)
        {
            Assert.Equal(new[] { codice, "", lotto, "" }, Analizza(barcode, false, true));
        }

        // Weighted EAN-13: 2 + 6-digit code + 5-digit grams + check digit -> kg, also when a
        // GS1-128 reading was tried first; nothing when the options are off.
        [Theory]
        [InlineData("2123456012347", true, true, "123456", "1,234")]
        [InlineData("2123456012347", false, false, "", "")]
        [InlineData("8001234567897", true, false, "", "")]      // not prefix 2
        [InlineData("0108001234567897", false, false, "", "")]
        public void EAN13APesoEOpzioni(string barcode, bool codiciAPeso, bool codiciGS1_128, string codice, string quantita)
        {
            Assert.Equal(new[] { codice, quantita, "", "" }, Analizza(barcode, codiciAPeso, codiciGS1_128));
        }

        [Theory]
        [InlineData("", "")]
        [InlineData("311225", "31/12/2025")]
        [InlineData("1-2-2025", "01/02/2025")]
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
