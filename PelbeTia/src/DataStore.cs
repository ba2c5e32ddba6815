/*
 * Defines the sqlite-net row classes for the local database. Each class with a [PrimaryKey,
 * AutoIncrement] ID maps to a table whose columns are its public properties, and [Indexed] adds a
 * lookup index on a column. Most string properties start as empty strings, so new rows are not
 * written with nulls. ConfigurazioneTable holds the settings in one class whose string getters
 * turn null into an empty string. TotaliMovimentiTable and Alias_Con_ColliQUantita carry no ID or
 * key, only numeric properties.
 */
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.Net.WebRequestMethods;
using System.Net;
using static System.Net.Mime.MediaTypeNames;
using static Xamarin.Essentials.Permissions;

namespace PelbeTia
{
    /// <summary>
    /// Holds a version string. VersioneDB has no initializer, so a new row stores null until it is
    /// set.
    /// </summary>
    public class VersioneDBTable
    {
        /// <summary>
        /// sqlite-net fills ID on insert, so new objects can leave it at 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string VersioneDB { get; set; }
    }

    /// <summary>
    /// Pairs a Udm string with a location and a note. No column is indexed, so lookups by Udm scan
    /// the whole table.
    /// </summary>
    public class UdmTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Udm { get; set; } = "";
        public string Ubicazione { get; set; } = "";
        public string Note { get; set; } = "";
    }

    /// <summary>
    /// Settings row holding the connection target, credentials and feature switches. Every boolean
    /// defaults to false, so a newly created row starts with every option off.
    /// </summary>
    public class ConfigurazioneTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Indirizzo { get; set; } = "";
        /// <summary>
        /// A new row has port 0 and an empty address until both are filled in.
        /// </summary>
        public int Porta { get; set; } = 0;
        /// <summary>
        /// BarcodeDa and BarcodeA have no initializer and start at 0.
        /// </summary>
        public int BarcodeDa { get; set; }
        public int BarcodeA { get; set; }
        public string Utente { get; set; } = "";
        public string Password { get; set; } = "";
        public string Azienda { get; set; } = "";
        public string Terminalino { get; set; } = "";
        public bool GestioneLotti { get; set; } = false;
        public bool SceltaMagazzino { get; set; } = false;
        public bool CodiciAPeso { get; set; } = false;
        public bool RaggruppaQuantita { get; set; } = false;

        /// <summary>
        /// These explicit backing fields behave like the auto-properties above. sqlite-net maps the
        /// public properties, not the private fields, to columns.
        /// </summary>
        private bool _CodiciGS1_128 = false;
        public bool CodiciGS1_128
        {
            get { return _CodiciGS1_128; }
            set { this._CodiciGS1_128 = value; }
        }

        private bool _QuantitaAuto = false;
        public bool QuantitaAuto
        {
            get { return _QuantitaAuto; }
            set { this._QuantitaAuto = value; }
        }

	    /// <summary>
	    /// The getter turns a null field into an empty string, so callers and the value read on
	    /// insert never see null, even though the setter accepts it.
	    /// </summary>
	    private string _UltimaSigla;
        public string UltimaSigla
        {
            get { if (_UltimaSigla == null) return ""; else return _UltimaSigla; }
            set { this._UltimaSigla = value; }
        }

	    private bool _GestioneColliQuantita = false;
        public bool GestioneColliQuantita
        {
            get { return _GestioneColliQuantita; }
            set { this._GestioneColliQuantita = value; }
        }

        private bool _GestioneIndirizziSpedizione = false;
        public bool GestioneIndirizziSpedizione
        {
            get { return _GestioneIndirizziSpedizione; }
            set { this._GestioneIndirizziSpedizione = value; }
        }

        private bool _LottiObbligatori = false;
        public bool LottiObbligatori
        {
            get { return _LottiObbligatori; }
            set { this._LottiObbligatori = value; }
        }

        private bool _ScadenzeObbligatorie = false;
        public bool ScadenzeObbligatorie
        {
            get { return _ScadenzeObbligatorie; }
            set { this._ScadenzeObbligatorie = value; }
        }

        private bool _LayoutTablet = false;
        public bool LayoutTablet
        {
            get { return _LayoutTablet; }
            set { this._LayoutTablet = value; }
        }

        private bool _EvasionePerCodice = false;
        public bool EvasionePerCodice
        {
            get { return _EvasionePerCodice; }
            set { this._EvasionePerCodice = value; }
        }

        private bool _InserimentoUbicazioni = false;
        public bool InserimentoUbicazioni
        {
            get { return _InserimentoUbicazioni; }
            set { this._InserimentoUbicazioni = value; }
        }

        private bool _FiltraPerUtente = false;
        public bool FiltraPerUtente
        {
            get { return _FiltraPerUtente; }
            set { this._FiltraPerUtente = value; }
        }

        private bool _UbicazioniObbligatorie = false;
        public bool UbicazioniObbligatorie
        {
            get { return _UbicazioniObbligatorie; }
            set { this._UbicazioniObbligatorie = value; }
        }

        private bool _NumeroCollo = false;
        public bool NumeroCollo
        {
            get { return _NumeroCollo; }
            set { this._NumeroCollo = value; }
        }

        private bool _AlimentaUbicazioni = false;
        public bool AlimentaUbicazioni
        {
            get { return _AlimentaUbicazioni; }
            set { this._AlimentaUbicazioni = value; }
        }

        private bool _NascondiBarcodeOrdine = false;
        public bool NascondiBarcodeOrdine
        {
            get { return _NascondiBarcodeOrdine; }
            set { this._NascondiBarcodeOrdine = value; }
        }

        /// <summary>
        /// Uses the same null-to-empty getter as UltimaSigla, so an unset layout reads as an empty
        /// string.
        /// </summary>
        private string _TipoLayout;
        public string TipoLayout
        {
            get { if (_TipoLayout == null) return ""; else return _TipoLayout; }
            set { this._TipoLayout = value; }
        }

	private bool _EvasionePerBarcodeDa = false;
        public bool EvasionePerBarcodeDa
        {
            get { return _EvasionePerBarcodeDa; }
            set { this._EvasionePerBarcodeDa = value; }
        }

        private bool _BattezzaCollo = false;
      public bool BattezzaCollo
        {
            get { return _BattezzaCollo; }
            set { this._BattezzaCollo = value; }
        }

        private bool _EvadiPerTaglia = false;
        /// <summary>
        /// The column and callers use the property name EvasionePerTaglia; only the backing field
        /// carries the other name.
        /// </summary>
        public bool EvasionePerTaglia
        {
            get { return _EvadiPerTaglia; }
            set { this._EvadiPerTaglia = value; }
        }

        private bool _NumeroPallet = false;
        public bool NumeroPallet
        {
            get { return _NumeroPallet; }
            set { this._NumeroPallet = value; }
        }

        private bool _BattezzaPallet = false;
        public bool BattezzaPallet
        {
            get { return _BattezzaPallet; }
            set { this._BattezzaPallet = value; }
        }

        private bool _TotaliDocumenti = false;
        public bool TotaliDocumenti
        {
            get { return _TotaliDocumenti; }
            set { this._TotaliDocumenti = value; }
        }

        private bool _CopiaArticoloDoppioClick = false;
        public bool CopiaArticoloDoppioClick
        {
            get { return _CopiaArticoloDoppioClick; }
            set { this._CopiaArticoloDoppioClick = value; }
        }

        private bool _EvasionePerUbicazione = false;
        public bool EvasionePerUbicazione
        {
            get { return _EvasionePerUbicazione; }
            set { this._EvasionePerUbicazione = value; }
        }

        /// <summary>
        /// This backing field is public, so code can read the raw value, which may be null, without
        /// going through the getter's null-to-empty mapping.
        /// </summary>
        public string _UbicazioneDefault;
        public string UbicazioneDefault
        {
            get { if (_UbicazioneDefault == null) return ""; else return _UbicazioneDefault; }
            set { this._UbicazioneDefault = value; }
        }

        private bool _EvadiPerMagazzinoRiga = false;
        public bool EvadiPerMagazzinoRiga
        {
            get { return _EvadiPerMagazzinoRiga; }
            set { this._EvadiPerMagazzinoRiga = value; }
        }

        private bool _EliminaCaratteriSporchiDaBarcodeLotto = false;
        public bool EliminaCaratteriSporchiDaBarcodeLotto
        {
            get { return _EliminaCaratteriSporchiDaBarcodeLotto; }
            set { this._EliminaCaratteriSporchiDaBarcodeLotto = value; }
        }

    }

    /// <summary>
    /// Stores user credentials plus five free Extra text columns. Utente has no index or unique
    /// constraint, so the table accepts duplicate user names.
    /// </summary>
    public class UtentiTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Utente { get; set; } = "";
        public string Password { get; set; } = "";
        public string Extra1 { get; set; } = "";
        public string Extra2 { get; set; } = "";
        public string Extra3 { get; set; } = "";
        public string Extra4 { get; set; } = "";
        public string Extra5 { get; set; } = "";
    }

    /// <summary>
    /// The three indexed columns speed lookups by Descrizione, CodiceMexal or Listino. None is
    /// marked unique.
    /// </summary>
    public class AnagraficheTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public string Descrizione { get; set; } = "";

        [Indexed]
        public string CodiceMexal { get; set; } = "";

        [Indexed]
        public string Listino { get; set; } = "";

        /// <summary>
        /// Sconto is kept as text, so any numeric use needs parsing by the caller.
        /// </summary>
        public string Sconto { get; set; } = "";

        public string Tipo { get; set; } = "";

        public string Extra1 { get; set; } = "";
        public string Extra2 { get; set; } = "";
        public string Extra3 { get; set; } = "";
        public string Extra4 { get; set; } = "";
        public string Extra5 { get; set; } = "";
    }

    /// <summary>
    /// CodiceAnagrafica is a plain indexed string with no foreign key, so the database does not
    /// check it against any other table.
    /// </summary>
    public class IndirizziSpedizioneTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public string Codice { get; set; } = "";

        [Indexed]
        public string CodiceAnagrafica { get; set; } = "";

        [Indexed]
        public string Descrizione { get; set; } = "";

        /// <summary>
        /// Unlike the other Extra columns in this file, Extra1 here is indexed.
        /// </summary>
        [Indexed]
        public string Extra1 { get; set; } = "";
        public string Extra2 { get; set; } = "";
        public string Extra3 { get; set; } = "";
        public string Extra4 { get; set; } = "";
        public string Extra5 { get; set; } = "";
    }

    /// <summary>
    /// Articles can be found by Codice, Alias or Descrizione through their indexes. None is unique,
    /// so the same code may appear on several rows.
    /// </summary>
    public class ArticoliTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public string Codice { get; set; } = "";

        [Indexed]
        public string Alias { get; set; } = "";

        [Indexed]
        public string Descrizione { get; set; } = "";

        /// <summary>
        /// Prezzo, Costo and Giacenza are stored as text, so sorting them in SQL compares strings.
        /// For example, "10" sorts before "9".
        /// </summary>
        public string Prezzo { get; set; } = "";
        public string Costo { get; set; } = "";
        public string Ubicazione { get; set; } = "";
        public string Giacenza { get; set; } = "";
        /// <summary>
        /// ConLotto has no initializer and is false on new objects.
        /// </summary>
        public bool ConLotto { get; set; }

        public string Extra1 { get; set; } = "";
        public string Extra2 { get; set; } = "";
        public string Extra3 { get; set; } = "";
        public string Extra4 { get; set; } = "";
        public string Extra5 { get; set; } = "";
    }

    /// <summary>
    /// CodiceLotto and CodiceArticolo are indexed separately, with no combined unique index, so the
    /// same pair can appear on more than one row.
    /// </summary>
    public class LottiTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Indexed]
        public string CodiceLotto { get; set; } = "";

        [Indexed]
        public string CodiceArticolo { get; set; } = "";

        /// <summary>
        /// DataScadenza is text, and the column enforces no date format.
        /// </summary>
        public string DataScadenza { get; set; } = "";
        public string Giacenza { get; set; } = "";

        public string Extra1 { get; set; } = "";
        public string Extra2 { get; set; } = "";
        public string Extra3 { get; set; } = "";
        public string Extra4 { get; set; } = "";
        public string Extra5 { get; set; } = "";
    }


    /// <summary>
    /// No column is indexed, and Codice is not unique.
    /// </summary>
    public class MagazziniTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Codice { get; set; } = "";
        public string Descrizione { get; set; } = "";

        public string Extra1 { get; set; } = "";
        public string Extra2 { get; set; } = "";
        public string Extra3 { get; set; } = "";
        public string Extra4 { get; set; } = "";
        public string Extra5 { get; set; } = "";

    }

    /// <summary>
    /// Has no ID and no key attributes. Euro and Quantita are float, so totals carry
    /// single-precision rounding.
    /// </summary>
    public class TotaliMovimentiTable
    {
        public float Euro { get; set; }
        public float Quantita { get; set; }

    }

    /// <summary>
    /// Has a single int property, Quanti, and no key.
    /// </summary>
    public class Alias_Con_ColliQUantita
    {
        public int Quanti { get; set; }
    }

}
