/*
 * Builds the order-picking page's whole control tree in code: a vertical stack of header,
 * warehouse, customer, order number and date, barcode and quantity, parcels, lot, location,
 * description, image, a data grid of read rows, and close buttons. Each row is a horizontal stack
 * or a weighted grid, padded at the edges with empty labels. The page's event handlers are
 * attached as each control is created, and the page content is assigned only after every row has
 * been added.
 */
using System;
using System.Timers;
using Newtonsoft.Json;
using RestSharp;
using SQLite;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    public partial class OrdineCliente : ContentPage
    {
        private Label EvasioneOrdini_Intestazione_Label;
        /// <summary>
        /// The warehouse row starts hidden; the parcel, lot, location and image grids below do too.
        /// </summary>
        private StackLayout OrdineCliente_Magazzini;
        private Button OrdineCliente_Magazzino_Button;
        private Entry OrdineCliente_Magazzino_Entry;
        private StackLayout StackLayout_Cliente;
        private Button OrdineCliente_Cliente_Button;
        private Entry OrdineCliente_Cliente_Entry;
        private Grid Testata_Ordine_Numero_Data;
        private Entry OrdineCliente_NOrdine_Entry;
        private Label OrdineCliente_DataOrdine_Label;
        private Entry OrdineCliente_DataOrdine_Entry;
        private Grid OrdineCliente_Barcode_Grid;
        private Entry OrdineCliente_Barcode_Entry;
        private Label OrdineCliente_Quantita_Label;
        private Entry OrdineCliente_Quantita_Entry;
        private Grid OrdineCliente_Colli_Grid;
        private Label OrdineCliente_NumCollo_Label;
        private Button OrdineCliente_NumCollo_Button;
        private Entry OrdineCliente_NumCollo_Entry;
        private Label OrdineCliente_Colli_Label;
        private Entry OrdineCliente_Colli_Entry;
        private Grid OrdineCliente_Lotti_Grid;
        private Entry OrdineCliente_Lotto_Entry;
        private Entry OrdineCliente_Scadenza_Entry;
        private Grid OrdineCliente_Ubicazione_Grid;
        private Label OrdineCliente_Ubicazione_Label;
        private Entry OrdineCliente_Ubicazione_Entry;
        private Label OrdineCliente_NomeCollo_Label;
        private Entry OrdineCliente_NomeCollo_Entry;
        private Grid OrdineCliente_Descrizione_Grid;
        private Entry OrdineCliente_Descrizione_Entry;
        private Button OrdineCliente_ApriImmagine_Button;
        private Grid OrdineCliente_ImmagineArticolo_Image_Grid;
        private Image OrdineCliente_ImmagineArticolo_Image;
        private Grid OrdineCliente_Dati_Grid;
        private SfDataGrid OrdineCliente_DataGrid;
        /// <summary>
        /// Only columns kept in fields can be reached after setup; Colli, Pallet, UdM C and UdM P
        /// start hidden.
        /// </summary>
        private GridTextColumn OrdineCliente_DataGrid_ColliColumn;
        private GridTextColumn OrdineCliente_DataGrid_LottoColumn;
        private GridTextColumn OrdineCliente_DataGrid_ScadenzaColumn;
        private GridTextColumn OrdineCliente_DataGrid_MagazzinoColumn;
        private GridTextColumn OrdineCliente_DataGrid_UbicazioneColumn;
        private GridTextColumn OrdineCliente_DataGrid_ColloColumn;
        private GridTextColumn OrdineCliente_DataGrid_PalletColumn;
        private GridTextColumn OrdineCliente_DataGrid_NomeColloColumn;
        private GridTextColumn OrdineCliente_DataGrid_NomePalletColumn;
        private GridTextColumn OrdineCliente_DataGrid_BarcodeArticoloColumn;
        private Grid OrdineCliente_ChiudiESalva_Grid;
        private Button OrdineCliente_Chiudi_Button;
        private Button OrdineCliente_ChiudiEInvia_Button;

        /// <summary>
        /// Parses a column definition string with the converter XAML uses, e.g. "2*, 3*, 2*, 3*,
        /// 1*" gives five star columns, the first taking 2/11 of the width.
        /// </summary>
        private static ColumnDefinitionCollection Colonne(string definizione)
        {
            return (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(definizione);
        }

        /// <summary>
        /// The date entry binds to DateTime.Today once, shown as dd/MM/yyyy. The "0*" column gives
        /// the image button no star width. The "1" columns in the data and close grids are one-unit
        /// margins.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.LightGray;
            Appearing += OrdineCliente_Appearing;

            var contenitore = new StackLayout { Spacing = 2 };

            // Intestazione
            EvasioneOrdini_Intestazione_Label = new Label
            {
                Text = "Evasione ordini",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 16
            };
            var intestazione = new Frame
            {
                BackgroundColor = Color.FromHex("#2196F3"),
                Padding = new Thickness(2),
                CornerRadius = 0,
                Content = EvasioneOrdini_Intestazione_Label
            };
            contenitore.Children.Add(intestazione);

            // Magazzino
            OrdineCliente_Magazzini = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            OrdineCliente_Magazzini.Children.Add(new Label());
            OrdineCliente_Magazzino_Button = new Button
            {
                Text = "Magaz.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            OrdineCliente_Magazzino_Button.Clicked += OrdineCliente_Magazzino_Button_Clicked;
            OrdineCliente_Magazzini.Children.Add(OrdineCliente_Magazzino_Button);
            OrdineCliente_Magazzino_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            OrdineCliente_Magazzini.Children.Add(OrdineCliente_Magazzino_Entry);
            OrdineCliente_Magazzini.Children.Add(new Label());
            contenitore.Children.Add(OrdineCliente_Magazzini);

            // Cliente
            StackLayout_Cliente = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout_Cliente.Children.Add(new Label());
            OrdineCliente_Cliente_Button = new Button
            {
                Text = "Cliente",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            OrdineCliente_Cliente_Button.Clicked += OrdineCliente_Cliente_Button_Clicked;
            StackLayout_Cliente.Children.Add(OrdineCliente_Cliente_Button);
            OrdineCliente_Cliente_Entry = new Entry
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                IsReadOnly = true
            };
            StackLayout_Cliente.Children.Add(OrdineCliente_Cliente_Entry);
            StackLayout_Cliente.Children.Add(new Label());
            contenitore.Children.Add(StackLayout_Cliente);

            // Numero e data ordine
            Testata_Ordine_Numero_Data = new Grid
            {
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            Testata_Ordine_Numero_Data.Children.Add(new Label
            {
                Text = "N.Ord.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            OrdineCliente_NOrdine_Entry = new Entry
            {
                Text = "",
                Placeholder = "Num. Ordine",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 10
            };
            OrdineCliente_NOrdine_Entry.Completed += OrdineCliente_NOrdine_Entry_Completed;
            OrdineCliente_NOrdine_Entry.Unfocused += OrdineCliente_NOrdine_Entry_Unfocused;
            Testata_Ordine_Numero_Data.Children.Add(OrdineCliente_NOrdine_Entry, 1, 0);
            OrdineCliente_DataOrdine_Label = new Label
            {
                Text = "del",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            Testata_Ordine_Numero_Data.Children.Add(OrdineCliente_DataOrdine_Label, 2, 0);
            OrdineCliente_DataOrdine_Entry = new Entry
            {
                Placeholder = "Inserire Data",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_DataOrdine_Entry.SetBinding(Entry.TextProperty, new Binding(".", stringFormat: "{0:dd/MM/yyyy}", source: DateTime.Today));
            OrdineCliente_DataOrdine_Entry.Completed += OrdineCliente_DataOrdine_Entry_Completed;
            Testata_Ordine_Numero_Data.Children.Add(OrdineCliente_DataOrdine_Entry, 3, 0);
            Testata_Ordine_Numero_Data.Children.Add(new Label(), 4, 0);
            contenitore.Children.Add(Testata_Ordine_Numero_Data);

            // Barcode e quantità
            OrdineCliente_Barcode_Grid = new Grid
            {
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            OrdineCliente_Barcode_Grid.Children.Add(new Label
            {
                Text = "Barcode",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            OrdineCliente_Barcode_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Barcode",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_Barcode_Entry.Completed += OrdineCliente_Barcode_Entry_Completed;
            OrdineCliente_Barcode_Entry.Unfocused += OrdineCliente_Barcode_Unfocused;
            OrdineCliente_Barcode_Entry.Focused += OrdineCliente_Barcode_Focused;
            OrdineCliente_Barcode_Grid.Children.Add(OrdineCliente_Barcode_Entry, 1, 0);
            OrdineCliente_Quantita_Label = new Label
            {
                Text = "Qtà",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            OrdineCliente_Barcode_Grid.Children.Add(OrdineCliente_Quantita_Label, 2, 0);
            OrdineCliente_Quantita_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Qtà",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_Quantita_Entry.Completed += OrdineCliente_Quantita_Entry_Completed;
            OrdineCliente_Quantita_Entry.Focused += OrdineCliente_Quantita_Entry_Focused;
            OrdineCliente_Barcode_Grid.Children.Add(OrdineCliente_Quantita_Entry, 3, 0);
            OrdineCliente_Barcode_Grid.Children.Add(new Label(), 4, 0);
            contenitore.Children.Add(OrdineCliente_Barcode_Grid);

            // Colli
            OrdineCliente_Colli_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 2*, 1*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            OrdineCliente_NumCollo_Label = new Label
            {
                Text = "Collo",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            OrdineCliente_Colli_Grid.Children.Add(OrdineCliente_NumCollo_Label, 0, 0);
            OrdineCliente_NumCollo_Button = new Button
            {
                Text = "+",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            OrdineCliente_NumCollo_Button.Clicked += OrdineCliente_NumCollo_Button_Clicked;
            OrdineCliente_Colli_Grid.Children.Add(OrdineCliente_NumCollo_Button, 1, 0);
            OrdineCliente_NumCollo_Entry = new Entry
            {
                Text = "",
                Placeholder = "Num. Collo",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_NumCollo_Entry.Completed += OrdineCliente_NumCollo_Entry_Completed;
            OrdineCliente_Colli_Grid.Children.Add(OrdineCliente_NumCollo_Entry, 2, 0);
            OrdineCliente_Colli_Label = new Label
            {
                Text = "Colli",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            OrdineCliente_Colli_Grid.Children.Add(OrdineCliente_Colli_Label, 3, 0);
            OrdineCliente_Colli_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Colli",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_Colli_Entry.Completed += OrdineCliente_Colli_Entry_Completed;
            OrdineCliente_Colli_Entry.Focused += OrdineCliente_Colli_Entry_Focused;
            OrdineCliente_Colli_Grid.Children.Add(OrdineCliente_Colli_Entry, 4, 0);
            OrdineCliente_Colli_Grid.Children.Add(new Label(), 5, 0);
            contenitore.Children.Add(OrdineCliente_Colli_Grid);

            // Lotto e scadenza
            OrdineCliente_Lotti_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            OrdineCliente_Lotti_Grid.Children.Add(new Label
            {
                Text = "Lotto",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            OrdineCliente_Lotto_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Lotto",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_Lotto_Entry.Completed += OrdineCliente_Lotto_Entry_Completed;
            OrdineCliente_Lotti_Grid.Children.Add(OrdineCliente_Lotto_Entry, 1, 0);
            OrdineCliente_Lotti_Grid.Children.Add(new Label
            {
                Text = "Scad.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            OrdineCliente_Scadenza_Entry = new Entry
            {
                Text = "",
                Placeholder = "Scadenza",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_Scadenza_Entry.Completed += OrdineCliente_Scadenza_Entry_Completed;
            OrdineCliente_Lotti_Grid.Children.Add(OrdineCliente_Scadenza_Entry, 3, 0);
            OrdineCliente_Lotti_Grid.Children.Add(new Label(), 4, 0);
            contenitore.Children.Add(OrdineCliente_Lotti_Grid);

            // Ubicazione
            OrdineCliente_Ubicazione_Grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions = Colonne("2*, 3*, 2*, 3*, 1*"),
                MinimumHeightRequest = 30
            };
            OrdineCliente_Ubicazione_Label = new Label
            {
                Text = "Ubic.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            OrdineCliente_Ubicazione_Grid.Children.Add(OrdineCliente_Ubicazione_Label, 0, 0);
            OrdineCliente_Ubicazione_Entry = new Entry
            {
                Text = "",
                Placeholder = "Ins. Ubicazione",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_Ubicazione_Entry.Completed += OrdineCliente_Ubicazione_Entry_Completed;
            OrdineCliente_Ubicazione_Grid.Children.Add(OrdineCliente_Ubicazione_Entry, 1, 0);
            OrdineCliente_NomeCollo_Label = new Label
            {
                Text = "UdM C",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            OrdineCliente_Ubicazione_Grid.Children.Add(OrdineCliente_NomeCollo_Label, 2, 0);
            OrdineCliente_NomeCollo_Entry = new Entry
            {
                Text = "",
                Placeholder = "Nome Collo",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                IsVisible = false
            };
            OrdineCliente_NomeCollo_Entry.Completed += OrdineCliente_NomeCollo_Entry_Completed;
            OrdineCliente_Ubicazione_Grid.Children.Add(OrdineCliente_NomeCollo_Entry, 3, 0);
            OrdineCliente_Ubicazione_Grid.Children.Add(new Label(), 4, 0);
            contenitore.Children.Add(OrdineCliente_Ubicazione_Grid);

            // Descrizione articolo
            OrdineCliente_Descrizione_Grid = new Grid
            {
                ColumnDefinitions = Colonne("2*, 8*, 0*, 1*"),
                MinimumHeightRequest = 30
            };
            OrdineCliente_Descrizione_Grid.Children.Add(new Label
            {
                Text = "Desc.",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            OrdineCliente_Descrizione_Entry = new Entry
            {
                Text = "",
                IsEnabled = false,
                IsReadOnly = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12
            };
            OrdineCliente_Descrizione_Grid.Children.Add(OrdineCliente_Descrizione_Entry, 1, 0);
            OrdineCliente_ApriImmagine_Button = new Button
            {
                MinimumWidthRequest = 140,
                IsVisible = false,
                Text = "Apri Immagine",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            OrdineCliente_ApriImmagine_Button.Clicked += OrdineCliente_ApriImmagine_Button_Click;
            OrdineCliente_Descrizione_Grid.Children.Add(OrdineCliente_ApriImmagine_Button, 2, 0);
            OrdineCliente_Descrizione_Grid.Children.Add(new Label(), 3, 0);
            contenitore.Children.Add(OrdineCliente_Descrizione_Grid);

            // Immagine articolo
            OrdineCliente_ImmagineArticolo_Image_Grid = new Grid { IsVisible = false };
            OrdineCliente_ImmagineArticolo_Image = new Image { Aspect = Aspect.AspectFit };
            OrdineCliente_ImmagineArticolo_Image_Grid.Children.Add(OrdineCliente_ImmagineArticolo_Image);
            contenitore.Children.Add(OrdineCliente_ImmagineArticolo_Image_Grid);

            // Righe lette
            OrdineCliente_Dati_Grid = new Grid
            {
                ColumnDefinitions = Colonne("1, 10*, 1"),
                MinimumHeightRequest = 30
            };
            OrdineCliente_Dati_Grid.Children.Add(new Label(), 0, 0);
            OrdineCliente_DataGrid = new SfDataGrid
            {
                AutoGenerateColumns = false,
                AutoGenerateColumnsMode = AutoGenerateColumnsMode.SmartReset,
                SelectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.None,
                SelectionUnit = SelectionUnit.Row,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSizer = ColumnSizer.Star,
                RowHeight = 20,
                HeaderRowHeight = 20
            };
            OrdineCliente_DataGrid.GridDoubleTapped += OrdineCliente_DataGrid_GridDoubleTapped;
            OrdineCliente_DataGrid.QueryRowStyle += OrdineCliente_DataGrid_QueryRowStyle;

            OrdineCliente_DataGrid.Columns.Add(new GridTextColumn { HeaderText = "Codice", MappingName = "CodiceArticolo" });
            OrdineCliente_DataGrid_ColliColumn = new GridTextColumn { HeaderText = "Colli", MappingName = "Colli", IsHidden = true };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_ColliColumn);
            OrdineCliente_DataGrid.Columns.Add(new GridTextColumn { HeaderText = "Qtà", MappingName = "Quantita" });
            OrdineCliente_DataGrid.Columns.Add(new GridTextColumn { HeaderText = "Descrizione", TextAlignment = TextAlignment.Start, MappingName = "DescrizioneArticolo" });
            OrdineCliente_DataGrid_LottoColumn = new GridTextColumn { HeaderText = "Lotto", MappingName = "CodiceLotto" };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_LottoColumn);
            OrdineCliente_DataGrid_ScadenzaColumn = new GridTextColumn { HeaderText = "Scadenza", MappingName = "DataLotto" };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_ScadenzaColumn);
            OrdineCliente_DataGrid_MagazzinoColumn = new GridTextColumn { HeaderText = "Mag", MappingName = "Magazzino", TextAlignment = TextAlignment.Start };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_MagazzinoColumn);
            OrdineCliente_DataGrid_UbicazioneColumn = new GridTextColumn { HeaderText = "Ubi", MappingName = "Ubicazione", TextAlignment = TextAlignment.Start };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_UbicazioneColumn);
            OrdineCliente_DataGrid_ColloColumn = new GridTextColumn { HeaderText = "Collo", MappingName = "NumeroDelCollo" };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_ColloColumn);
            OrdineCliente_DataGrid_PalletColumn = new GridTextColumn { HeaderText = "Pallet", MappingName = "Extra4", IsHidden = true };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_PalletColumn);
            OrdineCliente_DataGrid_NomeColloColumn = new GridTextColumn { HeaderText = "UdM C", MappingName = "Extra2", IsHidden = true };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_NomeColloColumn);
            OrdineCliente_DataGrid_NomePalletColumn = new GridTextColumn { HeaderText = "UdM P", MappingName = "Extra5", IsHidden = true };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_NomePalletColumn);
            OrdineCliente_DataGrid_BarcodeArticoloColumn = new GridTextColumn { HeaderText = "Barcode", MappingName = "BarcodeArticolo" };
            OrdineCliente_DataGrid.Columns.Add(OrdineCliente_DataGrid_BarcodeArticoloColumn);

            OrdineCliente_Dati_Grid.Children.Add(OrdineCliente_DataGrid, 1, 0);
            OrdineCliente_Dati_Grid.Children.Add(new Label(), 2, 0);
            contenitore.Children.Add(OrdineCliente_Dati_Grid);

            // Chiusura
            OrdineCliente_ChiudiESalva_Grid = new Grid
            {
                ColumnDefinitions = Colonne("1, 5*,5*, 1"),
                MinimumHeightRequest = 30
            };
            OrdineCliente_Chiudi_Button = new Button
            {
                MinimumHeightRequest = 30,
                Text = "Chiudi",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            OrdineCliente_Chiudi_Button.Clicked += OrdineCliente_Chiudi_Button_Click;
            OrdineCliente_ChiudiESalva_Grid.Children.Add(OrdineCliente_Chiudi_Button, 1, 0);
            OrdineCliente_ChiudiEInvia_Button = new Button
            {
                MinimumHeightRequest = 30,
                Text = "Chiudi e Invia",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            OrdineCliente_ChiudiEInvia_Button.Clicked += OrdineCliente_ChiudiEInvia_Button_Click;
            OrdineCliente_ChiudiESalva_Grid.Children.Add(OrdineCliente_ChiudiEInvia_Button, 2, 0);
            OrdineCliente_ChiudiESalva_Grid.Children.Add(new Label(), 3, 0);
            contenitore.Children.Add(OrdineCliente_ChiudiESalva_Grid);

            Content = contenitore;
        }
    }
}
