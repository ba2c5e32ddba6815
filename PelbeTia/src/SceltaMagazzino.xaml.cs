/*
 * Shows a searchable grid of records from App.Database and returns the picked record's Codice and
 * Descrizione through the public CodiceMexal and Magazzino fields before removing the page from
 * the navigation stack. On appearing, a non-empty CodiceMexal is looked up to preselect its
 * record; otherwise the entry text drives the search. Typing reruns the search and selects the
 * first row, and the button, double tap and entry completion all end in the same choose path.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfDataGrid.XForms;

namespace PelbeTia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SceltaMagazzino : ContentPage
	{
		/// <summary>
		/// Input and output: read on appearing as a lookup code, then overwritten with the chosen
		/// Codice, or "" when no row is selected.
		/// </summary>
		public String CodiceMexal = "";
		public String Magazzino = "";
		private String TipoLayout = "";

		public SceltaMagazzino()
		{
			InitializeComponent();

            SceltaMagazzino_DataGrid.GridStyle = new MyGridStyle();

            List<ConfigurazioneTable> TableConfigurazioneTable = App.Database.GetConfigurazioneTable();

            if (TableConfigurazioneTable.Count > 0)
            {
                TipoLayout = TableConfigurazioneTable[0].TipoLayout;
                // Only the "IRDENG" layout translates the header; other layouts keep the label's
                // XAML text.
                if (TipoLayout == "IRDENG")
                {
                    SceltaMagazzino_Intestazione_Label.Text = Supporto.Traduzione(TipoLayout, SceltaMagazzino_Intestazione_Label.Text);
                }

            }

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the back press, so the page is left through the choose
            // handler, which sets both fields first.
            return true;
        }

        public class MyGridStyle : DataGridStyle
		{
			public override float GetBorderWidth()
			{
				return 1.77f;
			}
		}

		public void SceltaMagazzino_Appearing(Object sender, EventArgs args)
		{

            List<MagazziniTable> TableMagazziniTable = new List<MagazziniTable>();

            if (CodiceMexal != "")
            {
                TableMagazziniTable = App.Database.CercaCodiceMexalMagazziniTable(CodiceMexal);  
                // If the code lookup finds nothing, the grid source and entry text stay as they
                // were.
                if (TableMagazziniTable.Count > 0)
                {
                    SceltaMagazzino_Ricerca_Entry.Text = TableMagazziniTable[0].Descrizione;

                    // Selecting the whole description lets the first keystroke replace it with a
                    // new search.
                    SceltaMagazzino_Ricerca_Entry.CursorPosition = 0;
                    SceltaMagazzino_Ricerca_Entry.SelectionLength = SceltaMagazzino_Ricerca_Entry.Text.Length;

                    // Set after the entry text, so the grid shows the code lookup result list.
                    SceltaMagazzino_DataGrid.ItemsSource = TableMagazziniTable;
                    SceltaMagazzino_DataGrid.SelectedItem = TableMagazziniTable[0];
                }
            }
            else
            {
                TableMagazziniTable = App.Database.CercaMagazziniTable(SceltaMagazzino_Ricerca_Entry.Text.Trim());
                SceltaMagazzino_DataGrid.ItemsSource = TableMagazziniTable;
                if (TableMagazziniTable.Count > 0)
                {
                    SceltaMagazzino_DataGrid.SelectedItem = TableMagazziniTable[0];
                }
            }

            SceltaMagazzino_Ricerca_Entry.Focus();
		}

        public void SceltaMagazzino_Scegli_Button_Click(Object sender, EventArgs args)
        {
            // Clearing both fields keeps earlier values from being returned when nothing is
            // selected.
            if (SceltaMagazzino_DataGrid.SelectedItem == null)
            {
                CodiceMexal = "";
                Magazzino = "";

            }
            else
            {
                CodiceMexal = ((MagazziniTable)SceltaMagazzino_DataGrid.SelectedItem).Codice;
                Magazzino = ((MagazziniTable)SceltaMagazzino_DataGrid.SelectedItem).Descrizione;
            }
            // Removes this page rather than popping it; the chosen values stay in the public
            // fields.
            Navigation.RemovePage(this);

        }

        private void SceltaMagazzino_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        {
            SceltaMagazzino_Scegli_Button_Click(null, null);
        }

        public void SceltaMagazzino_Ricerca_Entry_TextChanged(Object sender, TextChangedEventArgs e)
		{
            
            List<MagazziniTable> TableMagazziniTable = new List<MagazziniTable>();

            // Each text change reruns the trimmed search and preselects its first row, so
            // completing the entry or pressing the button picks the top match.
            TableMagazziniTable = App.Database.CercaMagazziniTable(SceltaMagazzino_Ricerca_Entry.Text.Trim());
            SceltaMagazzino_DataGrid.ItemsSource = TableMagazziniTable;
            if (TableMagazziniTable.Count > 0)
            {
                SceltaMagazzino_DataGrid.SelectedItem = TableMagazziniTable[0];
            }

        }

        public void SceltaMagazzino_Ricerca_Entry_Completed(Object sender, EventArgs args)
		{
            SceltaMagazzino_Scegli_Button_Click(null, null);
		}

        async void SceltaMagazzino_Ricerca_Entry_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The 100 ms wait lets focus handling finish before the full text is selected.
            await System.Threading.Tasks.Task.Delay(100);

            SceltaMagazzino_Ricerca_Entry.CursorPosition = 0;
            SceltaMagazzino_Ricerca_Entry.SelectionLength = SceltaMagazzino_Ricerca_Entry.Text.Length;
        }

    }
}
