/*
 * Lets the user search records of type TipoAnagrafica by text, shows the matches in a Syncfusion
 * data grid and returns the chosen record through the public fields. A caller can preset
 * CodiceMexal so the page opens with that record found and selected. The button, a double tap on
 * the grid and Enter in the search box all run the same choose handler, which stores the choice
 * and removes the page. The caller reads the fields once the page is gone, and an empty
 * CodiceMexal means nothing was chosen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;


namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SceltaAnagrafica : ContentPage
    {
        /// <summary>
        /// Input and output: preset before showing to preselect a record, and read after the page
        /// closes.
        /// </summary>
        public string CodiceMexal = "";
        public string Anagrafica = "";
        public string Listino = "";
        public string TipoAnagrafica = "C";

        
        public SceltaAnagrafica()
        {
            InitializeComponent();
            SceltaAnagrafica_DataGrid.GridStyle = new MyGridStyle();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the page only closes through
            // the choose handler.
            return true;
        }
        public class MyGridStyle : DataGridStyle
        {
            public override float GetBorderWidth()
            {
                return 1.77f;
            }
        }
        public void SceltaAnagrafica_Appearing(object sender, EventArgs args)
        {
            if (CodiceMexal != "")
            {
                List<AnagraficheTable> AnagraficheList = App.Database.CercaCodiceMexalAnagraficheTable(CodiceMexal);
                if (AnagraficheList.Count > 0)
                {
                    // Setting Text fires TextChanged, which runs a search; the lines below then
                    // replace that grid content with the looked-up list.
                    SceltaAnagrafica_Ricerca_Entry.Text = AnagraficheList[0].Descrizione;
                    SceltaAnagrafica_Ricerca_Entry.CursorPosition = 0;
                    SceltaAnagrafica_Ricerca_Entry.SelectionLength = SceltaAnagrafica_Ricerca_Entry.Text.Length;
                    SceltaAnagrafica_DataGrid.ItemsSource = AnagraficheList;
                    SceltaAnagrafica_DataGrid.SelectedItem = AnagraficheList[0];
                }
            }
            SceltaAnagrafica_Ricerca_Entry.Focus();
        }
        public void SceltaAnagrafica_Scegli_Button_Click(object sender, EventArgs args)
        {
            if (SceltaAnagrafica_DataGrid.SelectedItem != null)
            {
                CodiceMexal = ((AnagraficheTable)SceltaAnagrafica_DataGrid.SelectedItem).CodiceMexal;
                Anagrafica = ((AnagraficheTable)SceltaAnagrafica_DataGrid.SelectedItem).Descrizione;
                // Listino comes from a second lookup by code rather than from the selected grid
                // row.
                List<AnagraficheTable> AnaList = App.Database.CercaCodiceMexalAnagraficheTable(CodiceMexal);
                Listino = AnaList[0].Listino;
            }
            else
            {
                // Only CodiceMexal is cleared; Anagrafica and Listino keep their previous values.
                CodiceMexal = "";
            }
            Navigation.RemovePage(this);
        }
        private void SceltaAnagrafica_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        {
            SceltaAnagrafica_Scegli_Button_Click(null, null);
        }
        public void SceltaAnagrafica_Ricerca_Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            List<AnagraficheTable> AnagraficheList = new List<AnagraficheTable>();
            // Whitespace-only text skips the search and leaves an empty list, which clears the
            // grid.
            if (SceltaAnagrafica_Ricerca_Entry.Text.Trim() != "")
            {
                AnagraficheList = App.Database.CercaAnagraficheTable(TipoAnagrafica, SceltaAnagrafica_Ricerca_Entry.Text.Trim());
            }
            SceltaAnagrafica_DataGrid.ItemsSource = AnagraficheList;
            // Selecting the first match lets Enter in the search box choose it directly.
            if (AnagraficheList.Count > 0)
            {
                SceltaAnagrafica_DataGrid.SelectedItem = AnagraficheList[0];
            }
        }
        public void SceltaAnagrafica_Ricerca_Entry_Completed(object sender, EventArgs args)
        {
            SceltaAnagrafica_Scegli_Button_Click(null, null);
        }

        private async void SceltaAnagrafica_Ricerca_Entry_Focused(object sender, FocusEventArgs e)
        {
            // Selects all text 100 ms after focus, so new typing replaces the current search.
            await Task.Delay(100);
            SceltaAnagrafica_Ricerca_Entry.CursorPosition = 0;
            SceltaAnagrafica_Ricerca_Entry.SelectionLength = SceltaAnagrafica_Ricerca_Entry.Text.Length;
        }
    }
}
