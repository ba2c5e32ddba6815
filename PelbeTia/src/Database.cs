/*
 * Keeps a local SQLite store, through sqlite-net, of articles, lots, customer and supplier
 * records, shipping addresses, warehouses, units of measure, users, movement lines and a single
 * configuration row. The constructor must run first: it compares a stored schema version, rebuilds
 * and seeds the data tables when that version is older, and writes a default configuration when
 * none exists. Reference data is reloaded by pairing each Svuota method with its Insert method,
 * often between IniziaTransazione and ChiudiTransazione. Movement lines are inserted, searched by
 * document, barcode, location, lot or size, marked with Evaso 'X', read back by
 * InvioMovimentiTable and removed by CancellaInviatiMovimentiTable.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace PelbeTia
{
    /// <summary>
    /// Every method goes through the one connection opened in the constructor, so the schema check
    /// and seeding have already run before any query.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Compared as a string against the stored value, so it must stay seven zero-padded digits.
        /// Raising it, for example to "0000002", makes the next start drop and reseed every data
        /// table.
        /// </summary>
        static string VersioneDB = "0000001";
        /// <summary>
        /// Opened once and shared by every method of this instance.
        /// </summary>
        private readonly SQLiteConnection _database;

        /// <summary>
        /// Read in the constructor only when the configuration table is empty, to choose which
        /// default configuration row is written.
        /// </summary>
        public string PreconfigurazioneAPK = "";

        /// <summary>
        /// Order matters: the version table is read before anything is dropped, the tables are
        /// recreated before seeding, and the configuration check runs last so it sees the final
        /// table.
        /// </summary>
        public Database(string dbPath)
        {
            // With storeDateTimeAsTicks, DateTime values such as MovimentiTable.DataCreazione are
            // stored as tick counts rather than text.
            _database = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true);

            // Devo controllare se sono allineato con le tabelle
            string VersioneDBLetta = "0000000";

            // Creates the version table if it is missing, so the read below works on a fresh file.
            _database.CreateTable<VersioneDBTable>();
            // Only the first row is used; the version is rewritten as a single row whenever the
            // tables are rebuilt.
            var Versioni = _database.Table<VersioneDBTable>().ToList();
            // With no row the read version stays "0000000", so a brand-new database always
            // compares as older and is seeded.
            if (Versioni.Count > 0)
            { VersioneDBLetta = Versioni[0].VersioneDB; }

            bool DaRipopolare = false;

            // Ordinal comparison of equal-length digit strings behaves like a numeric one:
            // "0000000" against "0000001" gives a negative result and triggers the rebuild, while
            // an equal or newer stored version leaves the data untouched.
            if (VersioneDBLetta.CompareTo(VersioneDB) < 0)
            {
                // The new version is stored before the drops, so the rebuild runs only once per
                // version change.
                _database.DeleteAll<VersioneDBTable>();
                _database.Insert(obj: new VersioneDBTable() { VersioneDB = VersioneDB });


                // Only the data tables are dropped. ConfigurazioneTable and VersioneDBTable are
                // kept, so connection settings survive a schema change.
                _database.DropTable<UtentiTable>();
                _database.DropTable<AnagraficheTable>();
                _database.DropTable<IndirizziSpedizioneTable>();
                _database.DropTable<ArticoliTable>();
                _database.DropTable<LottiTable>();
                _database.DropTable<MagazziniTable>();
                _database.DropTable<MovimentiTable>();
                _database.DropTable<UdmTable>();

                // Remembers the drop so the seeding below runs only after tables were recreated
                // empty.
                DaRipopolare = true;
            }

            // CreateTable leaves an existing table as it is and adds columns declared on the class
            // but not yet present. Dropped tables come back with the current layout.
            _database.CreateTable<ConfigurazioneTable>();
            _database.CreateTable<UtentiTable>();
            _database.CreateTable<AnagraficheTable>();
            _database.CreateTable<IndirizziSpedizioneTable>();
            _database.CreateTable<ArticoliTable>();
            _database.CreateTable<LottiTable>();
            _database.CreateTable<MagazziniTable>();
            _database.CreateTable<MovimentiTable>();
            _database.CreateTable<UdmTable>();


            // Seeds sample rows only after a rebuild; an up-to-date database keeps whatever was
            // last loaded.
            if (DaRipopolare)
            {
                _database.DeleteAll<UtentiTable>();


                _database.DeleteAll<AnagraficheTable>();
                // Tipo "C" and "F" are the values CercaAnagraficheTable filters on, so these rows
                // appear under separate searches.
                _database.Insert(obj: new AnagraficheTable() { CodiceMexal = "501.00001", Descrizione = "Esempio", Tipo = "C" });
                _database.Insert(obj: new AnagraficheTable() { CodiceMexal = "501.00002", Descrizione = "Verbania", Tipo = "C" });
                _database.Insert(obj: new AnagraficheTable() { CodiceMexal = "601.00001", Descrizione = "Fornitore1", Tipo = "F" });
                _database.Insert(obj: new AnagraficheTable() { CodiceMexal = "601.00002", Descrizione = "Fornitore2", Tipo = "F" });


                _database.DeleteAll<IndirizziSpedizioneTable>();

                _database.DeleteAll<ArticoliTable>();
                // Alias is what barcode lookups match, via CercaAliasArticoliTable. Articles C1
                // and C1b share Alias "1", so such a lookup can return more than one article.
                _database.Insert(obj: new ArticoliTable() { Codice = "C1" , Alias = "1", Descrizione = "Articolo 1", Prezzo="1.5" , Giacenza="3" , Ubicazione="AZCD"  });
                _database.Insert(obj: new ArticoliTable() { Codice = "C1b", Alias = "1", Descrizione = "Articolo 1b", Prezzo = "1.51",Giacenza = "4", Ubicazione = "AZCZ" , ConLotto = true});
                // Extra2 is set only on C2, so GetCountAlias_con_ColliQUantita returns 1 on
                // freshly seeded data.
                _database.Insert(obj: new ArticoliTable() { Codice = "C2" , Alias = "2", Descrizione = "Articolo 2", Prezzo="1.6" , Giacenza="5", Ubicazione = "AZCE" , Extra2="3" });
                _database.Insert(obj: new ArticoliTable() { Codice = "C3" , Alias = "3", Descrizione = "Articolo 3", Prezzo="1.7"  , Giacenza="6", Ubicazione = "AZCG"  , ConLotto = true});
                _database.Insert(obj: new ArticoliTable() { Codice = "C11", Alias = "11", Descrizione = "Articolo 11" , Prezzo="11.5", Giacenza="7", Ubicazione = "AFCD" });
                _database.Insert(obj: new ArticoliTable() { Codice = "C41", Alias = "41", Descrizione = "Articolo 41" , Prezzo="31.5", Giacenza="8", Ubicazione = "ABCD" , Extra3 = "http://client.vendor.example:56780/37GB5207GBU-13_01.jpg" });
                _database.Insert(obj: new ArticoliTable() { Codice = "C42", Alias = "42", Descrizione = "Articolo 42" , Prezzo="21.3", Giacenza="9", Ubicazione = "DCDA" , Extra3 = "https://www.vendor.example/images/logo.png" });


                _database.DeleteAll<LottiTable>();


                _database.DeleteAll<MagazziniTable>();
                // A row with empty code and description is seeded first; SvuotaMagazziniTable
                // reinserts the same row after each clear.
                _database.Insert(obj: new MagazziniTable() { Codice = "", Descrizione = "" });
                _database.Insert(obj: new MagazziniTable() { Codice = "1", Descrizione = "1 - Centrale" });
                _database.Insert(obj: new MagazziniTable() { Codice = "2", Descrizione = "2 - Resi" });
                _database.Insert(obj: new MagazziniTable() { Codice = "3", Descrizione = "3 - Fallati" });


                _database.DeleteAll<MovimentiTable>();
                // Both sample lines belong to document OC 16 with an empty Evaso, so they show in
                // the document list and are not picked up for sending until marked 'X'.
                _database.Insert(obj: new MovimentiTable() { DataCreazione = DateTime.Now,TipoRecord = "OC", SiglaDoc = "OC", NumeroDoc="16", DataDoc = "01/01/2021", CodiceAnagrafica = "501.00001",                                               Evaso = "", CodiceArticolo = "C41",BarcodeArticolo = "41",Colli="3", Quantita = "2", DescrizioneArticolo = "Articolo 41", Nota = "Salumeria" });
                _database.Insert(obj: new MovimentiTable() { DataCreazione = DateTime.Now,TipoRecord = "OC", SiglaDoc = "OC", NumeroDoc = "16", DataDoc = "01/01/2021", CodiceAnagrafica = "501.00001", Evaso = "", CodiceArticolo = "C42",BarcodeArticolo = "42",                Quantita = "3", DescrizioneArticolo = "Articolo 42", Nota = "Salumeria" });

            }



            // A default configuration is written only when the table is empty, so saved settings
            // are never overwritten at startup.
            if (GetConfigurazioneTable().Count <= 0)
            {
                // Only these two values select the first preset, which also copies the value into
                // TipoLayout. Any other value, including empty, gets the second preset.
                if (PreconfigurazioneAPK == "DORLENEX" || PreconfigurazioneAPK == "IRDENG")
                {
                    _database.Insert(obj: new ConfigurazioneTable()
                    {
                        Indirizzo = "client.vendor.example",
                        Porta = 12003,
                        Utente = "Utente",
                        Password = "<PASSWORD>",
                        Azienda = "DORLENEX",
                        Terminalino = "999",
                        TipoLayout = PreconfigurazioneAPK,
                        BarcodeDa = 0,
                        BarcodeA = 0,
                        EvasionePerBarcodeDa = false,
                        EvasionePerTaglia = true,
                        GestioneLotti = false,
                        CodiciAPeso = false,
                        SceltaMagazzino = true,
                        RaggruppaQuantita = true,
                        QuantitaAuto = true,

                    });
                }
                else
                {
                    _database.Insert(obj: new ConfigurazioneTable()
                    {
                        Indirizzo = "xxxx.vendor.example",
                        Porta = 12001,
                        Utente = "Utente",
                        Password = "Passw",
                        Azienda = "AZI",
                        Terminalino = "1",
                        BarcodeDa = 0,
                        BarcodeA = 0,
                        GestioneLotti = false,
                        CodiciAPeso = false,
                        RaggruppaQuantita = false,
                    });
                }
            }
        }

        /// <summary>
        /// Inserts customer records numbered from DalNum to AlNum inclusive, so DalNum greater than
        /// AlNum inserts nothing. The number is zero-padded to five digits, so 42 gives code
        /// "501.00042". PadLeft never truncates, so 123456 gives "501.123456".
        /// </summary>
        public void CreaClientiTest(int DalNum, int AlNum)
        {

            for (var i = DalNum; i <= AlNum; i++)
            {
                string num = i.ToString().PadLeft(5, '0');
                _database.Insert(obj: new AnagraficheTable() { CodiceMexal = "501." + num, Descrizione = "Esempio" + num, Tipo = "C" });
            }


        }

        /// <summary>
        /// Returns every configuration row. SaveConfigurazioneTable keeps at most one, so callers
        /// normally read element 0.
        /// </summary>
        public List<ConfigurazioneTable> GetConfigurazioneTable()
        {
            return _database.Table<ConfigurazioneTable>().ToList();
        }

        /// <summary>
        /// Clears the table before inserting, so the table holds only this row afterwards. The
        /// result is the count reported by Insert.
        /// </summary>
        public int SaveConfigurazioneTable(ConfigurazioneTable table)
        {
            _database.DeleteAll<ConfigurazioneTable>();
            return (_database.Insert(table));
        }

        /// <summary>
        /// The UPDATE has no WHERE clause and sets UltimaSigla on every row, which is the single
        /// configuration row. Any exception is swallowed, so a failed update goes unreported to the
        /// caller.
        /// </summary>
        public void AggiornaUltimaSiglaConfigurazione(string UltimaSigla)
        {
            try
            {
                _database.Execute("UPDATE ConfigurazioneTable SET UltimaSigla = ?", UltimaSigla);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Substring match on description or code; an empty Ricerca becomes '%%' and matches any
        /// non-null value. GROUP BY collapses rows sharing code and description into one, and at
        /// most 100 rows return.
        /// </summary>
        public List<ArticoliTable> CercaArticoliTable(string Ricerca)
        {
            return _database.Query<ArticoliTable>(@"SELECT * FROM ArticoliTable WHERE (Descrizione LIKE '%' || ? || '%' OR Codice LIKE '%' || ? || '%')
GROUP BY Codice,Descrizione LIMIT 100", Ricerca,Ricerca);
        }

        /// <summary>
        /// Tipo must match exactly, for example "C" or "F" as seeded, while Ricerca matches as a
        /// substring of description or code, capped at 100 rows.
        /// </summary>
        public List<AnagraficheTable> CercaAnagraficheTable(string Tipo,string Ricerca)
        {
            return _database.Query<AnagraficheTable>(@"SELECT * FROM AnagraficheTable WHERE Tipo = ? AND (Descrizione LIKE '%' || ? || '%' OR CodiceMexal LIKE '%' || ? || '%') LIMIT 100", Tipo, Ricerca, Ricerca);
        }
        /// <summary>
        /// Exact match on the code, with no trimming or case folding.
        /// </summary>
        public List<AnagraficheTable> CercaCodiceMexalAnagraficheTable(string CodiceMexal)
        {
            return _database.Query<AnagraficheTable>(@"SELECT * FROM AnagraficheTable WHERE CodiceMexal = ?", CodiceMexal);
        }
        /// <summary>
        /// Limited to the addresses of one record, then substring-matched on description or code,
        /// at most 100 rows.
        /// </summary>
        public List<IndirizziSpedizioneTable> CercaIndirizziSpedizioneTable(string CodiceAnagrafica, string Ricerca)
        {
            return _database.Query<IndirizziSpedizioneTable>(@"SELECT * FROM IndirizziSpedizioneTable WHERE CodiceAnagrafica = ? AND (Descrizione LIKE '%' || ? || '%' OR Codice LIKE '%' || ? || '%') LIMIT 100", CodiceAnagrafica, Ricerca, Ricerca);
        }

        /// <summary>
        /// Exact match on both record code and address code.
        /// </summary>
        public List<IndirizziSpedizioneTable> CercaCodiceIndirizziSpedizioneTable(string CodiceAnagrafica, string Codice)
        {
            return _database.Query<IndirizziSpedizioneTable>(@"SELECT * FROM IndirizziSpedizioneTable WHERE CodiceAnagrafica = ? AND Codice = ?", CodiceAnagrafica, Codice);
        }

        /// <summary>
        /// Substring search over code and description. An empty Ricerca also returns the blank
        /// seeded warehouse row, whose columns are empty strings.
        /// </summary>
        public List<MagazziniTable> CercaMagazziniTable(string Ricerca)
        {
            return _database.Query<MagazziniTable>(@"SELECT * FROM MagazziniTable WHERE (Descrizione LIKE '%' || ? || '%' OR Codice LIKE '%' || ? || '%') LIMIT 100", Ricerca, Ricerca);
        }

        /// <summary>
        /// Despite the parameter name, this matches the warehouse Codice column exactly.
        /// </summary>
        public List<MagazziniTable> CercaCodiceMexalMagazziniTable(string CodiceMexal)
        {
            return _database.Query<MagazziniTable>(@"SELECT * FROM MagazziniTable WHERE Codice = ?", CodiceMexal);
        }

        /// <summary>
        /// Lines marked Evaso 'X' are the ones ready to send, returned in insertion order by ID.
        /// </summary>
        public List<MovimentiTable> InvioMovimentiTable()
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE Evaso = 'X' ORDER BY ID");
        }

        /// <summary>
        /// Runs a DELETE through Query, so the returned list is expected empty. It removes exactly
        /// the set InvioMovimentiTable returns, so it belongs after a successful send.
        /// </summary>
        public List<MovimentiTable> CancellaInviatiMovimentiTable()
        {
            return _database.Query<MovimentiTable>("DELETE FROM MovimentiTable WHERE Evaso = 'X'");
        }

        /// <summary>
        /// Passing "*" as SiglaDoc or Evaso disables that filter, because each value is bound twice
        /// and the second copy is tested against '*'. For example Evaso "*" returns lines of any
        /// state, while Evaso "" returns only unprocessed ones. Newest lines come first.
        /// </summary>
        public List<MovimentiTable> RiempiGridMovimentiTable(string TipoRecord,string SiglaDoc, string NumeroDoc,
            string Evaso)
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND (Evaso = ? OR ? = '*') ORDER BY ID DESC", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso, Evaso);
        }


        /// <summary>
        /// Returns total quantity and total value as text, one row per TipoRecord, SiglaDoc,
        /// NumeroDoc and Evaso group, so a "*" filter can yield several rows. The left join needs
        /// both alias and code to match after trimming. An unmatched line adds its quantity but 0
        /// to the value: a line of Quantita 2 with Prezzo 1.5 adds 2 and 3. Text quantities and
        /// prices are converted by SQLite arithmetic.
        /// </summary>
        public List<TotaliMovimentiTable> CalcolaTotaliGridMovimentiTable(string TipoRecord, string SiglaDoc, string NumeroDoc,
      string Evaso)
        {
            return _database.Query<TotaliMovimentiTable>(@"SELECT cast(SUM(Quantita) as varchar(10)) as Quantita, cast(SUM(case when ArticoliTable.Prezzo is null then 0 else Quantita* ArticoliTable.Prezzo end) as varchar(10)) as Euro FROM MovimentiTable MovimentiTable left join ArticoliTable on TRIM(MovimentiTable.BarcodeArticolo) = TRIM(ArticoliTable.Alias)  AND TRIM(MovimentiTable.CodiceArticolo) = TRIM(ArticoliTable.Codice)"+
                " WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND (Evaso = ? OR ? = '*') group by TipoRecord,SiglaDoc, NumeroDoc, Evaso ", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso, Evaso);
        }

        /// <summary>
        /// Same document filters as RiempiGridMovimentiTable, except Evaso must match exactly; the
        /// article code is compared trimmed and case-insensitive.
        /// </summary>
        public List<MovimentiTable> CercaCodiceArticoloMovimentiTable(string TipoRecord, string SiglaDoc, string NumeroDoc,
    string Evaso, string CodiceArticolo)
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND Evaso = ? AND upper(trim(CodiceArticolo)) = upper(trim(?))", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso, CodiceArticolo);
        }
        /// <summary>
        /// Finds lines of one document by scanned barcode, trimmed and case-insensitive, with Evaso
        /// matched exactly.
        /// </summary>
        public List<MovimentiTable> CercaBarcodeArticoloMovimentiTable(string TipoRecord, string SiglaDoc, string NumeroDoc,
    string Evaso, string BarcodeArticolo)
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND Evaso = ? AND upper(trim(BarcodeArticolo)) = upper(trim(?))", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso, BarcodeArticolo);
        }

        /// <summary>
        /// As the barcode search, but Ubicazione must be an exact, case-sensitive match.
        /// </summary>
        public List<MovimentiTable> CercaBarcodeArticolo_E_Ubicazione_MovimentiTable(string TipoRecord, string SiglaDoc, string NumeroDoc,
string Evaso, string BarcodeArticolo, string Ubicazione)
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND Evaso = ? AND upper(trim(BarcodeArticolo)) = upper(trim(?)) AND Ubicazione=?", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso, BarcodeArticolo, Ubicazione);
        }

        /// <summary>
        /// Bind values follow the placeholder order, so Ubicazione is passed before CodiceMagazzino
        /// even though the parameters are declared the other way round. Swapping them in the call
        /// would silently compare each value against the wrong column.
        /// </summary>
        public List<MovimentiTable> CercaBarcodeArticolo_E_Magazzino_E_Ubicazione_MovimentiTable(string TipoRecord, string SiglaDoc, string NumeroDoc,
string Evaso, string BarcodeArticolo, string CodiceMagazzino, string Ubicazione)
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND Evaso = ? AND upper(trim(BarcodeArticolo)) = upper(trim(?)) AND Ubicazione=? AND Magazzino=?", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso, BarcodeArticolo,Ubicazione, CodiceMagazzino);
        }

        /// <summary>
        /// Extra3 holds the article size, as written by InsertMovimentiTable from TagliaArticolo;
        /// both sides are trimmed and compared case-insensitive.
        /// </summary>
        public List<MovimentiTable> CercaArticoloTagliaMovimentiTable(string TipoRecord, string SiglaDoc, string NumeroDoc , string Evaso,string CodiceArticolo, string Taglia  )
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND Evaso = ? AND upper(trim(CodiceArticolo)) = upper(trim(?))  AND upper(trim(Extra3)) = upper(trim(?))", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso,CodiceArticolo, Taglia);
        }

        /// <summary>
        /// Unlike CercaBarcodeArticolo_E_Ubicazione_MovimentiTable, this overload compares the
        /// location trimmed and case-insensitive. InsertMovimentiTablePerAlimentaArticoli uses it
        /// as a duplicate check.
        /// </summary>
        public List<MovimentiTable> CercaBarcodeArticoloMovimentiTable(string TipoRecord, string SiglaDoc, string NumeroDoc,
    string Evaso, string BarcodeArticolo, string Ubicazione)
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND Evaso = ? AND upper(trim(BarcodeArticolo)) = upper(trim(?)) AND upper(trim(Ubicazione)) = upper(trim(?))", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso, BarcodeArticolo, Ubicazione);
        }

        /// <summary>
        /// Finds an existing line that a new scan could be merged into: lot, lot date, location,
        /// parcel number (NumeroDelCollo) and pallet (Extra4) must all match exactly. With the
        /// default "" for parcel and pallet, only lines whose columns hold empty strings match, not
        /// NULL ones.
        /// </summary>
        public List<MovimentiTable> CercaBarcodeArticoloMovimentiTablePerRaggruppamento(string TipoRecord, string SiglaDoc, string NumeroDoc,
string Evaso, string BarcodeArticolo, string CodiceLotto, string DataLotto, string Ubicazione, string NumCollo = "", string NumPallet = "")
        {
            return _database.Query<MovimentiTable>("SELECT * FROM MovimentiTable WHERE TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND Evaso = ? AND upper(trim(BarcodeArticolo)) = upper(trim(?)) AND CodiceLotto = ? AND DataLotto = ? AND Ubicazione = ? AND NumeroDelCollo = ? AND Extra4 = ? ", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc, Evaso, BarcodeArticolo,CodiceLotto, DataLotto, Ubicazione,NumCollo,NumPallet);
        }

        /// <summary>
        /// Updates by primary key, so the record must have come from a query on this table. The
        /// result is the number of rows changed.
        /// </summary>
        public int AggiornaRecordMovimentiTable(MovimentiTable record)
        {
            return _database.Update(record);
        }

        /// <summary>
        /// The HAVING filter runs on the grouped values: Filtro matches a substring of the client
        /// name or note, or equals the document number. An empty Filtro matches any group whose
        /// client name or note is non-null.
        /// </summary>
        public List<ListaOrdiniTable> RiempiGridListaMovimentiTable(string TipoRecord, string Filtro, string FiltroUtente ="")
        {
            // This returns one row per document number of the record type, and the MAX calls pick
            // one value per group. Type and user are tested on each line before grouping. An empty
            // FiltroUtente shows every document. Otherwise it shows that user's lines plus those
            // with no user assigned. Documents are ordered by their most recently inserted line.
            return _database.Query<ListaOrdiniTable>(@"SELECT MAX(Descrizione) AS Cliente, NumeroDoc AS Ordine, MAX(DataDoc) AS Data, MAX(Nota) AS Note FROM MovimentiTable 
LEFT JOIN AnagraficheTable ON CodiceMexal = CodiceAnagrafica WHERE TipoRecord = ? AND (? = '' OR ? = UtenteTerminalino OR UtenteTerminalino = '')
GROUP BY NumeroDoc HAVING (Cliente LIKE '%' || ? || '%' OR NumeroDoc = ? OR Note LIKE '%' || ? || '%') ORDER BY MAX(MovimentiTable.Id)", TipoRecord, FiltroUtente, FiltroUtente, Filtro, Filtro, Filtro);
        }

        /// <summary>
        /// Several generic columns carry fixed meanings that the search methods rely on. Extra1
        /// holds the address code, Extra2 the parcel name, Extra3 the size, Extra4 the pallet
        /// number and Extra5 the pallet name. SottoUbicazione receives AUbicazione. DataCreazione
        /// is not set here.
        /// </summary>
        public int InsertMovimentiTable(string TipoRecord, string SiglaDoc, string NumeroDoc, string DataDoc, string CodiceAnagrafica,
    string Evaso, string CodiceArticolo, string BarcodeArticolo, string DescrizioneArticolo, string Quantita,
    string CodiceLotto, string DataLotto, string Magazzino, string AMagazzino, 
    string  Colli = "", string CodiceIndirizzo = "", string UtenteTerminalino = "", string NumeroDocRif = "", 
    string Ubicazione="", string AUbicazione = "",
        string NumCollo="",
        string NomeCollo= "",
        string TagliaArticolo = "",
        string NumPallet = "",
        string NomePallet="")
        {
            var record = new MovimentiTable();
            record.TipoRecord = TipoRecord;
            record.UtenteTerminalino = UtenteTerminalino;
            record.SiglaDoc = SiglaDoc;
            record.NumeroDoc = NumeroDoc;
            record.NumeroDocRif = NumeroDocRif;
            record.DataDoc = DataDoc;
            record.CodiceAnagrafica = CodiceAnagrafica;
            record.Evaso = Evaso;
            record.CodiceArticolo = CodiceArticolo;
            record.BarcodeArticolo = BarcodeArticolo;
            record.DescrizioneArticolo = DescrizioneArticolo;
            record.Quantita = Quantita;
            record.Colli = Colli;
            record.NumeroDelCollo = NumCollo;
            record.CodiceLotto = CodiceLotto;
            record.DataLotto = DataLotto;
            record.Magazzino = Magazzino;
            record.AMagazzino = AMagazzino;
            record.Ubicazione = Ubicazione;
            record.SottoUbicazione = AUbicazione;
            record.Extra1 = CodiceIndirizzo;
            record.Extra2 = NomeCollo;
            record.Extra3 = TagliaArticolo;
            record.Extra4 = NumPallet;
            record.Extra5 = NomePallet;
            // The result is the count reported by Insert.
            return _database.Insert(record);
        }

        /// <summary>
        /// Adds an article line with no document number, unless the duplicate check below finds a
        /// matching one.
        /// </summary>
        public int InsertMovimentiTablePerAlimentaArticoli(string TipoRecord, string SiglaDoc,
    string Evaso, string CodiceArticolo, string BarcodeArticolo, string DescrizioneArticolo, string Ubicazione)
        {
            

            // The check searches with an empty NumeroDoc, barcode and location compared trimmed
            // and case-insensitive. When it finds a line, 0 is returned and nothing is inserted.
            if (CercaBarcodeArticoloMovimentiTable(TipoRecord, SiglaDoc, "", Evaso, BarcodeArticolo,Ubicazione).Count > 0)
            { return 0; }

            var record = new MovimentiTable();
            record.TipoRecord = TipoRecord;
            record.SiglaDoc = SiglaDoc;
            record.Evaso = Evaso;
            record.CodiceArticolo = CodiceArticolo;
            record.BarcodeArticolo = BarcodeArticolo;
            record.DescrizioneArticolo = DescrizioneArticolo;
            record.Ubicazione = Ubicazione;
            return _database.Insert(record);
        }

        /// <summary>
        /// Deletes by primary key; the result is the number of rows removed, 0 when no line has
        /// that ID.
        /// </summary>
        public int EliminaRigaMovimentiTable(int ID)
        {
            return _database.Delete<MovimentiTable>(ID);
        }

        /// <summary>
        /// Removes every movement line, sent or not, with no Evaso filter.
        /// </summary>
        public int SvuotaMovimentiTable()
        {
            return _database.DeleteAll<MovimentiTable>();
        }

        public List<UtentiTable> PrendiUtentiTable()
        {
            return _database.Query<UtentiTable>("SELECT * FROM UtentiTable");
        }

        /// <summary>
        /// Looks users up by password alone, trimmed and case-insensitive, so more than one user
        /// can match.
        /// </summary>
        public List<UtentiTable> CercaPasswordUtentiTable(string Password)
        {
            return _database.Query<UtentiTable>("SELECT * FROM UtentiTable WHERE upper(trim(Password)) = upper(trim(?))", Password);
        }

        /// <summary>
        /// Barcode lookup against Alias, trimmed and case-insensitive; duplicate aliases all
        /// return.
        /// </summary>
        public List<ArticoliTable> CercaAliasArticoliTable(string Alias)
        {
            return _database.Query<ArticoliTable>("SELECT * FROM ArticoliTable WHERE upper(trim(Alias)) = upper(trim(?))", Alias);
        }
        /// <summary>
        /// Rows for the same code are ordered by Extra2, the column GetCountAlias_con_ColliQUantita
        /// checks for a value.
        /// </summary>
        public List<ArticoliTable> CercaCodiceArticoliTable(string Codice)
        {
            return _database.Query<ArticoliTable>("SELECT * FROM ArticoliTable WHERE upper(trim(Codice)) = upper(trim(?)) ORDER BY Extra2", Codice);
        }

        /// <summary>
        /// Straight field copy into a new article row; duplicates are not checked, so callers clear
        /// with SvuotaArticoliTable before a full reload.
        /// </summary>
        public int InsertArticoliTable(string Codice, string Alias, string Descrizione, string Prezzo, string Costo,string Ubicazione,bool ConLotto,
            string Giacenza, string Extra1, string Extra2, string Extra3, string Extra4, string Extra5)
        {
            var record = new ArticoliTable();
            record.Codice = Codice;
            record.Alias = Alias;
            record.Descrizione = Descrizione;
            record.Prezzo = Prezzo;
            record.Costo = Costo;
            record.Ubicazione = Ubicazione;
            record.ConLotto = ConLotto;
            record.Giacenza = Giacenza;
            record.Extra1 = Extra1;
            record.Extra2 = Extra2;
            record.Extra3 = Extra3;
            record.Extra4 = Extra4;
            record.Extra5 = Extra5;
            return _database.Insert(record);

        }
        public int SvuotaArticoliTable()
        {
            return _database.DeleteAll<ArticoliTable>();
        }

        /// <summary>
        /// Adds one lot row for an article; like the other reload inserts, it does not check for an
        /// existing one.
        /// </summary>
        public int InsertLottiTable(string CodiceLotto, string CodiceArticolo,string DataScadenza,
            string Giacenza, string Extra1, string Extra2, string Extra3, string Extra4, string Extra5)
        {
            var record = new LottiTable();
            record.CodiceLotto = CodiceLotto;
            record.CodiceArticolo = CodiceArticolo;
            record.DataScadenza = DataScadenza;
            record.Giacenza = Giacenza;
            record.Extra1 = Extra1;
            record.Extra2 = Extra2;
            record.Extra3 = Extra3;
            record.Extra4 = Extra4;
            record.Extra5 = Extra5;
            return _database.Insert(record);

        }
        public int SvuotaLottiTable()
        {
            return _database.DeleteAll<LottiTable>();
        }

        /// <summary>
        /// Tipo decides which CercaAnagraficheTable searches find the record.
        /// </summary>
        public int InsertAnagraficheTable(string CodiceMexal, string Descrizione, string Listino,string Sconto,string Tipo,  string Extra1, string Extra2, string Extra3, string Extra4, string Extra5)
        {
            var record = new AnagraficheTable();
            record.CodiceMexal = CodiceMexal;
            record.Descrizione = Descrizione;
            record.Listino = Listino;
            record.Sconto = Sconto;
            record.Tipo = Tipo;
            record.Extra1 = Extra1;
            record.Extra2 = Extra2;
            record.Extra3 = Extra3;
            record.Extra4 = Extra4;
            record.Extra5 = Extra5;
            return _database.Insert(record);
        }
        public int SvuotaAnagraficheTable()
        {
            return _database.DeleteAll<AnagraficheTable>();
        }

        /// <summary>
        /// The address is linked to its record through CodiceAnagrafica, the key the address
        /// searches filter on.
        /// </summary>
        public int InsertIndirizziSpedizioneTable(string CodiceAnagrafica, string CodiceIndirizzo, string Descrizione, string Extra1, string Extra2, string Extra3, string Extra4, string Extra5)
        {
            var record = new IndirizziSpedizioneTable();
            record.CodiceAnagrafica = CodiceAnagrafica;
            record.Codice = CodiceIndirizzo;
            record.Descrizione = Descrizione;
            record.Extra1 = Extra1;
            record.Extra2 = Extra2;
            record.Extra3 = Extra3;
            record.Extra4 = Extra4;
            record.Extra5 = Extra5;
            return _database.Insert(record);

        }
        public int SvuotaIndirizziSpedizioneTable()
        {
            return _database.DeleteAll<IndirizziSpedizioneTable>();
        }

        /// <summary>
        /// Adds a warehouse row; no duplicate check is made.
        /// </summary>
        public int InsertMagazziniTable(string Codice, string Descrizione, string Extra1, string Extra2, string Extra3, string Extra4, string Extra5)
        {
            var record = new MagazziniTable();
            record.Codice = Codice;
            record.Descrizione = Descrizione;
            record.Extra1 = Extra1;
            record.Extra2 = Extra2;
            record.Extra3 = Extra3;
            record.Extra4 = Extra4;
            record.Extra5 = Extra5;
            return _database.Insert(record);

        }

        /// <summary>
        /// After clearing, the blank warehouse row is reinserted, so the table is never left
        /// without it.
        /// </summary>
        public void SvuotaMagazziniTable()
        {
            _database.DeleteAll<MagazziniTable>();
            _database.Insert(obj: new MagazziniTable() { Codice = "", Descrizione = "" });
        }

        /// <summary>
        /// Users are inserted as given; CercaPasswordUtentiTable later matches on the password
        /// column.
        /// </summary>
        public int InsertUtentiTable(string Utente, string Password, string Extra1, string Extra2, string Extra3, string Extra4, string Extra5)
        {
            var record = new UtentiTable();
            record.Utente = Utente;
            record.Password = Password;
            record.Extra1 = Extra1;
            record.Extra2 = Extra2;
            record.Extra3 = Extra3;
            record.Extra4 = Extra4;
            record.Extra5 = Extra5;
            return _database.Insert(record);

        }
        public int SvuotaUtentiTable()
        {
            return _database.DeleteAll<UtentiTable>();
        }

        /// <summary>
        /// Loads a document line from received data: SiglaDoc fills both TipoRecord and SiglaDoc,
        /// Evaso starts empty so the line counts as unprocessed, and QuantitaDelCollo goes into
        /// Colli.
        /// </summary>
        public int InsertOrdiniTable(string NumeroOrdine, string CodiceArticolo, string Barcode, string Descrizione, string Quantita, string QuantitaDelCollo, string NumeroDelCollo, string CodiceMagazzino, string CodiceCliente, string Data, string Nota, string Ubicazione, string SiglaDoc, string Extra1, string Extra2, string Extra3, string Extra4, string Extra5)
        {
            var record = new MovimentiTable();
            record.TipoRecord = SiglaDoc;
            record.Evaso = "";
            record.NumeroDoc = NumeroOrdine;
            record.CodiceArticolo = CodiceArticolo;
            record.BarcodeArticolo = Barcode;
            record.DescrizioneArticolo = Descrizione;
            record.Quantita = Quantita;
            record.Colli = QuantitaDelCollo;
            record.NumeroDelCollo = NumeroDelCollo;
            record.Magazzino = CodiceMagazzino;
            record.CodiceAnagrafica = CodiceCliente;
            record.DataDoc = Data;
            record.Nota = Nota;
            record.Ubicazione = Ubicazione;
            record.SiglaDoc = SiglaDoc;
            record.Extra1 = Extra1;
            record.Extra2 = Extra2;
            record.Extra3 = Extra3;
            record.Extra4 = Extra4;
            record.Extra5 = Extra5;
            return _database.Insert(record);

        }

        /// <summary>
        /// Must be paired with ChiudiTransazione on the same instance; no rollback is offered here,
        /// so a failure between the two leaves the transaction open.
        /// </summary>
        public void IniziaTransazione()
        {
            _database.BeginTransaction();
        }

        /// <summary>
        /// Commits everything written since IniziaTransazione.
        /// </summary>
        public void ChiudiTransazione()
        {
            _database.Commit();
        }

        /// <summary>
        /// Counts articles whose Extra2 is non-empty. Rows with NULL Extra2 are not counted,
        /// because NULL != '' is not true in SQL.
        /// </summary>
        internal List<Alias_Con_ColliQUantita> GetCountAlias_con_ColliQUantita()
        {
            return _database.Query<Alias_Con_ColliQUantita>(@"SELECT count(*) as Quanti FROM ArticoliTable WHERE Extra2!='' ");
        }

        /// <summary>
        /// Copies only the value and location of the UDM into a new row.
        /// </summary>
        public int InsertUdmTable(UDM udm)
        {
            var record = new UdmTable();
            record.Udm = udm.Valore;
            record.Ubicazione = udm.Ubicazione; 
            return _database.Insert(record);

        }
        public int PulisciUdmTable()
        {

            return _database.DeleteAll<UdmTable>(); ;
        }

        /// <summary>
        /// Exact lookup on the unit value, trimmed and case-insensitive.
        /// </summary>
        public List<UdmTable> CercaUDM(string udm)
        {
            return _database.Query<UdmTable>("SELECT * FROM UdmTable WHERE upper(trim(Udm)) = upper(trim(?))", udm);
        }

        /// <summary>
        /// Returns at most one line, the most recently inserted one in the document whose Evaso is
        /// non-empty, or an empty list if none is processed yet.
        /// </summary>
        public List<MovimentiTable> GetUltimoCollo(string TipoRecord, string SiglaDoc, string NumeroDoc )
        {
            return _database.Query<MovimentiTable>("select * from MovimentiTable where TipoRecord = ? AND (SiglaDoc = ? OR ? = '*') AND NumeroDoc = ? AND Evaso!='' order by ID  desc limit 1", TipoRecord, SiglaDoc, SiglaDoc, NumeroDoc);
        }


        /// <summary>
        /// Evade per UDM vuol dire che assegno l'UDM in campo Extra2 che di norma e' riservato ai colli ma non e' usato per la versione APK 
        /// E assegno la X a evaso per poterlo mandare.
        /// </summary>
        internal void EvadiOrdinePerUDM(string NumeroDoc, string barcodeSparato , string UtenteTerminalino = "")
        {
            // Every line of the document whose Extra2 equals the scanned code is stamped with the
            // user and Evaso 'X'. The "*" appended to Extra2 means a repeated scan of the same
            // code matches none of them: "123" becomes "123*". Matching on Extra2 is exact and
            // case-sensitive, unlike the trimmed barcode searches.
            _database.Execute("UPDATE MovimentiTable SET Extra2=?, UtenteTerminalino=?, Evaso = 'X' where numerodoc=? AND Extra2=? ", barcodeSparato + "*", UtenteTerminalino, NumeroDoc, barcodeSparato);
        }
    }

}
