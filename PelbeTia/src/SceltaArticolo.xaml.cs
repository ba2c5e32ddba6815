/*
 * Looks up article rows by Alias when the page appears, shows them in a data grid and preselects
 * the first row. The choose button or a double tap copies the selected row's fields into public
 * fields, removes the page from the navigation stack and sets Chiuso. Callers set Alias before
 * showing the page and read CodiceArticolo, TagliaArticolo, Descrizione, ConLotto and Extra5 once
 * Chiuso is true.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SceltaArticolo : ContentPage
    {
        /// <summary>
        /// An empty Alias skips the lookup, so the grid stays as the XAML leaves it.
        /// </summary>
        public string Alias = "";
        public string CodiceArticolo = "";
        public string TagliaArticolo = "";
        public string Descrizione = "";
        public string Extra5;
        public bool ConLotto;
        public bool Chiuso;
        public SceltaArticolo()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the page closes only through
            // the choose path.
            return true;
        }
        public void SceltaArticolo_Appearing(object sender, EventArgs args)
        {
            if (this.Alias != "")
            {
                var articoloSelezionato = App.Database.CercaAliasArticoliTable(this.Alias);
                // With no matching rows the grid is left unchanged and nothing is preselected.
                if (articoloSelezionato.Count > 0)
                {
                    SceltaArticolo_DataGrid.ItemsSource = articoloSelezionato;
                    SceltaArticolo_DataGrid.SelectedItem = articoloSelezionato[0];
                }
            }
            SceltaArticolo_Scegli_Button.Focus();
        }
        public void SceltaArticolo_Scegli_Button_Click(object sender, EventArgs args)
        {
            if (SceltaArticolo_DataGrid.SelectedItem == null)
            {
                // With no selection the results are cleared, but Extra5 keeps whatever value it
                // held before.
                this.CodiceArticolo = "";
                this.TagliaArticolo = "";
                this.Descrizione = "";
                this.ConLotto = false;
            }
            else
            {
                this.CodiceArticolo = ((ArticoliTable)SceltaArticolo_DataGrid.SelectedItem).Codice;
                this.TagliaArticolo = ((ArticoliTable)SceltaArticolo_DataGrid.SelectedItem).Extra4;
                this.Descrizione = ((ArticoliTable)SceltaArticolo_DataGrid.SelectedItem).Descrizione;
                this.ConLotto = ((ArticoliTable)SceltaArticolo_DataGrid.SelectedItem).ConLotto;
                this.Extra5 = ((ArticoliTable)SceltaArticolo_DataGrid.SelectedItem).Extra5;
            }
            Navigation.RemovePage(this);
            // Chiuso is set last, so a caller that sees it true also sees the copied fields.
            Chiuso = true;
        }

        private void SceltaArticolo_DataGrid_GridDoubleTapped(object sender, Syncfusion.SfDataGrid.XForms.GridDoubleTappedEventArgs e)
        {
            // Passing nulls works because the button handler never reads its arguments.
            SceltaArticolo_Scegli_Button_Click(null, null);
        }
    }
}
