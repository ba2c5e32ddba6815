/*
 * Lets the user search articles in the local database and pick one. Typing in the entry queries
 * App.Database.CercaArticoliTable, fills the grid and preselects the first row. The choose button,
 * a double tap on the grid or Enter in the entry copy the selected row's code and description into
 * public fields, remove the page and set Chiuso. A caller sets Articolo before showing the page to
 * prefill the search, then reads CodiceMexal and Articolo once Chiuso is true.
 */
using RestSharp;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using PelbeTia;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RicercaArticolo : ContentPage
	{
		/// <summary>
		/// Set only after the page has removed itself, so once it is true the result fields are
		/// final.
		/// </summary>
		public bool Chiuso;

		public string CodiceMexal = "";
		public string Articolo = "";

		public RicercaArticolo()
		{
			InitializeComponent();
            RicercaArticolo_DataGrid.GridStyle = new MyGridStyle();
        }

        /// <summary>
        /// Returning true ignores the hardware back button, so the page can only be closed through
        /// the choose path.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
			return true;
        }

        public void RicercaArticolo_Appearing (System.Object sender, System.EventArgs args)
        {
			// If this changes the text, TextChanged fires and runs the search.
			RicercaArticolo_Ricerca_Entry.Text = Articolo;

			RicercaArticolo_Ricerca_Entry.Focus();
        }

		public void RicercaArticolo_Scegli_Button_Click(System.Object sender, System.EventArgs args)
        {
			if (RicercaArticolo_DataGrid.SelectedItem != null)
            {
				CodiceMexal = (RicercaArticolo_DataGrid.SelectedItem as ArticoliTable).Codice;
				Articolo = (RicercaArticolo_DataGrid.SelectedItem as ArticoliTable).Descrizione;
			}
			else
            {
				// With no row selected the code is cleared, but Articolo keeps the text it already
				// had.
				CodiceMexal = "";
            }

			Navigation.RemovePage(this);
			Chiuso = true;
		}

        private void RicercaArticolo_DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        {
			RicercaArticolo_Scegli_Button_Click(null, null);
        }

        public void RicercaArticolo_Ricerca_Entry_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
			List<ArticoliTable> Lista = new List<ArticoliTable>();

			// Blank or whitespace-only text leaves the list empty, which clears the grid instead
			// of querying.
			if (RicercaArticolo_Ricerca_Entry.Text.Trim() != "")
            {
				Lista = App.Database.CercaArticoliTable(RicercaArticolo_Ricerca_Entry.Text.Trim());
			}

			RicercaArticolo_DataGrid.ItemsSource = Lista;

			if (Lista.Count > 0)
            {
				RicercaArticolo_DataGrid.SelectedItem = Lista[0];
			}
		}

		public void RicercaArticolo_Ricerca_Entry_Completed(System.Object sender, System.EventArgs args)
        {
			RicercaArticolo_Scegli_Button_Click(null, null);
		}

		async void RicercaArticolo_Ricerca_Entry_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
			// After a 100 ms wait the whole text is selected, so typing replaces it.
			await Task.Delay(100);

			RicercaArticolo_Ricerca_Entry.CursorPosition = 0;
			RicercaArticolo_Ricerca_Entry.SelectionLength = RicercaArticolo_Ricerca_Entry.Text.Length;
		}

		public class MyGridStyle : DataGridStyle
		{
			public MyGridStyle()
			{
			}

			public override float GetBorderWidth()
			{
				return 1.77f;
			}
		}
	}
}
