/*
 * Defines two more sqlite-net row classes. MovimentiTable keeps its document, article, lot,
 * warehouse and location values as text beside a creation time, with three indexed lookup columns.
 * ListaOrdiniTable has four plain text columns and no index.
 */
using System;
using SQLite;
using System.Net;
using Xamarin.Forms;
using Xamarin.Essentials;
using static System.Net.WebRequestMethods;
using PelbeTia.Models;

namespace PelbeTia
{
    public class MovimentiTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// The default is taken in local time when the object is constructed, not when it is
        /// inserted. When a row is read back, sqlite-net overwrites it with the stored value.
        /// </summary>
        public DateTime DataCreazione { get; set; } = System.DateTime.Now;

        public string UtenteTerminalino { get; set; } = "";

        /// <summary>
        /// TipoRecord, SiglaDoc and NumeroDoc are each indexed on their own; there is no combined
        /// index over SiglaDoc and NumeroDoc.
        /// </summary>
        [Indexed]
        public string TipoRecord { get; set; } = "";

        [Indexed]
        public string SiglaDoc { get; set; } = "";

        [Indexed]
        public string NumeroDoc { get; set; } = "";

        public string DataDoc { get; set; } = "";

        public string CodiceAnagrafica { get; set; } = "";

        public string SiglaDocRif { get; set; } = "";

        public string NumeroDocRif { get; set; } = "";

        public string Evaso { get; set; } = "";

        public string CodiceArticolo { get; set; } = "";

        public string BarcodeArticolo { get; set; } = "";

        public string DescrizioneArticolo { get; set; } = "";

        public string UnitaDiMisura { get; set; } = "";

        /// <summary>
        /// Colli, Quantita and the collo fields are text, with an empty string as the unset value,
        /// so any arithmetic on them needs parsing first.
        /// </summary>
        public string Colli { get; set; } = "";

        public string Quantita { get; set; } = "";

        public string NumeroDelCollo { get; set; } = "";

        public string QuantitaDelCollo { get; set; } = "";

        public string CodiceLotto { get; set; } = "";

        public string DataLotto { get; set; } = "";

        public string Magazzino { get; set; } = "";

        public string AMagazzino { get; set; } = "";

        public string IVA { get; set; } = "";

        public string Ubicazione { get; set; } = "";

        public string SottoUbicazione { get; set; } = "";

        public string Nota { get; set; } = "";

        public string TipoRiga { get; set; } = "";

        public string Extra1 { get; set; } = "";
        public string Extra2 { get; set; } = "";
        public string Extra3 { get; set; } = "";
        public string Extra4 { get; set; } = "";
        public string Extra5 { get; set; } = "";
    }

    /// <summary>
    /// No column is indexed. Data is text, so ordering by it sorts as strings.
    /// </summary>
    public class ListaOrdiniTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Cliente { get; set; } = "";
        public string Ordine { get; set; } = "";
        public string Data { get; set; } = "";
        public string Note { get; set; } = "";
    }
}
