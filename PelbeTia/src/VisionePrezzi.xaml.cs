/*
 * This page looks up an article from a scanned or typed code and shows its description, price,
 * stock and note. It can also print the shown data as a small PDF price label. Each time the page
 * appears it reloads the scanner settings from the first configuration row. The search handler
 * parses the input with Supporto.AnalizzaBarcode and can cut an alias window out of it. It
 * searches aliases first and article codes second; when several aliases match, it pushes a
 * SceltaArticolo picker, polls until it closes, then runs the search again with the chosen code.
 * The label button passes the three fields to CreateSamplePdf and opens the resulting file in the
 * platform viewer. When the layout is "IRDENG", captions and the not-found message go through
 * Supporto.Traduzione.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using System.IO;

using Xamarin.Essentials;

using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Barcode;
using Syncfusion.Drawing;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisionePrezzi : ContentPage
    {
        /// <summary>
        /// Scanner flags read from configuration on each appearance; they are passed unchanged to
        /// Supporto.AnalizzaBarcode.
        /// </summary>
        bool CodiciAPeso;
        bool CodiciGS1_128;
        /// <summary>
        /// 1-based inclusive start and end positions of the alias window inside a scanned code; a
        /// value of 0 turns the window off.
        /// </summary>
        int BarcodeDa;
        int BarcodeA;

        public string NumeroDoc = "";
        string TipoLayout = "";
        /// <summary>
        /// Set only when exactly one alias matches; the label button logs it.
        /// </summary>
        string CodiceArticolo = "";


        /// <summary>
        /// Only the layout is read here, to translate the static captions once; the scanner
        /// settings are loaded in VisionePrezzi_Appearing.
        /// </summary>
        public VisionePrezzi()
        {
            InitializeComponent();

            List<ConfigurazioneTable> Configurazione = App.Database.GetConfigurazioneTable();
            if (Configurazione.Count > 0)
            {
                TipoLayout = Configurazione[0].TipoLayout;
                if (TipoLayout == "IRDENG")  // 10-03-2025 -> traduzione in inglese
                {
                    VisionePrezzi_Intestazione_Label.Text = Supporto.Traduzione(TipoLayout, VisionePrezzi_Intestazione_Label.Text);
                    VisionePrezzi_Prezzo_Label.Text = Supporto.Traduzione(TipoLayout, VisionePrezzi_Prezzo_Label.Text);
                    VisionePrezzi_Giacenza_Label.Text = Supporto.Traduzione(TipoLayout, VisionePrezzi_Giacenza_Label.Text);
                    VisionePrezzi_Chiudi_Button.Text = Supporto.Traduzione(TipoLayout, VisionePrezzi_Chiudi_Button.Text);

                    // Both the entry's initial text and its placeholder are translated, since
                    // either may be visible before the first search.
                    VisionePrezzi_Ricerca_Entry.Text = Supporto.Traduzione(TipoLayout, VisionePrezzi_Ricerca_Entry.Text);
                    VisionePrezzi_Ricerca_Entry.Placeholder = Supporto.Traduzione(TipoLayout, VisionePrezzi_Ricerca_Entry.Placeholder);
                }

            }


        } // public VisionePrezzi()

        /// <summary>
        /// Returning true swallows the hardware back button, so this page can only be left through
        /// the Chiudi button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        } // protected override bool OnBackButtonPressed()

        /// <summary>
        /// Settings are reloaded on every appearance, so configuration changes made on other pages
        /// take effect on return. If the table is empty, the fields keep their earlier values
        /// (false and 0 on first show).
        /// </summary>
        public void VisionePrezzi_Appearing(System.Object sender, System.EventArgs args)
        {
            List<ConfigurazioneTable> Configurazione = App.Database.GetConfigurazioneTable();
            if (Configurazione.Count > 0)
            {
                CodiciAPeso = Configurazione[0].CodiciAPeso;
                CodiciGS1_128 = Configurazione[0].CodiciGS1_128;
                BarcodeDa = Configurazione[0].BarcodeDa;
                BarcodeA = Configurazione[0].BarcodeA;
                TipoLayout = Configurazione[0].TipoLayout;
            }

            // Focus goes to the search entry so that the next scan lands there.
            VisionePrezzi_Ricerca_Entry.Focus();

        } // public void VisionePrezzi_Appearing(System.Object sender, System.EventArgs args)

        /// <summary>
        /// The label uses the current text of the code, description and price entries, whatever the
        /// last search left in them.
        /// </summary>
        public void VisionePrezzi_Etichetta_Button_Click(System.Object sender, System.EventArgs args)
        {
            string str_Codice = "H725";
            string str_Descrizione = "extraterrestre";
            string str_Prezzo = "";

            str_Codice = VisionePrezzi_Ricerca_Entry.Text.ToString().Trim();
            str_Descrizione = VisionePrezzi_Descrizione_Entry.Text.ToString().Trim();
            str_Prezzo = VisionePrezzi_Prezzo_Entry.Text.ToString().Trim();

            try
            {
                System.Console.WriteLine("CodiceArticolo=" + CodiceArticolo);


            }
            catch (Exception e)
            {
            }

            try
            {


                // Any exception while building or opening the PDF, such as a price that does not
                // parse as a decimal, is caught here, and then no file is shown.
                string filePath = CreateSamplePdf(str_Codice, str_Descrizione, str_Prezzo);
                VisualizzaPdf(filePath);



            } // try
            catch (Exception e)
            {
            } // catch (Exception e)




        } // Fine Function VisionePrezzi_Etichetta_Button_Click




        /// <summary>
        /// OpenAsync is not awaited, so the method returns before the viewer opens. The file must
        /// still exist at filePath when the viewer reads it.
        /// </summary>
        public void VisualizzaPdf(string filePath)
        {
            Launcher.OpenAsync(new OpenFileRequest()
            {
                File = new ReadOnlyFile(filePath),
                Title = "Visualizza PDF"
            });

        } // public void VisualizzaPdf(string filePath)


        /// <summary>
        /// This variant draws only three text lines on a default-size page. It always writes to the
        /// same example.pdf, replacing it each time.
        /// </summary>
        public static string CreateSamplePdf_wo_barcode(string codice, string descrizione, string prezzo)
        {
            // Prezzo unitario formattato
            prezzo = string.Format("{0:#.00}", Convert.ToDecimal(prezzo));

            // Because "#.00" drops a leading zero, "5" becomes "5.00" but "0.5" becomes ".50",
            // with the decimal separator of the current culture.
            string pathToDownload = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "example.pdf"
            );



            using (PdfDocument document = new PdfDocument())
            {
                var page = document.Pages.Add();
                var graphics = page.Graphics;

                // Font for text
                PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 20);

                // Dati articolo
                graphics.DrawString(codice ?? "", font, PdfBrushes.Black, new PointF(20, 20));
                graphics.DrawString(descrizione ?? "", font, PdfBrushes.Black, new PointF(20, 40));
                graphics.DrawString("€" + prezzo, font, PdfBrushes.Black, new PointF(20, 60));


                using (FileStream stream = new FileStream(pathToDownload, FileMode.Create))
                {
                    document.Save(stream);
                }
            }


            return pathToDownload; // Return the PDF file path
        } // public static string CreateSamplePdf_wo_barcode(string codice, string descrizione, string prezzo)


        public static string CreateSamplePdf(string codice, string descrizione, string prezzo)
        {
            
            // Splits the description over two printed lines: a 50-character text gives 35
            // characters on the first line and the remaining 15 on the second. The second line has
            // no length limit.
            string box_1 = descrizione.Length <= 35 ? descrizione: descrizione.Substring(0,35);
            string box_2 = descrizione.Length > 35 ? descrizione.Substring(35) : String.Empty;

            // Dots are turned into commas before parsing, and the parse follows the current
            // culture. Under an Italian-style culture, "3.5" becomes 3,5 and is printed as "3,50
            // euro".
            prezzo = string.Format("{0:#.00}", Convert.ToDecimal(prezzo.Replace(".", ",")));
            prezzo += " euro";

            // The timestamp becomes yyyy_MM_dd_HH_mm_ss, so each label gets a new file name. Two
            // labels made within the same second share a name, and the second one overwrites the
            // first.
            string timesDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                     .Replace(" ", "_")
                     .Replace(":", "_")
                     .Replace("/", "_")
                     .Replace("-", "_");

            string pathToDownload = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "eti-" + timesDate + ".pdf"
            );


            float wLabel;
            wLabel = 100;

            wLabel = 40; //40; mm di larghezza etichetta (etichetta A TRANCIATA DA 40x65)

            float hLabel;
            hLabel = 65; //65; mm di altezza etichetta (etichetta A TRANCIATA DA 40x65)

            wLabel = 40; // mm di larghezza etichetta (etichetta A TRANCIATA DA 40x65)
            hLabel = 65; // mm di altezza etichetta (etichetta A TRANCIATA DA 40x65)


            // Converts millimetres to PDF points. The 65 mm side becomes the width (184.25 points)
            // and the 40 mm side becomes the height (113.39 points), so the page is landscape.
            float _width = hLabel * 2.83465F; //convert mm to pdf Unit. 1mm = 2.83465 pdf unit. 
            float _height = wLabel * 2.83465F;

            // Text starts 15 points from the left edge and the price starts at 65 points.
            int _offset_left = 15;
            int offset_codice = _offset_left + 35 + 15;
            int _posY = 0;
            // Vertical step in points. The trace below puts the description lines at y=10 and
            // y=20, the barcode at y=30, and the price at y=90.
            int _righe = 10;

            using (PdfDocument document = new PdfDocument())
            {
                PdfPage page = document.Pages.Add();
                PdfSection section = page.Section;
                section.PageSettings.Size = new SizeF(_width, _height);
                // With zero margins, the PointF coordinates below are measured from the page edge.
                section.PageSettings.Margins.All = 0;
                PdfGraphics graphics = page.Graphics;

                // Font for text
                PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
                // Courier replaces Helvetica, so every character of the description takes the same
                // width.
                font = new PdfStandardFont(PdfFontFamily.Courier, 10);
                

                // Draw Code 128 barcode
                PdfCode128Barcode barcode = new PdfCode128Barcode();
                barcode.Text = codice;
                barcode.EncodeStartStopSymbols = true;
                // The bars span 35 points, from y=30 to y=65, with the human-readable text below
                // them.
                barcode.BarHeight = 35;
                barcode.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 12);
                barcode.Font = new PdfStandardFont(PdfFontFamily.Courier, 12);

                // A 22-point price drawn at y=90 ends close to the 113-point bottom edge of the
                // label.
                PdfFont fieldFont = new PdfStandardFont(PdfFontFamily.Helvetica, 22);



                _posY = _posY + _righe;
                graphics.DrawString( box_1.ToUpper() , font, PdfBrushes.Black, new PointF(_offset_left, _posY));
                
                _posY = _posY + _righe;
                graphics.DrawString( box_2.ToUpper() , font, PdfBrushes.Black, new PointF(_offset_left, _posY));

                _posY = _posY + _righe;
                barcode.Draw(page, new PointF(_offset_left, _posY));



                _posY = _posY + _righe;
                _posY = _posY + _righe;
                _posY = _posY + _righe;
                _posY = _posY + _righe;
                _posY = _posY + _righe;
                _posY = _posY + _righe;
                graphics.DrawString(prezzo, fieldFont, PdfBrushes.Black, new PointF(offset_codice, _posY));


                // FileMode.Create replaces a file that already has the same timestamped name.
                using (FileStream stream = new FileStream(pathToDownload, FileMode.Create, FileAccess.Write))
                {
                    document.Save(stream);
                }
            }


            return pathToDownload; // Return the PDF file path
        } // public static string CreateSamplePdf(string codice, string descrizione, string prezzo)
        


        /// <summary>
        /// Removes this page from the navigation stack directly, because the back button is
        /// disabled.
        /// </summary>
        public void VisionePrezzi_Chiudi_Button_Click(System.Object sender, System.EventArgs args)
        {
            Navigation.RemovePage(this);

        } // public void VisionePrezzi_Chiudi_Button_Click(System.Object sender, System.EventArgs args)


        /// <summary>
        /// Runs when the search entry completes, usually after a scanner sends Enter. It also calls
        /// itself once, with null arguments, after a pick from SceltaArticolo.
        /// </summary>
        public async void VisionePrezzi_Ricerca_Entry_Completed(System.Object sender, System.EventArgs args)
        {
            string str_barcode = "";
            string str_BarcodeInput = VisionePrezzi_Ricerca_Entry.Text.Trim();

            // 13-02-2025
            if (str_BarcodeInput != "")
            {
                str_barcode = str_BarcodeInput;


                string barcodeLetto = "";
                string barcodeQuantita = "";
                string barcodeLotto = "";
                string barcodeScadenza = "";

                // AnalizzaBarcode splits the scan into code, quantity, lot and expiry, according
                // to the weight and GS1-128 flags. Only the code is used here.
                Supporto.AnalizzaBarcode(str_barcode, out barcodeLetto, out barcodeQuantita, out barcodeLotto, out barcodeScadenza, CodiciAPeso, CodiciGS1_128);

                if (barcodeLetto != "")
                {
                    // The entry shows the extracted code instead of the raw scan.
                    str_barcode = VisionePrezzi_Ricerca_Entry.Text = barcodeLetto;
                }

                if (str_barcode == "")
                {
                    VisionePrezzi_Descrizione_Entry.Text = "";
                    VisionePrezzi_Prezzo_Entry.Text = "";
                    VisionePrezzi_Giacenza_Entry.Text = "";
                    VisionePrezzi_Note_Entry.Text = "";
                } // if (str_barcode == "")
                else
                {
                    // Provo a filtrare l'Alias
                    // original string
                    string alias = str_barcode;
                    // Example: BarcodeDa=3, BarcodeA=8 and the code "1234567890" give Substring(2,
                    // 6) = "345678". If the code is shorter than BarcodeA, or BarcodeA is not
                    // greater than BarcodeDa, the whole code is used as the alias.
                    if ((BarcodeA > 0) && (str_barcode.Trim().Length >= BarcodeA))
                    {
                        if ((BarcodeDa > 0) && (BarcodeA > BarcodeDa))
                        {
                            alias = str_barcode.Substring(BarcodeDa - 1, BarcodeA - BarcodeDa + 1);
                        }
                    }

                    // Aliases are searched first. The code search below runs only when no alias
                    // matches.
                    List<ArticoliTable> listArticoli = App.Database.CercaAliasArticoliTable(alias);

                    if (listArticoli.Count > 0)
                    {
                        // TROVATO ALMENO 1 ALIAS
                        if (listArticoli.Count == 1)
                        {
                            // TROVATO 1 SOLO ALIAS
                            VisionePrezzi_Ricerca_Entry.Text = listArticoli[0].Codice;
                            // With a single alias match, the entry is set to the article's own
                            // code, so a later label prints that code rather than the alias.
                            VisionePrezzi_Descrizione_Entry.Text = listArticoli[0].Descrizione;
                            VisionePrezzi_Prezzo_Entry.Text = listArticoli[0].Prezzo;
                            VisionePrezzi_Giacenza_Entry.Text = listArticoli[0].Giacenza;
                            VisionePrezzi_Note_Entry.Text = listArticoli[0].Extra1;
                            CodiceArticolo = listArticoli[0].Codice;
                        } // if (listArticoli.Count == 1)
                        else
                        {
                            // TROVATI PIU ALIAS
                            SceltaArticolo SceltaArt = new SceltaArticolo();
                            // The picker is shown without a navigation bar or back button, so it
                            // closes only through its own controls.
                            NavigationPage.SetHasNavigationBar(SceltaArt, false);
                            NavigationPage.SetHasBackButton(SceltaArt, false);

                            // The picker receives the alias so it can list the matching articles.
                            SceltaArt.Alias = alias;

                            // The cast assumes the application's main page is a NavigationPage.
                            await ((NavigationPage)Application.Current.MainPage).PushAsync(SceltaArt);
                            // Attendo fino a che la form SceltaArticolo viene chiusa
                            while (((NavigationPage)Application.Current.MainPage).CurrentPage == SceltaArt)
                            {
                                // Checks every 200 ms until the picker is no longer the top page;
                                // control returns here only after the user leaves it.
                                await Task.Delay(200);
                            }

                            // Riprendo i dati del CODICE ARTICOLO SCELTO
                            VisionePrezzi_Descrizione_Entry.Text = SceltaArt.Descrizione;
                            VisionePrezzi_Ricerca_Entry.Text = SceltaArt.CodiceArticolo;

                            // An empty code means no article was chosen, so the search entry is
                            // cleared and the other fields are left as they were.
                            if (SceltaArt.CodiceArticolo == "")
                            {
                                VisionePrezzi_Ricerca_Entry.Text = "";
                            } // if (SceltaArt.CodiceArticolo == "")
                            else
                            {
                                // The repeat search with the chosen code fills price, stock and
                                // note. Passing null as sender means that if this search opens the
                                // picker again, the pick made there does not start a further
                                // search.
                                if (sender != null)
                                {
                                    VisionePrezzi_Ricerca_Entry_Completed(null, null);
                                }
                            }

                        } // else // if (listArticoli.Count == 1)

                    } // if (listArticoli.Count > 0)
                    else
                    {
                        // The fallback searches by article code using the full scanned code, not
                        // the alias window, and shows the first result. It does not update
                        // CodiceArticolo.
                        List<ArticoliTable> listArticoliCodice = App.Database.CercaCodiceArticoliTable(str_barcode);

                        if (listArticoliCodice.Count > 0)
                        {
                            VisionePrezzi_Descrizione_Entry.Text = listArticoliCodice[0].Descrizione;
                            VisionePrezzi_Prezzo_Entry.Text = listArticoliCodice[0].Prezzo;
                            VisionePrezzi_Giacenza_Entry.Text = listArticoliCodice[0].Giacenza;
                            VisionePrezzi_Note_Entry.Text = listArticoliCodice[0].Extra1;
                        } // if (listArticoliCodice.Count > 0)
                        else
                        {
                            // All other fields are cleared, so a label printed now carries an
                            // empty price and fails in the decimal conversion.
                            VisionePrezzi_Descrizione_Entry.Text = "Nessun articolo trovato";

                            if (TipoLayout.Equals("IRDENG"))  // 10-03-2025 -> traduzione in inglese
                            {
                                VisionePrezzi_Descrizione_Entry.Text = Supporto.Traduzione(TipoLayout, VisionePrezzi_Descrizione_Entry.Text);
                            }

                            VisionePrezzi_Prezzo_Entry.Text = "";
                            VisionePrezzi_Giacenza_Entry.Text = "";
                            VisionePrezzi_Note_Entry.Text = "";


                        } // else // if (listArticoliCodice.Count > 0)

                    } // else // if (listArticoli.Count > 0)

                    // The short delay lets the entry finish its own update first. The whole text
                    // is then selected, so the next scan replaces it instead of being appended.
                    await Task.Delay(100);
                    VisionePrezzi_Ricerca_Entry.CursorPosition = 0;
                    VisionePrezzi_Ricerca_Entry.SelectionLength = VisionePrezzi_Ricerca_Entry.Text.Length;

                } // else / if (str_barcode == "")

            } // if (str_BarcodeInput != "")


        } // public async void VisionePrezzi_Ricerca_Entry_Completed(System.Object sender, System.EventArgs args)

        /// <summary>
        /// Runs when the entry gains focus and selects all of its text after a short delay, as at
        /// the end of a search, so new input overwrites the old code.
        /// </summary>
        private async void VisionePrezzi_Ricerca_Entry_Focused(object sender, FocusEventArgs e)
        {
            await Task.Delay(100);
            VisionePrezzi_Ricerca_Entry.CursorPosition = 0;
            VisionePrezzi_Ricerca_Entry.SelectionLength = VisionePrezzi_Ricerca_Entry.Text.Length;
        }




    } // public partial class VisionePrezzi : ContentPage
} // namespace PelbeTia
