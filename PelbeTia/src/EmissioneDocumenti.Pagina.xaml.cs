/*
 * Builds the document-entry page in code as one vertical StackLayout, and the order of the
 * Children.Add calls sets the on-screen order from the header down to the close button. Controls
 * that event handlers need to read, fill, show or hide are kept in fields. Inputs and buttons have
 * their events wired to handler methods here. The order, colli, lot, location and totals rows
 * start hidden, as do two grid columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syncfusion.XForms.ComboBox;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RestSharp;
using Newtonsoft.Json.Linq;
using SQLite;
using Syncfusion.SfDataGrid.XForms;

namespace PelbeTia
{
    public partial class EmissioneDocumenti : ContentPage
    {
        private Label EmissioneDocumenti_Intestazione_Label;
        private Label EmissioneDocumenti_SiglaDoc_Label;
        private SfComboBox EmissioneDocumenti_SiglaDoc_ComboBox;
        private StackLayout EmissioneDocumenti_Magazzini;
        private Button EmissioneDocumenti_Magazzino_Button;
        private Entry EmissioneDocumenti_Magazzino_Entry;
        private Button EmissioneDocumenti_AMagazzino_Button;
        private Entry EmissioneDocumenti_AMagazzino_Entry;
        private StackLayout EmissioneDocumenti_Cliente;
        private Button EmissioneDocumenti_Cliente_Button;
        private Entry EmissioneDocumenti_Cliente_Entry;
        /// <summary>
        /// Despite its name this is a Label, not an Entry, and it starts with the text "0".
        /// </summary>
        private Label EmissioneDocumenti_ClienteListino_Entry;
        private StackLayout EmissioneDocumenti_Indirizzi;
        private Button EmissioneDocumenti_Indirizzo_Button;
        private Entry EmissioneDocumenti_Indirizzo_Entry;
        private Label EmissioneDocumenti_Numero_Label;
        private Entry EmissioneDocumenti_Numero_Entry;
        private Label EmissioneDocumenti_DataOrdine_Label;
        private Entry EmissioneDocumenti_DataOrdine_Entry;
        private Grid EmissioneDocumenti_Ordine_Grid;
        private Entry EmissioneDocumenti_Ordine_Entry;
        private Entry EmissioneDocumenti_Barcode_Entry;
        private Label EmissioneDocumenti_Quantita_Label;
        private Entry EmissioneDocumenti_Quantita_Entry;
        private Grid EmissioneDocumenti_Colli_Grid;
        private Entry EmissioneDocumenti_Colli_Entry;
        private Grid EmissioneDocumenti_Lotti_Grid;
        private Entry EmissioneDocumenti_Lotto_Entry;
        private Entry EmissioneDocumenti_Scadenza_Entry;
        private Grid EmissioneDocumenti_Ubicazione_Grid;
        private Entry EmissioneDocumenti_Ubicazione_Entry;
        private Label EmissioneDocumenti_AUbicazione_Label;
        private Entry EmissioneDocumenti_AUbicazione_Entry;
        private Entry EmissioneDocumenti_Descrizione_Entry;
        private SfDataGrid EmissioneDocumenti_DataGrid;
        /// <summary>
        /// These columns are kept as fields, unlike Codice, Qtà, Descrizione and Barcode, so other
        /// code can reach them; Colli and A Ubicazione start with IsHidden set.
        /// </summary>
        private GridTextColumn EmissioneDocumenti_DataGrid_ColliColumn;
        private GridTextColumn EmissioneDocumenti_DataGrid_LottoColumn;
        private GridTextColumn EmissioneDocumenti_DataGrid_ScadenzaColumn;
        private GridTextColumn EmissioneDocumenti_DataGrid_UbicazioneColumn;
        private GridTextColumn EmissioneDocumenti_DataGrid_AUbicazioneColumn;
        private Grid EmissioneDocumenti_GrigliaTotali_Entry;
        private Entry EmissioneDocumenti_TotaleQTA_Entry;
        private Entry EmissioneDocumenti_TotaleEuro_Entry;
        private Button EmissioneDocumenti_Chiudi_Button;

        /// <summary>
        /// Parses a star-notation string with the same type converter that XAML uses. For example,
        /// "2*, 3*, 1*" gives three columns that share the width in 2:3:1 proportion, that is 2/6,
        /// 3/6 and 1/6.
        /// </summary>
        private static ColumnDefinitionCollection Colonne(string definizioni)
        {
            return (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(definizioni);
        }

        /// <summary>
        /// The date entry binds to the DateTime.Today value taken when the page is built, formatted
        /// as dd/MM/yyyy, so it shows that day until edited. Empty Labels are added as padding.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.LightGray;
            Appearing += EmissioneDocumenti_Appearing;

            StackLayout paginaLayout = new StackLayout { Spacing = 2 };

            // Intestazione
            EmissioneDocumenti_Intestazione_Label = new Label
            {
                Text = "Emissione documenti",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 16
            };
            Frame intestazioneFrame = new Frame
            {
                BackgroundColor = Color.FromHex("#2196F3"),
                Padding = new Thickness(2),
                CornerRadius = 0,
                Content = EmissioneDocumenti_Intestazione_Label
            };
            paginaLayout.Children.Add(intestazioneFrame);

            // Sigla documento
            Grid siglaGrid = new Grid { ColumnDefinitions = Colonne("1*, 10*, 15*, 15*"), MinimumHeightRequest = 30 };
            siglaGrid.Children.Add(new Label(), 0, 0);
            EmissioneDocumenti_SiglaDoc_Label = new Label
            {
                Text = "Sigla Doc.",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            siglaGrid.Children.Add(EmissioneDocumenti_SiglaDoc_Label, 1, 0);
            EmissioneDocumenti_SiglaDoc_ComboBox = new SfComboBox
            {
                VerticalOptions = LayoutOptions.Center,
                IsEditableMode = false,
                EnableSelectionIndicator = true,
                ShowClearButton = false,
                SelectedIndex = 0
            };
            EmissioneDocumenti_SiglaDoc_ComboBox.ValueChanged += EmissioneDocumenti_SiglaDoc_ComboBox_ValueChanged;
            EmissioneDocumenti_SiglaDoc_ComboBox.ComboBoxSource = new List<string>
            {
                "IC", "IS", "BD", "PX", "PR", "PC", "BC", "FT", "OC", "OX", "BS",
                "DL", "CO", "FC", "OF", "BF", "FF", "RF", "IN", "CL", "SL"
            };
            siglaGrid.Children.Add(EmissioneDocumenti_SiglaDoc_ComboBox, 2, 0);
            siglaGrid.Children.Add(new Label(), 3, 0);
            paginaLayout.Children.Add(siglaGrid);

            // Magazzini
            EmissioneDocumenti_Magazzini = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            EmissioneDocumenti_Magazzini.Children.Add(new Label());
            EmissioneDocumenti_Magazzino_Button = new Button
            {
                Text = "Magaz.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Magazzino_Button.Clicked += EmissioneDocumenti_Magazzino_Button_Clicked;
            EmissioneDocumenti_Magazzini.Children.Add(EmissioneDocumenti_Magazzino_Button);
            EmissioneDocumenti_Magazzino_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            EmissioneDocumenti_Magazzini.Children.Add(EmissioneDocumenti_Magazzino_Entry);
            EmissioneDocumenti_AMagazzino_Button = new Button
            {
                Text = "A Magaz.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_AMagazzino_Button.Clicked += EmissioneDocumenti_AMagazzino_Button_Clicked;
            EmissioneDocumenti_Magazzini.Children.Add(EmissioneDocumenti_AMagazzino_Button);
            EmissioneDocumenti_AMagazzino_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            EmissioneDocumenti_Magazzini.Children.Add(EmissioneDocumenti_AMagazzino_Entry);
            EmissioneDocumenti_Magazzini.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Magazzini);

            // Cliente
            EmissioneDocumenti_Cliente = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            EmissioneDocumenti_Cliente.Children.Add(new Label());
            EmissioneDocumenti_Cliente_Button = new Button
            {
                Text = "Cliente",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Cliente_Button.Clicked += EmissioneDocumenti_Cliente_Button_Clicked;
            EmissioneDocumenti_Cliente.Children.Add(EmissioneDocumenti_Cliente_Button);
            EmissioneDocumenti_Cliente_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            EmissioneDocumenti_Cliente.Children.Add(EmissioneDocumenti_Cliente_Entry);
            EmissioneDocumenti_Cliente.Children.Add(new Label
            {
                Text = "L:",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            });
            EmissioneDocumenti_ClienteListino_Entry = new Label
            {
                Text = "0",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Cliente.Children.Add(EmissioneDocumenti_ClienteListino_Entry);
            EmissioneDocumenti_Cliente.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Cliente);

            // Indirizzi
            EmissioneDocumenti_Indirizzi = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            EmissioneDocumenti_Indirizzi.Children.Add(new Label());
            EmissioneDocumenti_Indirizzo_Button = new Button
            {
                IsEnabled = false,
                Text = "Indirizzo",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Indirizzo_Button.Clicked += EmissioneDocumenti_Indirizzo_Button_Clicked;
            EmissioneDocumenti_Indirizzi.Children.Add(EmissioneDocumenti_Indirizzo_Button);
            EmissioneDocumenti_Indirizzo_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            EmissioneDocumenti_Indirizzi.Children.Add(EmissioneDocumenti_Indirizzo_Entry);
            EmissioneDocumenti_Indirizzi.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Indirizzi);

            // Numero e data
            Grid numeroGrid = new Grid { ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"), MinimumHeightRequest = 30 };
            EmissioneDocumenti_Numero_Label = new Label
            {
                Text = "Numero",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            numeroGrid.Children.Add(EmissioneDocumenti_Numero_Label, 0, 0);
            EmissioneDocumenti_Numero_Entry = new Entry
            {
                Text = "1",
                Placeholder = "Numero Doc.",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Numero_Entry.Completed += EmissioneDocumenti_Numero_Entry_Completed;
            EmissioneDocumenti_Numero_Entry.Unfocused += EmissioneDocumenti_Numero_Entry_Unfocused;
            numeroGrid.Children.Add(EmissioneDocumenti_Numero_Entry, 1, 0);
            EmissioneDocumenti_DataOrdine_Label = new Label
            {
                Text = "del",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            numeroGrid.Children.Add(EmissioneDocumenti_DataOrdine_Label, 2, 0);
            EmissioneDocumenti_DataOrdine_Entry = new Entry
            {
                Placeholder = "Inserire Data",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_DataOrdine_Entry.SetBinding(Entry.TextProperty, new Binding(".", stringFormat: "{0:dd/MM/yyyy}", source: DateTime.Today));
            EmissioneDocumenti_DataOrdine_Entry.Completed += EmissioneDocumenti_DataOrdine_Entry_Completed;
            numeroGrid.Children.Add(EmissioneDocumenti_DataOrdine_Entry, 3, 0);
            numeroGrid.Children.Add(new Label());
            paginaLayout.Children.Add(numeroGrid);

            // Ordine
            EmissioneDocumenti_Ordine_Grid = new Grid
            {
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30,
                IsVisible = false
            };
            EmissioneDocumenti_Ordine_Grid.Children.Add(new Label
            {
                Text = "Ordine",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Ordine_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Ordine",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Ordine_Entry.Completed += EmissioneDocumenti_Ordine_Entry_Completed;
            EmissioneDocumenti_Ordine_Grid.Children.Add(EmissioneDocumenti_Ordine_Entry, 1, 0);
            EmissioneDocumenti_Ordine_Grid.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Ordine_Grid);

            // Barcode e quantita
            Grid barcodeGrid = new Grid { ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"), MinimumHeightRequest = 30 };
            barcodeGrid.Children.Add(new Label
            {
                Text = "Barcode",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Barcode_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Barcode",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Barcode_Entry.Completed += EmissioneDocumenti_Barcode_Entry_Completed;
            EmissioneDocumenti_Barcode_Entry.Unfocused += EmissioneDocumenti_Barcode_Unfocused;
            EmissioneDocumenti_Barcode_Entry.Focused += EmissioneDocumenti_Barcode_Focused;
            barcodeGrid.Children.Add(EmissioneDocumenti_Barcode_Entry, 1, 0);
            EmissioneDocumenti_Quantita_Label = new Label
            {
                Text = "Qtà",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            barcodeGrid.Children.Add(EmissioneDocumenti_Quantita_Label, 2, 0);
            EmissioneDocumenti_Quantita_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Qtà",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Quantita_Entry.Completed += EmissioneDocumenti_Quantita_Entry_Completed;
            EmissioneDocumenti_Quantita_Entry.Focused += EmissioneDocumenti_Quantita_Entry_Focused;
            barcodeGrid.Children.Add(EmissioneDocumenti_Quantita_Entry, 3, 0);
            barcodeGrid.Children.Add(new Label());
            paginaLayout.Children.Add(barcodeGrid);

            // Colli
            EmissioneDocumenti_Colli_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            EmissioneDocumenti_Colli_Grid.Children.Add(new Label
            {
                Text = "Colli",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            EmissioneDocumenti_Colli_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Colli",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Colli_Entry.Completed += EmissioneDocumenti_Colli_Entry_Completed;
            EmissioneDocumenti_Colli_Entry.Focused += EmissioneDocumenti_Colli_Entry_Focused;
            EmissioneDocumenti_Colli_Grid.Children.Add(EmissioneDocumenti_Colli_Entry, 3, 0);
            EmissioneDocumenti_Colli_Grid.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Colli_Grid);

            // Lotti
            EmissioneDocumenti_Lotti_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            EmissioneDocumenti_Lotti_Grid.Children.Add(new Label
            {
                Text = "Lotto",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Lotto_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Lotto",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Lotto_Entry.Completed += EmissioneDocumenti_Lotto_Entry_Completed;
            EmissioneDocumenti_Lotti_Grid.Children.Add(EmissioneDocumenti_Lotto_Entry, 1, 0);
            EmissioneDocumenti_Lotti_Grid.Children.Add(new Label
            {
                Text = "Scad.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            EmissioneDocumenti_Scadenza_Entry = new Entry
            {
                Text = "",
                Placeholder = "Scadenza",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Scadenza_Entry.Completed += EmissioneDocumenti_Scadenza_Entry_Completed;
            EmissioneDocumenti_Lotti_Grid.Children.Add(EmissioneDocumenti_Scadenza_Entry, 3, 0);
            EmissioneDocumenti_Lotti_Grid.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Lotti_Grid);

            // Ubicazioni
            EmissioneDocumenti_Ubicazione_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(new Label
            {
                Text = "Ubic.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Ubicazione_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Ubicazione",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_Ubicazione_Entry.Completed += EmissioneDocumenti_Ubicazione_Entry_Completed;
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(EmissioneDocumenti_Ubicazione_Entry, 1, 0);
            EmissioneDocumenti_AUbicazione_Label = new Label
            {
                Text = "A Ubic.",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(EmissioneDocumenti_AUbicazione_Label, 2, 0);
            EmissioneDocumenti_AUbicazione_Entry = new Entry
            {
                Text = "",
                IsVisible = false,
                Placeholder = "a Ubicazione",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            EmissioneDocumenti_AUbicazione_Entry.Completed += EmissioneDocumenti_AUbicazione_Entry_Completed;
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(EmissioneDocumenti_AUbicazione_Entry, 3, 0);
            EmissioneDocumenti_Ubicazione_Grid.Children.Add(new Label());
            paginaLayout.Children.Add(EmissioneDocumenti_Ubicazione_Grid);

            // Descrizione
            Grid descrizioneGrid = new Grid { ColumnDefinitions = Colonne("2*, 8*, 1*"), MinimumHeightRequest = 30 };
            descrizioneGrid.Children.Add(new Label
            {
                Text = "Desc.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_Descrizione_Entry = new Entry
            {
                Text = "",
                IsEnabled = false,
                IsReadOnly = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            descrizioneGrid.Children.Add(EmissioneDocumenti_Descrizione_Entry, 1, 0);
            descrizioneGrid.Children.Add(new Label());
            paginaLayout.Children.Add(descrizioneGrid);

            // Griglia righe documento
            Grid righeGrid = new Grid { ColumnDefinitions = Colonne("1, 10*, 1") };
            righeGrid.Children.Add(new Label());
            EmissioneDocumenti_DataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                AutoGenerateColumnsMode = AutoGenerateColumnsMode.SmartReset,
                SelectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.None,
                SelectionUnit = SelectionUnit.Row,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSizer = ColumnSizer.Auto,
                RowHeight = 20,
                HeaderRowHeight = 20
            };
            EmissioneDocumenti_DataGrid.GridDoubleTapped += EmissioneDocumenti_DataGrid_GridDoubleTapped;
            EmissioneDocumenti_DataGrid.QueryRowStyle += EmissioneDocumenti_DataGrid_QueryRowStyle;
            EmissioneDocumenti_DataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Codice",
                MappingName = "CodiceArticolo",
                TextAlignment = TextAlignment.Start
            });
            EmissioneDocumenti_DataGrid_ColliColumn = new GridTextColumn
            {
                HeaderText = "Colli",
                MappingName = "Colli",
                IsHidden = true
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_ColliColumn);
            EmissioneDocumenti_DataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Qtà",
                MappingName = "Quantita"
            });
            EmissioneDocumenti_DataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Descrizione",
                MappingName = "DescrizioneArticolo",
                TextAlignment = TextAlignment.Start
            });
            EmissioneDocumenti_DataGrid_LottoColumn = new GridTextColumn
            {
                HeaderText = "Lotto",
                MappingName = "CodiceLotto",
                TextAlignment = TextAlignment.Start
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_LottoColumn);
            EmissioneDocumenti_DataGrid_ScadenzaColumn = new GridTextColumn
            {
                HeaderText = "Scadenza",
                MappingName = "DataLotto",
                TextAlignment = TextAlignment.Start
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_ScadenzaColumn);
            EmissioneDocumenti_DataGrid_UbicazioneColumn = new GridTextColumn
            {
                HeaderText = "Ubicazione",
                MappingName = "Ubicazione",
                TextAlignment = TextAlignment.Start
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_UbicazioneColumn);
            EmissioneDocumenti_DataGrid_AUbicazioneColumn = new GridTextColumn
            {
                HeaderText = "A Ubicazione",
                MappingName = "SottoUbicazione",
                IsHidden = true,
                TextAlignment = TextAlignment.Start
            };
            EmissioneDocumenti_DataGrid.Columns.Add(EmissioneDocumenti_DataGrid_AUbicazioneColumn);
            EmissioneDocumenti_DataGrid.Columns.Add(new GridTextColumn
            {
                HeaderText = "Barcode",
                MappingName = "BarcodeArticolo",
                TextAlignment = TextAlignment.Start
            });
            righeGrid.Children.Add(EmissioneDocumenti_DataGrid, 1, 0);
            righeGrid.Children.Add(new Label());
            paginaLayout.Children.Add(righeGrid);

            // Totali
            EmissioneDocumenti_GrigliaTotali_Entry = new Grid
            {
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 2*, 1*"),
                IsVisible = false,
                MinimumHeightRequest = 30
            };
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(new Label
            {
                Text = "QTA",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            EmissioneDocumenti_TotaleQTA_Entry = new Entry
            {
                Text = "0",
                Placeholder = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                IsReadOnly = true,
                HorizontalTextAlignment = TextAlignment.End
            };
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(EmissioneDocumenti_TotaleQTA_Entry, 1, 0);
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(new Label
            {
                Text = "Euro",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            EmissioneDocumenti_TotaleEuro_Entry = new Entry
            {
                Text = "0",
                Placeholder = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                IsReadOnly = true,
                FontSize = 12
            };
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(EmissioneDocumenti_TotaleEuro_Entry, 3, 0);
            Button ricalcolaButton = new Button
            {
                MinimumHeightRequest = 30,
                Text = "RT",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            ricalcolaButton.Clicked += EmissioneDocumenti_RicalcolaTotali_Button_Click;
            EmissioneDocumenti_GrigliaTotali_Entry.Children.Add(ricalcolaButton, 4, 0);
            paginaLayout.Children.Add(EmissioneDocumenti_GrigliaTotali_Entry);

            // Chiudi
            EmissioneDocumenti_Chiudi_Button = new Button
            {
                MinimumHeightRequest = 30,
                Text = "Chiudi",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            EmissioneDocumenti_Chiudi_Button.Clicked += EmissioneDocumenti_Chiudi_Button_Click;
            paginaLayout.Children.Add(EmissioneDocumenti_Chiudi_Button);
            paginaLayout.Children.Add(new Label());

            Content = paginaLayout;
        }
    }
}
