/*
 * Shows the customer orders ("OC") stored in the local database in a grid, filtered by the search
 * entry, and opens the chosen one in an OrdineCliente page. The choose handler pushes that page,
 * then polls its Attivo flag every 200 ms until it is cleared, and copies its DaInviare result
 * back. The public fields carry the search text, chosen order number, user and outcome between
 * this page and the code that opens it. On IRD layouts the constructor translates the visible
 * texts.
 */
using System;
using System.Collections.Generic;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaOrdini : ContentPage
    {
        /// <summary>
        /// Attivo is set false only when this page removes itself; DaInviare is false after Chiudi
        /// and otherwise mirrors the order page's result.
        /// </summary>
        public bool Attivo, DaInviare;

        /// <summary>
        /// Ricerca is put back into the search entry each time the page appears, so a returning
        /// user sees the previous filter; NumeroDoc stays empty when nothing is selected.
        /// </summary>
        public string Ricerca = "", NumeroDoc = "", Utente = "";
        string TipoLayout = "";

        public ListaOrdini()
        {
            InitializeComponent();

            ListaOrdini_DataGrid.GridStyle = new MyGridStyle();
            #region Traduzioni
            List<ConfigurazioneTable> ConfigList = App.Database.GetConfigurazioneTable();
            if (ConfigList.Count > 0)
            {
                // Only the first configuration row counts; with no rows TipoLayout stays empty and
                // the XAML texts are kept.
                TipoLayout = ConfigList[0].TipoLayout;
                if (TipoLayout == "IRD" || TipoLayout == "IRDENG")
                {
                    // The header is first reset to its Italian base text, then translated like the
                    // other controls.
                    ListaOrdini_Intestazione_Label.Text = "Lista bolle";
                    ListaOrdini_Intestazione_Label.Text = Supporto.Traduzione(TipoLayout, ListaOrdini_Intestazione_Label.Text);
                    ListaOrdini_Scegli_Button.Text = Supporto.Traduzione(TipoLayout, ListaOrdini_Scegli_Button.Text);
                    ListaOrdini_Chiudi_Button.Text = Supporto.Traduzione(TipoLayout, ListaOrdini_Chiudi_Button.Text);
                    ListaOrdini_Ricerca_Entry.Text = Supporto.Traduzione(TipoLayout, ListaOrdini_Ricerca_Entry.Text);
                    ListaOrdini_Ricerca_Entry.Placeholder = Supporto.Traduzione(TipoLayout, ListaOrdini_Ricerca_Entry.Placeholder);
                    foreach (var c in ListaOrdini_DataGrid.Columns)
                        c.HeaderText = Supporto.Traduzione(TipoLayout, c.HeaderText);
                }
            }
            #endregion
        }

        /// <summary>
        /// Returning true ignores the hardware back button, so the page is left only through Chiudi
        /// or after a chosen order must be sent.
        /// </summary>
        protected override bool OnBackButtonPressed()
        { return true; }

        #region Eventi

        public void ListaOrdini_Appearing(object sender, EventArgs args)
        {
            ListaOrdini_Ricerca_Entry.Text = Ricerca;
            string FiltroUtente = "";
            List<ListaOrdiniTable> DocList = new List<ListaOrdiniTable>();
            // Each change of the search text also reloads the grid through the TextChanged
            // handler, which passes the same empty last argument.
            DocList = App.Database.RiempiGridListaMovimentiTable("OC", ListaOrdini_Ricerca_Entry.Text.Trim(), FiltroUtente);
            ListaOrdini_DataGrid.ItemsSource = DocList;
            ListaOrdini_Ricerca_Entry.Focus();
        }

        public async void ListaOrdini_Scegli_Button_Click(object sender, EventArgs args)
        {
            // With no selection only NumeroDoc is cleared and the page stays open.
            if (ListaOrdini_DataGrid.SelectedItem == null)
                NumeroDoc = "";
            else
            {
                Ricerca = ListaOrdini_Ricerca_Entry.Text;
                NumeroDoc = ((ListaOrdiniTable)ListaOrdini_DataGrid.SelectedItem).Ordine;
                
                OrdineCliente oc = new OrdineCliente();
                oc.NumeroOrdine = NumeroDoc;
                oc.DaListaOrdini = true;
                oc.Utente = Utente;
                NavigationPage.SetHasNavigationBar(oc, false);
                NavigationPage.SetHasBackButton(oc, false);
                await ((NavigationPage)Application.Current.MainPage).PushAsync(oc);
                // Attivo is set only after the push completes, then the loop awaits rather than
                // blocks, so the UI keeps running until the order page clears it.
                oc.Attivo = true;
                while (oc.Attivo)
                    await System.Threading.Tasks.Task.Delay(200);
                DaInviare = oc.DaInviare;
                if (DaInviare)
                {
                    // The page leaves the stack only when the order page reports something to
                    // send; otherwise the list stays for another choice.
                    Navigation.RemovePage(this);
                    Attivo = false;
                }
            }
        }

        public void ListaOrdini_Chiudi_Button_Click(object sender, EventArgs args)
        {
            DaInviare = false;
            Navigation.RemovePage(this);
            Attivo = false;
        }

        /// <summary>
        /// A double tap acts exactly like pressing Scegli.
        /// </summary>
        void ListaOrdini_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        { ListaOrdini_Scegli_Button_Click(null, null); }

        public void ListaOrdini_Ricerca_Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            List<ListaOrdiniTable> DocList = new List<ListaOrdiniTable>();
            DocList = App.Database.RiempiGridListaMovimentiTable("OC", ListaOrdini_Ricerca_Entry.Text.Trim(), "");
            ListaOrdini_DataGrid.ItemsSource = DocList;
            // Preselecting the first match lets Enter in the search box open it at once.
            if (DocList.Count > 0)
                ListaOrdini_DataGrid.SelectedItem = DocList[0];
        }

        public void ListaOrdini_Ricerca_Entry_Completed(object sender, EventArgs args)
        { ListaOrdini_Scegli_Button_Click(null, null); }

        async void ListaOrdini_Ricerca_Entry_Focused(object sender, FocusEventArgs e)
        {
            await System.Threading.Tasks.Task.Delay(100);
            ListaOrdini_Ricerca_Entry.CursorPosition = 0;
            // Selecting the whole text makes the next keystroke replace the old search.
            ListaOrdini_Ricerca_Entry.SelectionLength = ListaOrdini_Ricerca_Entry.Text.Length;
        }
        #endregion

        /// <summary>
        /// Grid style whose only change is a border width of 1.77.
        /// </summary>
        public class MyGridStyle : DataGridStyle
        { public override float GetBorderWidth()
            { return 1.77f; } }
    }
}
