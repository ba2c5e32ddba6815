/*
 * Holds one record as a plain data class for the SQLite library, which builds the table columns
 * from the public properties; it has no logic of its own.
 */
using SQLite;
using System;

namespace PelbeTia
{
    public class UDM
    {
        /// <summary>
        /// These attributes apply to udmId despite the blank line, so SQLite assigns its value on
        /// insert and uses it as the table key.
        /// </summary>
        [PrimaryKey, AutoIncrement]

            public int udmId { get; set; }
        public string CodiceMagazzino { get; set; }
        public string Ubicazione { get; set; }
        public string Prefisso { get; set; }
        public string Anno { get; set; }
        public int Contatore { get; set; }
        public string Valore { get; set; }
        public string Intestazione { get; set; }
        public string Note { get; set; }
        public bool FlagTransito { get; set; }
        public int IdTipo { get; set; }
        public string Tipo { get; set; }
        public bool FlagStampato { get; set; }
        public DateTime DataCreazione { get; set; }
        public bool Attivo { get; set; }
        /// <summary>
        /// These nullable properties can hold NULL in their columns, unlike the int, bool and
        /// DateTime properties above.
        /// </summary>
        public int? udmDettaglioId { get; set; }
        public int? IdUdm{ get; set; }
        public string Barcode { get; set; }
        public double? Qta { get; set; }
        public int? Qta_Conf { get; set; }
        public double? Coeff_Conf { get; set; }

    }
}
