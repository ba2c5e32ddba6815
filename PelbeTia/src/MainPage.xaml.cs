/*
 * Main menu page: on appearing it reads the configured layout code and relabels its buttons, and
 * each menu button opens its page, first asking for a login through FinPassword when the local
 * user table had rows at construction. FinPassword, the order page and the order list are awaited
 * by polling their Attivo flag. When those pages ask to send, they start the send-only sync and
 * poll InvioTerminato until the sync thread sets it. The sync uses a background thread and a
 * binary TCP protocol: login, upload of pending movements as a gzipped serialized table,
 * acknowledgement, then download of a gzipped DataSet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;
using System.Data;
using Xamarin.Forms;
using System.Threading;
using System.Text;
using System.Net;
using RestSharp;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using PelbeTia.Models;

namespace PelbeTia
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Sync mode sent to the server at offset 4 of the login packet.
        /// Main_InvioDati_Button_Click sets it to 1 for a send-only exchange; it is 0 for a full
        /// sync. The sync thread resets it to 0 when it finishes. After the download, the thread
        /// reads this field again to decide whether to rewrite the master tables.
        /// </summary>
        int SyncVeloce = 0;
        /// <summary>
        /// Name of the logged-in user, or empty when nobody has logged in. Once it is set it is
        /// never cleared, so the login page appears only the first time a protected button is used.
        /// </summary>
        string Utente = "";
        /// <summary>
        /// Layout code copied from the first configuration row on each Appearing. "IRD" and
        /// "IRDENG" relabel and hide buttons, "IRDENG" also translates several sync messages, and
        /// "JALLAVEL" adds checks after a full sync. It stays empty until the first Appearing finds
        /// a configuration row.
        /// </summary>
        string TipoLayout = "";
        /// <summary>
        /// True while a send started from the order or list loop is running. When it is true and
        /// the server sends no feedback text, the "sync complete" alert is not shown, so the user
        /// goes straight back to the next order page.
        /// </summary>
        bool DaOrdine = false;
        /// <summary>
        /// Handshake with the polling loops: callers set it to false before starting a send, and
        /// the sync thread sets it to true as its last step, whether the exchange succeeded or
        /// failed.
        /// </summary>
        bool InvioTerminato = false;
        /// <summary>
        /// Computed once here from the local user table. When a later sync replaces that table, the
        /// flag keeps its value until a new MainPage is constructed.
        /// </summary>
        bool AutenticazioneUtenti = false;

        public MainPage()
        {
            // Italian becomes the default culture for threads that do not set their own, including
            // the sync thread created later. The ToString conversions of downloaded DataRow values
            // (prices, dates) then use Italian separators and formats.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("it-IT");

            InitializeComponent();
            // Any row in the local user table turns on the login gate used by the document, order,
            // list and article buttons.
            if (App.Database.PrendiUtentiTable().Count > 0)
            {
                AutenticazioneUtenti = true;
            }
            // When a preconfiguration tag is present, it is appended to the header label after a
            // space.
            if (App.Database.PreconfigurazioneAPK != "")
            {
                MainPage_Intestazione_Label.Text = MainPage_Intestazione_Label.Text + " " + App.Database.PreconfigurazioneAPK;
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the user cannot pop or leave the
        /// main menu with it. Child pages are left through their own controls.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Runs every time the page becomes visible again, including when child pages are popped.
        /// The layout-dependent labels are therefore reapplied after the configuration page may
        /// have changed TipoLayout.
        /// </summary>
        public void MainPage_Appearing(object sender, EventArgs args)
        {
            var Configurazione = App.Database.GetConfigurazioneTable();
            // With no configuration row, TipoLayout keeps its previous value (empty on first
            // show), and the buttons keep their current labels.
            if (Configurazione.Count > 0)
            {
                TipoLayout = Configurazione[0].TipoLayout;
            }
            // In the two IRD layouts the article-feeding button is hidden. Three buttons first get
            // fixed Italian labels. Those labels and four other button texts are then passed
            // through Supporto.Traduzione with the layout code.
            if ((TipoLayout == "IRD") || (TipoLayout == "IRDENG"))
            {
                Main_AlimentaArticoli_Button.IsVisible = false;
                Main_EvasioneOrdini_Button.Text = "Riscontro Bolle";
                Main_ListaOrdini_Button.Text = "Lista Bolle";
                Main_Sincronizza_Button.Text = "Aggiorna Articoli e Bolle";
                Main_EvasioneOrdini_Button.Text = Supporto.Traduzione(TipoLayout, Main_EvasioneOrdini_Button.Text);
                Main_ListaOrdini_Button.Text = Supporto.Traduzione(TipoLayout, Main_ListaOrdini_Button.Text);
                Main_Sincronizza_Button.Text = Supporto.Traduzione(TipoLayout, Main_Sincronizza_Button.Text);
                Main_EmissioneDocumenti_Button.Text = Supporto.Traduzione(TipoLayout, Main_EmissioneDocumenti_Button.Text);
                Main_Configurazione_Button.Text = Supporto.Traduzione(TipoLayout, Main_Configurazione_Button.Text);
                Main_InvioDati_Button.Text = Supporto.Traduzione(TipoLayout, Main_InvioDati_Button.Text);
                Main_VisionePrezzi_Button.Text = Supporto.Traduzione(TipoLayout, Main_VisionePrezzi_Button.Text);
            }


        }


        /// <summary>
        /// Gate-then-open pattern shared by the document, order, list and article buttons.
        /// FinPassword is pushed and polled every 100 ms until its Attivo flag drops, and the user
        /// name it leaves in Utente decides whether the target page opens.
        /// </summary>
        public async void Main_EmissioneDocumenti_Button_Click(object sender, EventArgs args)
        {
            if ((AutenticazioneUtenti) && (Utente == ""))
            {
                FinPassword finePassword = new FinPassword();
                NavigationPage.SetHasNavigationBar(finePassword, false);
                NavigationPage.SetHasBackButton(finePassword, false);
                await ((NavigationPage)Application.Current.MainPage).PushAsync(finePassword);
                while (finePassword.Attivo)
                {
                    await System.Threading.Tasks.Task.Delay(100);
                }
                // An empty user name from FinPassword means the login was not completed. The
                // header label keeps its text and the following check skips opening the page.
                Utente = finePassword.Utente;
                if (Utente != "")
                {
                    MainPage_Intestazione_Label.Text = Utente;
                }
            }
            // The page opens either when no user table exists (authentication off) or when a user
            // is now logged in. A failed login leaves Utente empty, so the next click asks again.
            if ((!AutenticazioneUtenti) || (Utente != ""))
            {
                EmissioneDocumenti EmissioneDocumenti = new EmissioneDocumenti();
                NavigationPage.SetHasNavigationBar(EmissioneDocumenti, false);
                NavigationPage.SetHasBackButton(EmissioneDocumenti, false);
                // The logged-in user (empty when authentication is off) is passed to the page
                // before it is pushed.
                EmissioneDocumenti.Utente = Utente;
                await ((NavigationPage)Application.Current.MainPage).PushAsync(EmissioneDocumenti);
            }
        }


        /// <summary>
        /// Opens order pages one after another. Each time the page closes asking to send, a
        /// send-only sync runs to completion and a fresh order page is opened. The loop ends when a
        /// page closes without DaInviare.
        /// </summary>
        public async void Main_OrdineCliente_Button_Click(object sender, EventArgs args)
        {
            bool DaInviare = false;

            if ((AutenticazioneUtenti) && (Utente == ""))
            {
                FinPassword finePassword = new FinPassword();
                NavigationPage.SetHasNavigationBar(finePassword, false);
                NavigationPage.SetHasBackButton(finePassword, false);
                await ((NavigationPage)Application.Current.MainPage).PushAsync(finePassword);
                while (finePassword.Attivo)
                {
                    await System.Threading.Tasks.Task.Delay(100);
                }
                Utente = finePassword.Utente;
                if (Utente != "")
                {
                    MainPage_Intestazione_Label.Text = Utente;
                }
            }

            if ((!AutenticazioneUtenti) || (Utente != ""))
            {
                // A new OrdineCliente instance is built on each pass, so every order starts from
                // an empty page rather than reusing the previous one.
                do
                {
                    OrdineCliente OrdineCliente = new OrdineCliente();
                    NavigationPage.SetHasNavigationBar(OrdineCliente, false);
                    NavigationPage.SetHasBackButton(OrdineCliente, false);
                    OrdineCliente.Utente = Utente;
                    await ((NavigationPage)Application.Current.MainPage).PushAsync(OrdineCliente);

                    // The flag is set after PushAsync completes. The polling loop then waits until
                    // the page itself sets Attivo back to false, checking every 200 ms.
                    OrdineCliente.Attivo = true;
                    while (OrdineCliente.Attivo)
                    {
                        await System.Threading.Tasks.Task.Delay(200);
                    }
                    DaInviare = OrdineCliente.DaInviare;
                    if (OrdineCliente.DaInviare)
                    {
                        // InvioTerminato is reset before the sync starts, so a true left over from
                        // an earlier sync cannot end the wait at once. DaOrdine suppresses the
                        // generic completion alert for this send.
                        InvioTerminato = false;
                        DaOrdine = true;
                        // This call only sets SyncVeloce to 1 and starts the sync thread, then
                        // returns. The loop below is what actually waits for the upload and
                        // download to finish.
                        Main_InvioDati_Button_Click(null, null);

                        while (InvioTerminato == false)
                        {
                            await System.Threading.Tasks.Task.Delay(200);
                        }
                        // Cleared after the wait, so later syncs started from the menu show their
                        // completion alert again.
                        DaOrdine = false;
                    }
                } while (DaInviare);
            }
        }

        /// <summary>
        /// Same loop as the order button, but for the order list, and run on a separate thread. The
        /// search text the user typed is carried from one list page to the next across sends.
        /// </summary>
        public async void Main_ListaOrdini_Button_Click(object sender, EventArgs args)
        {
            bool DaInviare = false;
            string Ricerca = "";

            if ((AutenticazioneUtenti) && (Utente == ""))
            {
                FinPassword finePassword = new FinPassword();
                NavigationPage.SetHasNavigationBar(finePassword, false);
                NavigationPage.SetHasBackButton(finePassword, false);
                await ((NavigationPage)Application.Current.MainPage).PushAsync(finePassword);
                while (finePassword.Attivo)
                {
                    await System.Threading.Tasks.Task.Delay(100);
                }
                Utente = finePassword.Utente;
                if (Utente != "")
                {
                    MainPage_Intestazione_Label.Text = Utente;
                }
            }

            if ((!AutenticazioneUtenti) || (Utente != ""))
            {

                // The loop runs on a new thread that waits through Task.Delay. Each navigation and
                // the sync start are queued to the UI thread with BeginInvokeOnMainThread, and the
                // page object is built on this worker thread.
                Thread Thread1 = new Thread(async () =>
                {
                    do
                    {
                        ListaOrdini ListaOrdini = new ListaOrdini();
                        ListaOrdini.Ricerca = Ricerca;
                        NavigationPage.SetHasNavigationBar(ListaOrdini, false);
                        NavigationPage.SetHasBackButton(ListaOrdini, false);
                        ListaOrdini.Utente = Utente;
                        // The push is only queued, not awaited, so Attivo is set to true below
                        // before the page may actually be on screen. The wait still ends only when
                        // the page clears the flag.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ((NavigationPage)Application.Current.MainPage).PushAsync(ListaOrdini);
                        });


                        ListaOrdini.Attivo = true;
                        while (ListaOrdini.Attivo)
                        {
                            await System.Threading.Tasks.Task.Delay(200);
                        }
                        DaInviare = ListaOrdini.DaInviare;
                        Ricerca = ListaOrdini.Ricerca;
                        if (ListaOrdini.DaInviare)
                        {
                            InvioTerminato = false;
                            DaOrdine = true;
                            // The sync handler changes button properties and must start on the UI
                            // thread, so it is dispatched there while this worker keeps polling
                            // InvioTerminato.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Main_InvioDati_Button_Click(null, null);
                            });
                            while (InvioTerminato == false)
                            {
                                await System.Threading.Tasks.Task.Delay(200);
                            }
                            DaOrdine = false;
                        }
                    } while (DaInviare);
                });
                if (Thread1 != null)
                {
                    // The thread is started, and the click handler returns at once; the loop above
                    // runs independently of the UI thread.
                    Thread1.Start();
                }
            }
        }



        /// <summary>
        /// The price viewer has no login gate. Its push is not awaited, so the handler returns
        /// before the navigation completes.
        /// </summary>
        public void Main_VisionePrezzi_Button_Click(object sender, EventArgs args)
        {
            VisionePrezzi VisionePrezzi = new VisionePrezzi();
            NavigationPage.SetHasNavigationBar(VisionePrezzi, false);
            NavigationPage.SetHasBackButton(VisionePrezzi, false);
            ((NavigationPage)Application.Current.MainPage).PushAsync(VisionePrezzi);
        }


        /// <summary>
        /// Uses the same login gate as the other protected buttons, then opens the article-feeding
        /// page without passing the user name.
        /// </summary>
        public async void Main_AlimentaArticoli_Button_Click(object sender, EventArgs args)
        {
            if ((AutenticazioneUtenti) && (Utente == ""))
            {
                FinPassword finePassword = new FinPassword();
                NavigationPage.SetHasNavigationBar(finePassword, false);
                NavigationPage.SetHasBackButton(finePassword, false);
                await ((NavigationPage)Application.Current.MainPage).PushAsync(finePassword);
                while (finePassword.Attivo)
                {
                    await System.Threading.Tasks.Task.Delay(100);
                }
                Utente = finePassword.Utente;
                if (Utente != "")
                {
                    MainPage_Intestazione_Label.Text = Utente;
                }
            }

            if ((!AutenticazioneUtenti) || (Utente != ""))
            {
                AlimentaArticoli AlimentaArticoli = new AlimentaArticoli();
                NavigationPage.SetHasNavigationBar(AlimentaArticoli, false);
                NavigationPage.SetHasBackButton(AlimentaArticoli, false);
                await ((NavigationPage)Application.Current.MainPage).PushAsync(AlimentaArticoli);
            }
        }

        /// <summary>
        /// Reads the first configuration row directly, so at least one row must exist. In the IRD,
        /// IRDENG and PROTETTO layouts, a configuration password is asked for before the
        /// configuration page opens.
        /// </summary>
        public async void Main_Configurazione_Button_Click(object sender, EventArgs args)
        {
            bool okApri = true;
            var Configurazione = App.Database.GetConfigurazioneTable();
            if ((Configurazione[0].TipoLayout == "IRD") || (Configurazione[0].TipoLayout == "IRDENG") || (Configurazione[0].TipoLayout == "PROTETTO"))
            {
                FinPassword finePassword = new FinPassword();

                // The request value "SystemConfig" is placed in FinPassword.Utente before the
                // push. After the page closes, only the value "SystemConfigOK" counts as a
                // successful check, and any other value keeps the configuration page closed.
                finePassword.Utente = "SystemConfig";
                NavigationPage.SetHasNavigationBar(finePassword, false);
                NavigationPage.SetHasBackButton(finePassword, false);

                await ((NavigationPage)Application.Current.MainPage).PushAsync(finePassword);
                while (finePassword.Attivo)
                {
                    // The password page is polled every 50 ms, faster than the 100 ms used by the
                    // user-login gate.
                    await System.Threading.Tasks.Task.Delay(50);
                }
                if (finePassword.Utente != "SystemConfigOK")
                {
                    okApri = false;
                }
            }
            if (okApri)
            {
                FinConfigurazione FinConfigurazione = new FinConfigurazione();
                NavigationPage.SetHasNavigationBar(FinConfigurazione, false);
                NavigationPage.SetHasBackButton(FinConfigurazione, false);
                await ((NavigationPage)Application.Current.MainPage).PushAsync(FinConfigurazione);
            }
        }

        /// <summary>
        /// Send-only variant of the sync: SyncVeloce becomes 1 before the shared handler copies it
        /// into Modo. The sync thread skips the master-table rewrite for it and resets the field to
        /// 0 at the end.
        /// </summary>
        public void Main_InvioDati_Button_Click(object sender, EventArgs args)
        {
            SyncVeloce = 1;
            Main_Sincronizza_Button_Click(null, null);
        }

        /// <summary>
        /// Runs on the UI thread. It disables the menu buttons, then starts one background thread
        /// that does the whole TCP exchange, writes the local database and re-enables the buttons.
        /// The method itself returns as soon as that thread is started.
        /// </summary>
        public void Main_Sincronizza_Button_Click(object sender, EventArgs args)
        {
            // Sent in the login packet as a 50-character field. A 201 reply tells the client the
            // server will answer with its own version string.
            const string VersioneClient = "1.1";
            int Modo = 0;
            FileStream FileStreamDATI = null;
            FileStream FileStreamCOMP = null;
            int OffsetStream = 0;
            int bytesReadStream = 0;
            // Temporary files in the local application data folder: the .tfd file holds the
            // serialized outgoing table before compression. The .tfc file holds the compressed
            // upload and is later reused for the compressed download.
            var FileTempDati = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "FileDati.tfd");
            var FileTempComp = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "FileDati.tfc");
            // One formatter serves both directions. Its binder is consulted only when reading the
            // downloaded DataSet, so serializing the outgoing DataTable is not restricted by it.
            var bf = new BinaryFormatter() { Binder = new SoloDataSetBinder() };
            uint DatiInviati = 0;
            uint DaInviare = 0;
            GZipStream gzipCOMP = null;
            uint COMPSize = 0;
            uint SizeDATI = 0;
            uint DECOMPSize = 0;
            // Starts at 2 so the first 99 keepalive makes it 3, and 3 % 3 == 0 shows one dot. The
            // next ones give 4 for two dots, 5 for three dots, then one dot again at 6.
            uint KeepAlive = 2;
            // Counts progress steps of 1987 received bytes. The button text changes only when the
            // file length crosses into a new step, not on every frame.
            uint LastReceivedShowed = 0;
            string Feedback = "";
            string VersioneServer = "";
            // The label as it was before the sync. The thread restores it at the end, so any
            // translated or layout-specific label survives the temporary status texts.
            string ORG_Main_Sincronizza_Button_Text = Main_Sincronizza_Button.Text;

            try
            {
                // Snapshot of the mode taken before the thread starts. This value goes into the
                // login packet, while the post-download check reads the field again.
                Modo = SyncVeloce;

                // Every menu button is disabled, so no second sync or page can start until the
                // thread re-enables them in its final UI block.
                Main_Sincronizza_Button.IsEnabled = false;
                Main_InvioDati_Button.IsEnabled = false;
                Main_EmissioneDocumenti_Button.IsEnabled = false;
                Main_EvasioneOrdini_Button.IsEnabled = false;
                Main_ListaOrdini_Button.IsEnabled = false;
                Main_VisionePrezzi_Button.IsEnabled = false;
                Main_AlimentaArticoli_Button.IsEnabled = false;
                Main_Configurazione_Button.IsEnabled = false;
                Main_Sincronizza_Button.Text = "Sincronizzo...";
                if (TipoLayout == "IRDENG")
                {
                    Main_Sincronizza_Button.Text = Supporto.Traduzione(TipoLayout, Main_Sincronizza_Button.Text);
                }
            }
            catch (Exception Ex)
            {
                // An error while changing the buttons is only reported. The sync thread below is
                // still created and started.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var sErrore = "Errore";
                    sErrore = Supporto.Traduzione(TipoLayout, sErrore);
                    await DisplayAlert(sErrore, Ex.ToString(), "OK");
                });
            }


            {
                Thread Thread1 = new Thread(() =>
                {
                    try
                    {
                        // Pending movements are read from the local database and converted to a
                        // DataTable through ListExtensions.CopyToDataTable. The list is then
                        // cleared, so only the table copy is uploaded.
                        var Movimenti = App.Database.InvioMovimentiTable();
                        DataTable DataTable1 = ListExtensions.CopyToDataTable<MovimentiTable>(Movimenti);
                        Movimenti.Clear();

                        // The first configuration row supplies host, port and the server account.
                        // This local Utente is that configured account, not the logged-in user
                        // held in the page field of the same name.
                        var Configurazione = new List<ConfigurazioneTable>();
                        Configurazione = App.Database.GetConfigurazioneTable();
                        string Indirizzo = Configurazione[0].Indirizzo;
                        int Porta = Configurazione[0].Porta;
                        string Utente = Configurazione[0].Utente;
                        string Password = Configurazione[0].Password;
                        string Terminalino = Configurazione[0].Terminalino;
                        string Azienda = Configurazione[0].Azienda;
                        bool GestioneColliQuantita = Configurazione[0].GestioneColliQuantita;

                        // The receive buffer is 1,000,000 bytes. The send buffer has the same
                        // size: it is also the read buffer during compression and must hold the 4
                        // + 8000-byte error packet.
                        var TCPReceive_Size = 1000 * 1000;
                        // Size of every upload and download data frame: 4 bytes of type, 4 bytes
                        // of payload length, then up to 992 payload bytes.
                        const int TCPSend_Max_BUFF1K_Size = 1000;
                        byte[] TCPReceive_Byte = new byte[TCPReceive_Size];
                        byte[] TCPSend_Max_BUFF1K_Byte = new byte[TCPReceive_Size];

                        TcpClient tcpClient = null;
                        NetworkStream NetwkStream = null;
                        Encoding Codepage1252 = null;
                        // Text fields are fixed-width Windows-1252. If the code page is not
                        // available by number, the code-pages provider is registered and the
                        // encoding is looked up by name.
                        try
                        {
                            Codepage1252 = Encoding.GetEncoding(1252);
                        }
                        catch
                        {
                            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                            Codepage1252 = Encoding.GetEncoding("windows-1252");
                        }

                        try
                        {

                            // Status texts are set through BeginInvokeOnMainThread because this
                            // code runs on the worker thread and controls must be changed on the
                            // UI thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Main_Sincronizza_Button.Text = "Connessione...";
                            });
                            // Connects with a 50-second limit. A refused connection or a timeout
                            // throws, and the error path below shows the message.
                            tcpClient = new TcpClientWithTimeout(Indirizzo, Porta, 50 * 1000).Connect();
                            Socket sock = tcpClient.Client;
                            // Keepalive settings as three little-endian 32-bit values: enabled =
                            // 1, 10,000 ms idle before the first probe, and 4,000 ms between
                            // probes. They are passed to the socket through IOControl with
                            // KeepAliveValues.
                            int tam = 4;
                            uint dw1 = 1;
                            uint dw2 = (uint)(10 * 1000);   // 10 secondi
                            uint dw3 = (uint)(4 * 1000);    // 4 secondi
                            byte[] inOptionValues = new byte[tam * 3];
                            BitConverter.GetBytes(dw1).CopyTo(inOptionValues, 0);
                            BitConverter.GetBytes(dw2).CopyTo(inOptionValues, tam);
                            BitConverter.GetBytes(dw3).CopyTo(inOptionValues, tam * 2);
                            sock.IOControl(IOControlCode.KeepAliveValues, inOptionValues, null);
                            NetwkStream = tcpClient.GetStream();

                            // Login packet of 258 bytes. Offset 0 holds the int code 12010 and
                            // offset 4 the mode. Five space-padded 50-character Windows-1252
                            // fields follow at 8, 58, 108, 158 and 208, so 208 + 50 = 258.
                            BitConverter.GetBytes((int)12010).CopyTo(TCPSend_Max_BUFF1K_Byte, 0);
                            BitConverter.GetBytes(Modo).CopyTo(TCPSend_Max_BUFF1K_Byte, 4);
                            Codepage1252.GetBytes(VersioneClient.PadRight(50)).CopyTo(TCPSend_Max_BUFF1K_Byte, 8);
                            Codepage1252.GetBytes(Utente.PadRight(50)).CopyTo(TCPSend_Max_BUFF1K_Byte, 58);
                            Codepage1252.GetBytes(Password.PadRight(50)).CopyTo(TCPSend_Max_BUFF1K_Byte, 108);
                            Codepage1252.GetBytes(Terminalino.PadRight(50)).CopyTo(TCPSend_Max_BUFF1K_Byte, 158);
                            Codepage1252.GetBytes(Azienda.PadRight(50)).CopyTo(TCPSend_Max_BUFF1K_Byte, 208);
                            NetwkStream.Write(TCPSend_Max_BUFF1K_Byte, 0, 258);
                            NetwkStream.Flush();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                var sAltriConnessi = "Attesa altri connessi...";
                                sAltriConnessi = Supporto.Traduzione(TipoLayout, sAltriConnessi);
                                Main_Sincronizza_Button.Text = sAltriConnessi;
                            });

                            // Receive pattern reused below. Bytes pile up in TCPReceive_Byte, and
                            // TCPReceive_ByteContain counts the valid ones. Each parsed message is
                            // removed by shifting the buffer left. Rileggi means a message was
                            // consumed, so parsing runs again before the socket is read. TCPStep 2
                            // ends the loop.
                            bool Rileggi = false;
                            int TCPReceive_ByteContain = 0;
                            int TCPReceive_ByteReadToSocket = 0;
                            int TCPStep = 0;
                            int TCPReceive_Count = 0;
                            string sMSG = "";
                            while (true)
                            {
                                if (TCPStep == 2)
                                {
                                    break;
                                }
                                Rileggi = false;
                                if ((TCPReceive_ByteContain >= 4) && (TCPStep == 0))
                                {
                                    // First reply: 200 means an older server, so the exchange goes
                                    // straight on with version "1.0". 201 means a version message
                                    // follows. 100 means rejected credentials, 199 a server error
                                    // text, and any other code aborts.
                                    TCPReceive_Count = BitConverter.ToInt32(TCPReceive_Byte, 0);
                                    if ((TCPReceive_Count == 200) || (TCPReceive_Count == 201))
                                    {
                                        if (TCPReceive_Count == 200)
                                        {
                                            TCPStep = 2;
                                            VersioneServer = "1.0";
                                        }
                                        else
                                        {
                                            TCPStep = 1;
                                        }
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            var sAutenticato = "Autenticato...";
                                            sAutenticato = Supporto.Traduzione(TipoLayout, sAutenticato);
                                            Main_Sincronizza_Button.Text = sAutenticato;
                                        });

                                        // The 4-byte code is dropped by moving the rest of the
                                        // buffer down. Array.Copy keeps overlapping source and
                                        // destination correct within the same array.
                                        Array.Copy(TCPReceive_Byte, 4, TCPReceive_Byte, 0, TCPReceive_Byte.Length - 4);
                                        TCPReceive_ByteContain = TCPReceive_ByteContain - 4;
                                        Rileggi = true;
                                    }
                                    else
                                    {
                                        if (TCPReceive_Count == 100)
                                        {
                                            TCPReceive_ByteReadToSocket = 0;

                                            sMSG = "Utente e Password errati!!!";
                                            if (TipoLayout.Equals("IRDENG"))
                                            {
                                                sMSG = Supporto.Traduzione(TipoLayout, sMSG);
                                            }
                                            throw new InvalidOperationException(sMSG);
                                        }
                                        if (TCPReceive_Count == 199)
                                        {
                                            // A 199 reply carries a fixed 8000-byte Windows-1252
                                            // text after the code. It is shown to the user, then
                                            // an exception aborts the exchange.
                                            string EccezioneServer = Codepage1252.GetString(TCPReceive_Byte, 4, 8000).Trim();
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                var sErrLatoServer = "Errore lato SERVER";
                                                if (TipoLayout.Equals("IRDENG"))
                                                {
                                                    sErrLatoServer = Supporto.Traduzione(TipoLayout, sErrLatoServer);
                                                }
                                                await DisplayAlert(sErrLatoServer, EccezioneServer, "OK");
                                            });
                                            TCPReceive_ByteReadToSocket = 0;
                                            sMSG = "Errore lato SERVER";
                                            if (TipoLayout.Equals("IRDENG"))
                                            {
                                                sMSG = Supporto.Traduzione(TipoLayout, sMSG);
                                            }
                                            throw new InvalidOperationException(sMSG);
                                        }
                                        TCPReceive_ByteReadToSocket = 0;
                                        sMSG = "Errore pacchetto";
                                        if (TipoLayout.Equals("IRDENG"))
                                        {
                                            sMSG = Supporto.Traduzione(TipoLayout, sMSG);
                                        }
                                        throw new InvalidOperationException(sMSG);
                                    }
                                }
                                // Step 1 waits for 54 bytes: the int code 250 plus the server's
                                // 50-character version string, which is trimmed into
                                // VersioneServer.
                                if ((TCPReceive_ByteContain >= 1 * 4 + 50) && (TCPStep == 1))
                                {
                                    TCPReceive_Count = BitConverter.ToInt32(TCPReceive_Byte, 0);
                                    VersioneServer = Codepage1252.GetString(TCPReceive_Byte, 1 * 4, 50).Trim();
                                    if ((TCPStep == 1) && (TCPReceive_Count == 250))
                                    {
                                        TCPStep = 2;
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            var sAutenticato = "Autenticato...";
                                            sAutenticato = Supporto.Traduzione(TipoLayout, sAutenticato);
                                            Main_Sincronizza_Button.Text = sAutenticato;
                                        });
                                    }
                                    else
                                    {
                                        if (TCPReceive_Count == 100)
                                        {
                                            TCPReceive_ByteReadToSocket = 0;
                                            throw new InvalidOperationException("Utente e Password errati!!!");
                                        }
                                        if (TCPReceive_Count == 199)
                                        {
                                            string EccezioneServer = Codepage1252.GetString(TCPReceive_Byte, 4, 8000).Trim();
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                var sErrLatoServer = "Errore lato SERVER";
                                                sErrLatoServer = Supporto.Traduzione(TipoLayout, sErrLatoServer);
                                                await DisplayAlert(sErrLatoServer, EccezioneServer, "OK");
                                            });
                                            TCPReceive_ByteReadToSocket = 0;
                                            var sELS = "Errore lato SERVER";
                                            sELS = Supporto.Traduzione(TipoLayout, sELS);
                                            throw new InvalidOperationException(sELS);
                                        }
                                        TCPReceive_ByteReadToSocket = 0;
                                        var sErrore = "Errore pacchetto!!!";
                                        sErrore = Supporto.Traduzione(TipoLayout, sErrore);
                                        throw new InvalidOperationException(sErrore);
                                    }
                                    // 54 bytes are removed (4 + 50), and any bytes already
                                    // received after the version message stay at the start of the
                                    // buffer.
                                    Array.Copy(TCPReceive_Byte, 1 * 4 + 50, TCPReceive_Byte, 0, TCPReceive_Byte.Length - (1 * 4 + 50));
                                    TCPReceive_ByteContain = TCPReceive_ByteContain - (1 * 4 + 50);
                                    Rileggi = true;
                                }
                                // Without a consumed message, more bytes are read into the free
                                // tail of the buffer. Read returning 0 means the peer closed, and
                                // the loop breaks with TCPReceive_ByteReadToSocket at 0.
                                if (TCPStep != 2)
                                {
                                    if (Rileggi == true) { continue; }
                                    TCPReceive_ByteReadToSocket = NetwkStream.Read(TCPReceive_Byte, TCPReceive_ByteContain, TCPReceive_Size - TCPReceive_ByteContain);
                                    TCPReceive_ByteContain = TCPReceive_ByteContain + TCPReceive_ByteReadToSocket;
                                    if ((TCPReceive_ByteContain > 0) && (TCPReceive_ByteReadToSocket > 0)) { continue; }
                                }
                                break;
                            }
                            // A finished handshake leaves the last read count positive. Zero here
                            // can only come from a closed connection, so the exchange stops before
                            // uploading.
                            if (TCPReceive_ByteReadToSocket == 0)
                            {
                                sMSG = "Connessione caduta";
                                sMSG = Supporto.Traduzione(TipoLayout, sMSG);
                                throw new InvalidOperationException(sMSG);
                            }

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                var sInvio = "Invio...";
                                sInvio = Supporto.Traduzione(TipoLayout, sInvio);
                                Main_Sincronizza_Button.Text = sInvio;
                            });


                            // The table is serialized to the .tfd file, which is reopened so its
                            // length gives SizeDATI, the uncompressed size. It is then gzipped
                            // into the .tfc file. The .tfd file is deleted and the .tfc reopened
                            // for reading.
                            FileStreamDATI = new FileStream(FileTempDati, FileMode.Create);
                            bf.Serialize(FileStreamDATI, DataTable1);
                            DataTable1.Clear();
                            DataTable1.Dispose();
                            DataTable1 = null;
                            FileStreamDATI.Close();
                            FileStreamDATI = new FileStream(FileTempDati, FileMode.Open);
                            SizeDATI = (uint)FileStreamDATI.Length;
                            FileStreamCOMP = new FileStream(FileTempComp, FileMode.Create);
                            // leaveOpen is true, so closing the gzip stream flushes the compressed
                            // trailer without closing FileStreamCOMP, which is closed separately
                            // afterwards.
                            gzipCOMP = new GZipStream(FileStreamCOMP, CompressionMode.Compress, true);
                            while ((bytesReadStream = FileStreamDATI.Read(TCPSend_Max_BUFF1K_Byte, 0, TCPReceive_Size)) > 0)
                            {
                                gzipCOMP.Write(TCPSend_Max_BUFF1K_Byte, 0, bytesReadStream);
                            }
                            gzipCOMP.Close();
                            gzipCOMP.Dispose();
                            FileStreamDATI.Close();
                            FileStreamDATI.Dispose();
                            File.Delete(FileTempDati);
                            FileStreamDATI = null;
                            FileStreamCOMP.Close();
                            FileStreamCOMP.Dispose();
                            FileStreamCOMP = new FileStream(FileTempComp, FileMode.Open);

                            // Upload header of 12 bytes: type 1, compressed length, uncompressed
                            // length. The same layout, with type 3, closes the upload.
                            BitConverter.GetBytes((int)1).CopyTo(TCPSend_Max_BUFF1K_Byte, 0);
                            BitConverter.GetBytes((uint)FileStreamCOMP.Length).CopyTo(TCPSend_Max_BUFF1K_Byte, 4);
                            BitConverter.GetBytes(SizeDATI).CopyTo(TCPSend_Max_BUFF1K_Byte, 8);

                            NetwkStream.Write(TCPSend_Max_BUFF1K_Byte, 0, 12);
                            DatiInviati = 0;
                            DaInviare = 0;
                            // Data frames of type 2 always go out as the full 1000 bytes, and the
                            // length field tells the receiver how much is real. Example: 2500
                            // compressed bytes give payloads of 992, 992 and 516, which is three
                            // frames and 3000 bytes on the wire.
                            while (DatiInviati < FileStreamCOMP.Length)
                            {
                                DaInviare = (uint)FileStreamCOMP.Length - DatiInviati;
                                if (DaInviare > TCPSend_Max_BUFF1K_Size - 8)
                                {
                                    DaInviare = TCPSend_Max_BUFF1K_Size - 8;
                                }
                                BitConverter.GetBytes((int)2).CopyTo(TCPSend_Max_BUFF1K_Byte, 0);
                                BitConverter.GetBytes((int)DaInviare).CopyTo(TCPSend_Max_BUFF1K_Byte, 4);
                                OffsetStream = 0;
                                // File reads may return fewer bytes than asked, so the loop keeps
                                // filling the payload area from offset 8 until DaInviare bytes are
                                // in or the file ends.
                                while ((int)DaInviare - OffsetStream > 0)
                                {
                                    bytesReadStream = FileStreamCOMP.Read(TCPSend_Max_BUFF1K_Byte, OffsetStream + 8, (int)DaInviare - OffsetStream);
                                    if (bytesReadStream > 0)
                                    {
                                        OffsetStream = OffsetStream + bytesReadStream;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                DatiInviati = DatiInviati + DaInviare;
                                NetwkStream.Write(TCPSend_Max_BUFF1K_Byte, 0, TCPSend_Max_BUFF1K_Size);
                            }
                            BitConverter.GetBytes((int)3).CopyTo(TCPSend_Max_BUFF1K_Byte, 0);
                            BitConverter.GetBytes((uint)FileStreamCOMP.Length).CopyTo(TCPSend_Max_BUFF1K_Byte, 4);
                            BitConverter.GetBytes(SizeDATI).CopyTo(TCPSend_Max_BUFF1K_Byte, 8);
                            NetwkStream.Write(TCPSend_Max_BUFF1K_Byte, 0, 12);
                            NetwkStream.Flush();
                            FileStreamCOMP.Close();
                            FileStreamCOMP.Dispose();
                            File.Delete(FileTempComp);
                            FileStreamCOMP = null;

                            // Second receive phase: the server must confirm the upload with code
                            // 300. Only then are the sent movements deleted locally.
                            Rileggi = true;
                            TCPStep = 0;
                            while (true)
                            {
                                if (TCPStep == 2)
                                {
                                    break;
                                }
                                Rileggi = false;
                                if ((TCPReceive_ByteContain >= 4) && (TCPStep == 0))
                                {
                                    TCPReceive_Count = BitConverter.ToInt32(TCPReceive_Byte, 0);

                                    if ((TCPStep == 0) && (TCPReceive_Count == 300))
                                    {
                                        TCPStep = 2;
                                        // Local movements are removed only after the 300 reply. If
                                        // the connection drops before it, they stay and are sent
                                        // again by the next sync.
                                        App.Database.CancellaInviatiMovimentiTable();
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            var sInvioOK = "Invio OK...";
                                            sInvioOK = Supporto.Traduzione(TipoLayout, sInvioOK);
                                            Main_Sincronizza_Button.Text = sInvioOK;
                                        });
                                    }
                                    else
                                    {
                                        if (TCPReceive_Count == 100)
                                        {
                                            TCPReceive_ByteReadToSocket = 0;
                                            sMSG = "Autenticazione pacchetto fallita";
                                            sMSG = Supporto.Traduzione(TipoLayout, sMSG);
                                            throw new InvalidOperationException(sMSG);
                                        }
                                        var sELS = "Errore lato SERVER";
                                        sELS = Supporto.Traduzione(TipoLayout, sELS);
                                        if (TCPReceive_Count == 199)
                                        {
                                            string EccezioneServer = Codepage1252.GetString(TCPReceive_Byte, 4, 8000).Trim();
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await DisplayAlert(sELS, EccezioneServer, "OK");
                                            });
                                            TCPReceive_ByteReadToSocket = 0;
                                            throw new InvalidOperationException(sELS);
                                        }
                                        TCPReceive_ByteReadToSocket = 0;
                                        sMSG = "Ultimo pacchetto errato";
                                        sMSG = Supporto.Traduzione(TipoLayout, sMSG);
                                        throw new InvalidOperationException(sMSG);
                                    }
                                    Array.Copy(TCPReceive_Byte, 4, TCPReceive_Byte, 0, TCPReceive_Byte.Length - 4);
                                    TCPReceive_ByteContain = TCPReceive_ByteContain - 4;
                                    Rileggi = true;
                                }
                                if (TCPStep != 2)
                                {
                                    if (Rileggi == true) { continue; }
                                    TCPReceive_ByteReadToSocket = NetwkStream.Read(TCPReceive_Byte, TCPReceive_ByteContain, TCPReceive_Size - TCPReceive_ByteContain);
                                    TCPReceive_ByteContain = TCPReceive_ByteContain + TCPReceive_ByteReadToSocket;
                                    if ((TCPReceive_ByteContain > 0) && (TCPReceive_ByteReadToSocket > 0)) { continue; }
                                }
                                break;
                            }
                            // Zero here means the link dropped after the upload but before the 300
                            // reply. The warning tells the user the server may receive the same
                            // movements twice.
                            if (TCPReceive_ByteReadToSocket == 0)
                            {
                                sMSG = "Connessione Caduta - ATTENZIONE potrebbero duplicarsi i dati al prossimo invio!";
                                sMSG = Supporto.Traduzione(TipoLayout, sMSG);
                                throw new InvalidOperationException(sMSG);
                            }

                            // Third phase: downloading the reply. Codes 99 and 98 are status pings
                            // of 4 bytes. Code 1 (12 bytes) starts the file and code 2 frames
                            // (1000 bytes) carry data. Code 3 (12 bytes) ends the file and
                            // triggers decompression and the database writes.
                            Rileggi = true;
                            TCPStep = 0;
                            while (true)
                            {
                                if (TCPStep == 2)
                                {
                                    break;
                                }
                                Rileggi = false;
                                if ((TCPReceive_ByteContain >= 4) && (TCPStep == 0))
                                {
                                    TCPReceive_Count = BitConverter.ToInt32(TCPReceive_Byte, 0);
                                    // Code 99 only cycles the button text between one, two and
                                    // three dots (see KeepAlive), consumes 4 bytes and goes back
                                    // to parsing.
                                    if ((TCPStep == 0) && (TCPReceive_Count == 99))
                                    {
                                        KeepAlive = KeepAlive + 1;
                                        if ((KeepAlive % 3) == 0)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Elaborazione Mexal.";
                                            });
                                        }
                                        else if ((KeepAlive % 3) == 1)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Elaborazione Mexal..";
                                            });
                                        }
                                        else if ((KeepAlive % 3) == 2)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Elaborazione Mexal...";
                                            });
                                        }

                                        Array.Copy(TCPReceive_Byte, 4, TCPReceive_Byte, 0, TCPReceive_Byte.Length - 4);
                                        TCPReceive_ByteContain = TCPReceive_ByteContain - 4;
                                        Rileggi = true;
                                        continue;
                                    }
                                    // Code 98 sets a "compressing data" status and consumes 4
                                    // bytes. Neither ping changes TCPStep.
                                    if ((TCPStep == 0) && (TCPReceive_Count == 98))
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Main_Sincronizza_Button.Text = "Compressione dati...";
                                        });

                                        Array.Copy(TCPReceive_Byte, 4, TCPReceive_Byte, 0, TCPReceive_Byte.Length - 4);
                                        TCPReceive_ByteContain = TCPReceive_ByteContain - 4;
                                        Rileggi = true;
                                        continue;
                                    }
                                }
                                // Other codes need a full 12 bytes. Code 1 gives the compressed
                                // and uncompressed sizes and recreates the .tfc file for writing.
                                // With fewer than 12 bytes, the loop reads more before judging the
                                // code.
                                if ((TCPReceive_ByteContain >= 3 * 4) && (TCPStep == 0))
                                {
                                    TCPReceive_Count = BitConverter.ToInt32(TCPReceive_Byte, 0);
                                    if ((TCPStep == 0) && (TCPReceive_Count == 1))
                                    {
                                        COMPSize = BitConverter.ToUInt32(TCPReceive_Byte, 4);
                                        DECOMPSize = BitConverter.ToUInt32(TCPReceive_Byte, 8);
                                        TCPStep = 1;
                                        FileStreamCOMP = new FileStream(FileTempComp, FileMode.Create);
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Main_Sincronizza_Button.Text = "Ricezione...";
                                        });

                                        Array.Copy(TCPReceive_Byte, 3 * 4, TCPReceive_Byte, 0, TCPReceive_Byte.Length - (3 * 4));
                                        TCPReceive_ByteContain = TCPReceive_ByteContain - (3 * 4);
                                        Rileggi = true;
                                        continue;
                                    }
                                    if (TCPReceive_Count == 100)
                                    {
                                        TCPReceive_ByteReadToSocket = 0;
                                        throw new InvalidOperationException("Autenticazione pacchetto fallita");
                                    }
                                    if (TCPReceive_Count == 199)
                                    {
                                        string EccezioneServer = Codepage1252.GetString(TCPReceive_Byte, 4, 8000).Trim();
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await DisplayAlert("Errore lato SERVER", EccezioneServer, "OK");
                                        });
                                        TCPReceive_ByteReadToSocket = 0;
                                        throw new InvalidOperationException("Errore lato SERVER!!!");
                                    }

                                    TCPReceive_ByteReadToSocket = 0;
                                    throw new InvalidOperationException("Ultimo pacchetto errato");
                                }
                                // In step 1, a 12-byte code-3 message ends the transfer. Any other
                                // code falls through to the frame check, which needs a whole
                                // 1000-byte frame.
                                if ((TCPReceive_ByteContain >= 3 * 4) && (TCPStep == 1))
                                {
                                    TCPReceive_Count = BitConverter.ToInt32(TCPReceive_Byte, 0);
                                    if ((TCPStep == 1) && (TCPReceive_Count == 3))
                                    {
                                        COMPSize = BitConverter.ToUInt32(TCPReceive_Byte, 4);
                                        DECOMPSize = BitConverter.ToUInt32(TCPReceive_Byte, 8);
                                        TCPStep = 2;
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Main_Sincronizza_Button.Text = "Decompressione dati...";
                                        });

                                        FileStreamCOMP.Close();
                                        FileStreamCOMP.Dispose();
                                        FileStreamCOMP = new FileStream(FileTempComp, FileMode.Open);
                                        // The declared compressed size must equal the bytes
                                        // written. Otherwise the exchange aborts before any
                                        // decompression or database change.
                                        if (COMPSize != FileStreamCOMP.Length)
                                        {
                                            throw new InvalidOperationException("Errore ricezione stream compresso : COMPSize != FileStreamCOMP.Length");
                                        }
                                        GZipStream gzipDECOMP = new GZipStream(FileStreamCOMP, CompressionMode.Decompress);
                                        // Deserialization goes through SoloDataSetBinder. A type
                                        // name outside its list throws, and the catch below
                                        // reports the error and sends code 199 to the server.
                                        var DataSet = (DataSet)bf.Deserialize(gzipDECOMP);
                                        gzipDECOMP.Close();
                                        gzipDECOMP.Dispose();
                                        FileStreamCOMP.Close();
                                        FileStreamCOMP.Dispose();
                                        File.Delete(FileTempComp);
                                        FileStreamCOMP = null;

                                        // Master tables are rewritten only in a full sync
                                        // (SyncVeloce 0), and only when the article table has
                                        // rows. A send-only exchange, or an empty article table,
                                        // keeps all local master data.
                                        if ((SyncVeloce == 0) && (DataSet.Tables["Articoli"].Rows.Count > 0))
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Scrivo Articoli...";
                                            });

                                            // Each table is written inside its own
                                            // IniziaTransazione/ChiudiTransazione pair. A table is
                                            // emptied only when the download has rows for it, so
                                            // an empty incoming table leaves the local one as is,
                                            // with Lotti as the exception.
                                            App.Database.IniziaTransazione();
                                            if (DataSet.Tables["Articoli"].Rows.Count > 0)
                                            {
                                                App.Database.SvuotaArticoliTable();
                                            }
                                            for (int i = 0; i < DataSet.Tables["Articoli"].Rows.Count; i++)
                                            {
                                                App.Database.InsertArticoliTable(DataSet.Tables["Articoli"].Rows[i]["Codice"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Alias"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Descrizione"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Prezzo"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Costo"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Ubicazione"].ToString(),
                                                                                 (bool)DataSet.Tables["Articoli"].Rows[i]["ConLotto"],
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Giacenza"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Extra1"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Extra2"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Extra3"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Extra4"].ToString(),
                                                                                 DataSet.Tables["Articoli"].Rows[i]["Extra5"].ToString()
                                                );
                                                var Count = DataSet.Tables["Articoli"].Rows.Count;
                                                // The label is refreshed every 987 rows, at rows 0,
                                                // 987, 1974 and so on, so a 2000-row table updates
                                                // it three times.
                                                if (i % 987 == 0)
                                                {
                                                    { Device.BeginInvokeOnMainThread(() => { Main_Sincronizza_Button.Text = string.Format("Scrivo Articoli... [{0}/{1}]", i, Count); }); }
                                                }
                                            }
                                            App.Database.ChiudiTransazione();
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Scrivo Lotti...";
                                            });
                                            App.Database.IniziaTransazione();
                                            // Lotti is emptied whenever the master tables are
                                            // rewritten, even when the download has no lot rows.
                                            App.Database.SvuotaLottiTable();
                                            for (int i = 0; i < DataSet.Tables["Lotti"].Rows.Count; i++)
                                            {
                                                App.Database.InsertLottiTable(DataSet.Tables["Lotti"].Rows[i]["CodiceLotto"].ToString(),
                                                                               DataSet.Tables["Lotti"].Rows[i]["CodiceArticolo"].ToString(),
                                                                               DataSet.Tables["Lotti"].Rows[i]["DataScadenza"].ToString(),
                                                                               DataSet.Tables["Lotti"].Rows[i]["Giacenza"].ToString(),
                                                                               DataSet.Tables["Lotti"].Rows[i]["Extra1"].ToString(),
                                                                               DataSet.Tables["Lotti"].Rows[i]["Extra2"].ToString(),
                                                                               DataSet.Tables["Lotti"].Rows[i]["Extra3"].ToString(),
                                                                               DataSet.Tables["Lotti"].Rows[i]["Extra4"].ToString(),
                                                                               DataSet.Tables["Lotti"].Rows[i]["Extra5"].ToString()
                                                );
                                                var Count = DataSet.Tables["Lotti"].Rows.Count;
                                                if (i % 987 == 0)
                                                {
                                                    { Device.BeginInvokeOnMainThread(() => { Main_Sincronizza_Button.Text = string.Format("Scrivo Lotti... [{0}/{1}]", i, Count); }); }
                                                }
                                            }
                                            App.Database.ChiudiTransazione();
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Scrivo Anagrafiche...";
                                            });
                                            App.Database.IniziaTransazione();
                                            if (DataSet.Tables["Anagrafiche"].Rows.Count > 0)
                                            {
                                                App.Database.SvuotaAnagraficheTable();
                                            }
                                            for (int i = 0; i < DataSet.Tables["Anagrafiche"].Rows.Count; i++)
                                            {
                                                App.Database.InsertAnagraficheTable(DataSet.Tables["Anagrafiche"].Rows[i]["CodiceMexal"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Descrizione"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Listino"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Sconto"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Tipo"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Extra1"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Extra2"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Extra3"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Extra4"].ToString(),
                                                                                    DataSet.Tables["Anagrafiche"].Rows[i]["Extra5"].ToString()
                                                );
                                                var Count = DataSet.Tables["Anagrafiche"].Rows.Count;
                                                if (i % 987 == 0)
                                                {
                                                    { Device.BeginInvokeOnMainThread(() => { Main_Sincronizza_Button.Text = string.Format("Scrivo Anagrafiche... [{0}/{1}]", i, Count); }); }
                                                }

                                            }
                                            App.Database.ChiudiTransazione();

                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Scrivo Indirizzi...";
                                            });
                                            App.Database.IniziaTransazione();
                                            // IndirizziSpedizione is optional. IndexOf returns -1
                                            // when the DataSet has no such table, and both the
                                            // emptying and the insert loop are then skipped.
                                            if (DataSet.Tables.IndexOf("IndirizziSpedizione") >= 0 && DataSet.Tables["IndirizziSpedizione"].Rows.Count > 0)
                                            {
                                                App.Database.SvuotaIndirizziSpedizioneTable();
                                            }
                                            if (DataSet.Tables.IndexOf("IndirizziSpedizione") >= 0)
                                            {
                                                for (int i = 0; i < DataSet.Tables["IndirizziSpedizione"].Rows.Count; i++)
                                                {
                                                    App.Database.InsertIndirizziSpedizioneTable(DataSet.Tables["IndirizziSpedizione"].Rows[i]["CodiceAnagrafica"].ToString(),
                                                                                                DataSet.Tables["IndirizziSpedizione"].Rows[i]["CodiceIndirizzo"].ToString(),
                                                                                                DataSet.Tables["IndirizziSpedizione"].Rows[i]["Descrizione"].ToString(),
                                                                                                DataSet.Tables["IndirizziSpedizione"].Rows[i]["Extra1"].ToString(),
                                                                                                DataSet.Tables["IndirizziSpedizione"].Rows[i]["Extra2"].ToString(),
                                                                                                DataSet.Tables["IndirizziSpedizione"].Rows[i]["Extra3"].ToString(),
                                                                                                DataSet.Tables["IndirizziSpedizione"].Rows[i]["Extra4"].ToString(),
                                                                                                DataSet.Tables["IndirizziSpedizione"].Rows[i]["Extra5"].ToString()
                                                    );
                                                    var Count = DataSet.Tables["IndirizziSpedizione"].Rows.Count;
                                                    if (i % 987 == 0)
                                                    {
                                                        { Device.BeginInvokeOnMainThread(() => { Main_Sincronizza_Button.Text = string.Format("Scrivo IndirizziSpedizione... [{0}/{1}]", i, Count); }); }
                                                    }

                                                }
                                            }
                                            App.Database.ChiudiTransazione();
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Scrivo Magazzini...";
                                            });
                                            App.Database.IniziaTransazione();
                                            if (DataSet.Tables["Magazzini"].Rows.Count > 0)
                                            {
                                                App.Database.SvuotaMagazziniTable();
                                            }
                                            // The warehouse table is written without per-row
                                            // progress updates.
                                            int iM = 0;
                                            for (iM = 0; iM < DataSet.Tables["Magazzini"].Rows.Count; iM++)
                                            {
                                                App.Database.InsertMagazziniTable(DataSet.Tables["Magazzini"].Rows[iM]["Codice"].ToString(),
                                                                              DataSet.Tables["Magazzini"].Rows[iM]["Descrizione"].ToString(),
                                                                              DataSet.Tables["Magazzini"].Rows[iM]["Extra1"].ToString(),
                                                                              DataSet.Tables["Magazzini"].Rows[iM]["Extra2"].ToString(),
                                                                              DataSet.Tables["Magazzini"].Rows[iM]["Extra3"].ToString(),
                                                                              DataSet.Tables["Magazzini"].Rows[iM]["Extra4"].ToString(),
                                                                              DataSet.Tables["Magazzini"].Rows[iM]["Extra5"].ToString()
                                                );
                                            }
                                            App.Database.ChiudiTransazione();

                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Scrivo Utenti...";
                                            });
                                            App.Database.IniziaTransazione();
                                            // The user list is replaced here, but
                                            // AutenticazioneUtenti was computed in the constructor
                                            // and does not change during this page's lifetime.
                                            if (DataSet.Tables["Utenti"].Rows.Count > 0)
                                            {
                                                App.Database.SvuotaUtentiTable();
                                            }
                                            for (int i = 0; i < DataSet.Tables["Utenti"].Rows.Count; i++)
                                            {
                                                App.Database.InsertUtentiTable(DataSet.Tables["Utenti"].Rows[i]["Utente"].ToString(),
                                                                               DataSet.Tables["Utenti"].Rows[i]["Password"].ToString(),
                                                                               DataSet.Tables["Utenti"].Rows[i]["Extra1"].ToString(),
                                                                               DataSet.Tables["Utenti"].Rows[i]["Extra2"].ToString(),
                                                                               DataSet.Tables["Utenti"].Rows[i]["Extra3"].ToString(),
                                                                               DataSet.Tables["Utenti"].Rows[i]["Extra4"].ToString(),
                                                                               DataSet.Tables["Utenti"].Rows[i]["Extra5"].ToString()
                                                );
                                            }
                                            App.Database.ChiudiTransazione();
                                        }
                                        // The server's message is taken from the first Feedback
                                        // row, or stays empty when that table has no rows. Its
                                        // text is shown to the user at the end.
                                        if (DataSet.Tables["Feedback"].Rows.Count > 0)
                                        {
                                            Feedback = (string)DataSet.Tables["Feedback"].Rows[0]["Feedback"];
                                        }
                                        // When the feedback contains the execution-error marker
                                        // text, the local order data is left untouched. Otherwise
                                        // the movements table is emptied and refilled from the
                                        // Ordini table.
                                        if (Feedback.Contains("Errore Esecuzione Sprix") == false)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = "Scrivo Ordini...";
                                            });
                                            App.Database.IniziaTransazione();
                                            App.Database.SvuotaMovimentiTable();
                                            for (int i = 0; i < DataSet.Tables["Ordini"].Rows.Count; i++)
                                            {
                                                string QuantitaAppo = DataSet.Tables["Ordini"].Rows[i]["Quantita"].ToString();
                                                string QDCAppo = DataSet.Tables["Ordini"].Rows[i]["QuantitaDelCollo"].ToString();
                                                // With colli-quantity management off, a package
                                                // quantity above 1 is folded into the quantity.
                                                // Example: QuantitaDelCollo "6" and Quantita "4"
                                                // store quantity "24" and an empty package quantity.
                                                // A non-integer or non-positive value leaves both as
                                                // received.
                                                if (!GestioneColliQuantita)
                                                {
                                                    int QDC = 0;
                                                    int.TryParse(QDCAppo, out QDC);
                                                    if (QDC > 1)
                                                    {
                                                        int Q = 0;
                                                        int.TryParse(QuantitaAppo, out Q);
                                                        if (Q > 0)
                                                        {
                                                            QDCAppo = "";
                                                            QuantitaAppo = (QDC * Q).ToString();
                                                        }
                                                    }
                                                }
                                                App.Database.InsertOrdiniTable(DataSet.Tables["Ordini"].Rows[i]["NumeroOrdine"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["CodiceArticolo"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Barcode"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Descrizione"].ToString(),
                                                                               QuantitaAppo,
                                                                               QDCAppo,
                                                                               DataSet.Tables["Ordini"].Rows[i]["NumeroDelCollo"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["CodiceMagazzino"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["CodiceCliente"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Data"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Nota"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Ubicazione"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["SiglaDoc"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Extra1"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Extra2"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Extra3"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Extra4"].ToString(),
                                                                               DataSet.Tables["Ordini"].Rows[i]["Extra5"].ToString()
                                                );
                                                var Count = DataSet.Tables["Ordini"].Rows.Count;
                                                if (i % 987 == 0)
                                                {
                                                    { Device.BeginInvokeOnMainThread(() => { Main_Sincronizza_Button.Text = string.Format("Scrivo Ordini... [{0}/{1}]", i, Count); }); }
                                                }
                                            }
                                            App.Database.ChiudiTransazione();
                                        }
                                        DataSet.Clear();
                                        DataSet.Dispose();
                                        DataSet = null;
                                        try
                                        {
                                            // Code 300 tells the server the download was applied.
                                            // A write failure is ignored, because the local tables
                                            // are already updated.
                                            BitConverter.GetBytes((int)300).CopyTo(TCPSend_Max_BUFF1K_Byte, 0);
                                            NetwkStream.Write(TCPSend_Max_BUFF1K_Byte, 0, 4);
                                            NetwkStream.Flush();
                                        }
                                        catch { }
                                        // The 12-byte trailer is consumed. TCPStep is now 2, so
                                        // the loop top breaks on the next pass.
                                        Array.Copy(TCPReceive_Byte, 3 * 4, TCPReceive_Byte, 0, TCPReceive_Byte.Length - (3 * 4));
                                        TCPReceive_ByteContain = TCPReceive_ByteContain - (3 * 4);
                                        Rileggi = true;
                                        continue;
                                    }
                                }
                                // A type-2 frame is handled only when all 1000 bytes are in the
                                // buffer. Its length field at offset 4 says how many of the bytes
                                // from offset 8 belong to the compressed file.
                                if ((TCPReceive_ByteContain >= TCPSend_Max_BUFF1K_Size) && (TCPStep == 1))
                                {
                                    TCPReceive_Count = BitConverter.ToInt32(TCPReceive_Byte, 0);
                                    uint COMPSize_AX = BitConverter.ToUInt32(TCPReceive_Byte, 4);
                                    if ((TCPStep == 1) && (TCPReceive_Count == 2))
                                    {
                                        TCPStep = 1;
                                        FileStreamCOMP.Write(TCPReceive_Byte, 8, (int)COMPSize_AX);
                                        // Example: after 992 bytes, 992 / 1987 = 0, so there is no
                                        // update. After 2976 bytes the step is 1, and the label
                                        // shows 2 KB of the total (integer division by 1024).
                                        if (((uint)(FileStreamCOMP.Length / 1987)) > LastReceivedShowed)
                                        {
                                            LastReceivedShowed = (uint)(FileStreamCOMP.Length / 1987);
                                            var Length = FileStreamCOMP.Length;
                                            var Size = COMPSize;
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Main_Sincronizza_Button.Text = string.Format("Ricezione... [{0}KB/{1}KB]", Length / 1024, Size / 1024);
                                            });
                                        }
                                        // Each frame is consumed as exactly 1000 bytes, whatever
                                        // its payload length, matching the fixed frame size the
                                        // sender uses.
                                        Array.Copy(TCPReceive_Byte, TCPSend_Max_BUFF1K_Size, TCPReceive_Byte, 0, TCPReceive_Byte.Length - TCPSend_Max_BUFF1K_Size);
                                        TCPReceive_ByteContain = TCPReceive_ByteContain - TCPSend_Max_BUFF1K_Size;
                                        Rileggi = true;
                                        continue;
                                    }
                                }
                                if (TCPStep != 2)
                                {
                                    if (Rileggi == true) { continue; }
                                    TCPReceive_ByteReadToSocket = NetwkStream.Read(TCPReceive_Byte, TCPReceive_ByteContain, TCPReceive_Size - TCPReceive_ByteContain);
                                    TCPReceive_ByteContain = TCPReceive_ByteContain + TCPReceive_ByteReadToSocket;
                                    if ((TCPReceive_ByteContain > 0) && (TCPReceive_ByteReadToSocket > 0)) { continue; }
                                }
                                break;
                            }
                            // A completed download ends with the last read count positive. Zero
                            // means the socket closed before the code-3 trailer was handled.
                            if (TCPReceive_ByteReadToSocket == 0)
                            {
                                var sConnessCaduta = "Connessione Caduta";
                                sConnessCaduta = Supporto.Traduzione(TipoLayout, sConnessCaduta);
                                throw new InvalidOperationException(sConnessCaduta);
                            }

                            // Server feedback always produces an alert with the sound. Without
                            // feedback, the completion alert appears only for syncs not started by
                            // the order or list loop.
                            if (Feedback.Trim() != "")
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    var player = CrossSimpleAudioPlayer.Current;
                                    player.Load("Alert.mp3");
                                    player.Play();
                                    await DisplayAlert("Messaggio Mexal", Feedback, "OK");
                                });
                            }
                            else if (DaOrdine == false)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    var player = CrossSimpleAudioPlayer.Current;
                                    player.Load("Alert.mp3");
                                    player.Play();
                                    var sSinc = "Sincronizzazione";
                                    var sSincMessage = "Sincronizzazione completa";
                                    if (TipoLayout == "IRDENG")
                                    {
                                        sSinc = Supporto.Traduzione(TipoLayout, sSinc);
                                        sSincMessage = Supporto.Traduzione(TipoLayout, sSincMessage);
                                    }
                                    // For the JALLAVEL layout the completion alert is preceded by
                                    // two checks. One warns when aliases with package quantities
                                    // exist while the feature is off. The other refreshes the
                                    // unit-of-measure table through the REST calls, showing their
                                    // error message if they throw.
                                    if (TipoLayout == "JALLAVEL")
                                    {
                                        int QuantiAliasConColliQuantita = -1;
                                        bool BoolGestioneColliQuantita = false;
                                        BoolGestioneColliQuantita = Configurazione[0].GestioneColliQuantita;
                                        List<Alias_Con_ColliQUantita> lst = App.Database.GetCountAlias_con_ColliQUantita();
                                        try
                                        {
                                            // QuantiAliasConColliQuantita stays -1 when the query
                                            // returns no rows, because the index throws and the
                                            // exception is swallowed. The warning then does not
                                            // appear.
                                            QuantiAliasConColliQuantita = lst[0].Quanti;
                                        }
                                        catch (Exception)
                                        { }
                                        if ((QuantiAliasConColliQuantita > 0) && (!BoolGestioneColliQuantita))
                                        {
                                            var sAttenzione = "Attenzione!";
                                            var sAttenzioneMessage = "Gestione Colli Quantità disabilitata ma presenti alias con Colli x Quantità";
                                            await DisplayAlert(sAttenzione, sAttenzioneMessage, "OK");
                                        }
                                        try
                                        {
                                            // Both REST calls run synchronously inside this
                                            // UI-thread callback, after the sync thread has
                                            // finished its database writes.
                                            var tokenAPI = GetTokenAPI();
                                            var risultato = GetUDM(tokenAPI);
                                        }
                                        catch (Exception ex)
                                        {
                                            var sAttenzione = "Attenzione!";
                                            var sAttenzioneMessage = "Errore API (" + ex.Message + ")";
                                            await DisplayAlert(sAttenzione, sAttenzioneMessage, "OK");
                                        }
                                    }
                                    await DisplayAlert(sSinc, sSincMessage, "OK");
                                });
                            }
                        }
                        catch (Exception Ex)
                        {
                            // Error path for the exchange: the sound and alert are queued first.
                            // Then each step runs in its own empty catch: temporary files closed
                            // and deleted, the open database transaction closed, and a 199 packet
                            // sent so the server also learns the client failed.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var player = CrossSimpleAudioPlayer.Current;
                                player.Load("Alert.mp3");
                                player.Play();
                                var sErr = "Errore";
                                sErr = Supporto.Traduzione(TipoLayout, sErr);
                                await DisplayAlert(sErr, Ex.Message.ToString(), "OK");
                            });
                            try
                            {
                                if (FileStreamDATI != null)
                                {
                                    FileStreamDATI.Close();
                                    File.Delete(FileTempDati);
                                }
                            }
                            catch { }
                            try
                            {
                                if (FileStreamCOMP != null)
                                {
                                    FileStreamCOMP.Close();
                                    File.Delete(FileTempComp);
                                }
                            }
                            catch { }
                            try
                            {
                                App.Database.ChiudiTransazione();
                            }
                            catch { }
                            try
                            {
                                // Error packet: int 199 and the exception text padded to 8000
                                // Windows-1252 bytes, mirroring the layout the client reads from
                                // the server.
                                BitConverter.GetBytes((int)199).CopyTo(TCPSend_Max_BUFF1K_Byte, 0);
                                Codepage1252.GetBytes(Ex.ToString().PadRight(8000)).CopyTo(TCPSend_Max_BUFF1K_Byte, 4);
                                NetwkStream.Write(TCPSend_Max_BUFF1K_Byte, 0, 4 + 8000);
                            }
                            catch { }
                        }
                        // The stream and the client are closed after both the success and the
                        // error path. Each close has its own catch, so one failure does not skip
                        // the other.
                        try
                        {
                            NetwkStream.Close(); NetwkStream.Dispose();
                        }
                        catch { }
                        try
                        {
                            tcpClient.Close();
                        }
                        catch { }




                    }
                    catch (Exception Ex)
                    {
                        // Catches errors from code outside the inner try, such as reading
                        // movements or configuration, or getting the encoding, before any
                        // connection exists.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var player = CrossSimpleAudioPlayer.Current;
                            player.Load("Alert.mp3");
                            player.Play();
                            var sErr = "Errore";
                            sErr = Supporto.Traduzione(TipoLayout, sErr);
                            await DisplayAlert(sErr, Ex.ToString(), "OK");
                        });

                    }
                    // Final steps, reached after success or failure. The UI restore is queued
                    // before InvioTerminato is set, so a waiting order or list loop resumes only
                    // once the buttons are being re-enabled.
                    SyncVeloce = 0;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Main_Sincronizza_Button.Text = ORG_Main_Sincronizza_Button_Text;
                        Main_Sincronizza_Button.IsEnabled = true;
                        Main_InvioDati_Button.IsEnabled = true;
                        Main_EmissioneDocumenti_Button.IsEnabled = true;
                        Main_EvasioneOrdini_Button.IsEnabled = true;
                        Main_ListaOrdini_Button.IsEnabled = true;
                        Main_VisionePrezzi_Button.IsEnabled = true;
                        Main_AlimentaArticoli_Button.IsEnabled = true;
                        Main_Configurazione_Button.IsEnabled = true;

                    });
                    InvioTerminato = true;
                });

                if (Thread1 != null)
                {
                    Thread1.Start();
                }
            }
        }

        /// <summary>
        /// Downloads the unit-of-measure list with a bearer token and replaces the local table with
        /// it. The local table is cleared before the inserts, and the method returns an empty
        /// string. Exceptions propagate to the caller's catch, which shows them as an API error.
        /// </summary>
        private string GetUDM(string tokenAPI)
        {
            var client = new RestClient(new RestClientOptions("http://udm-api.example") { MaxTimeout = -1 });
            var request = new RestRequest("/api/v2/Utils/Explore/?myParam=udmmd", Method.Get);
            request.AddHeader("Authorization", "Bearer " + tokenAPI);
            RestResponse response = client.Execute(request);

            Console.WriteLine(response.Content);

            // The response body is parsed as a JSON array of UDM objects, and each item is written
            // with InsertUdmTable in the order received.
            List<UDM> LUDM = JsonConvert.DeserializeObject<List<UDM>>(response.Content);
            App.Database.PulisciUdmTable();
            foreach(var Rec in LUDM)
            {
                App.Database.InsertUdmTable(Rec);
            }
            return "";
        }

        /// <summary>
        /// Posts a JSON body with the API credentials to the authentication endpoint. It then
        /// returns the token field of the deserialized AuthResponse, which GetUDM uses as its
        /// bearer token.
        /// </summary>
        private string GetTokenAPI()
        {
            var configurazioneTableList = App.Database.GetConfigurazioneTable();
            string Indirizzo0 = "";
            if (configurazioneTableList.Count > 0)
            {
                Indirizzo0 = configurazioneTableList[0].Indirizzo;
            }
            var client = new RestClient(new RestClientOptions("http://udm-api.example") { MaxTimeout = -1 });
            var request = new RestRequest("/api/apiusers/authenticate", Method.Post);
            request.AddHeader("Content-Type", "application/json");
            var body = @"{
	""username"": ""API_USERNAME"",
	""password"": ""API_PASSWORD""
}";
            request.AddStringBody(body, DataFormat.Json);
            RestResponse response = client.Execute(request);

            var authResponse = JsonConvert.DeserializeObject<AuthResponse>(response.Content);
            string token = authResponse.token;
            return token;
        }

        /// <summary>
        /// Connect with a time limit: the blocking TcpClient constructor runs on a background
        /// thread, and the caller waits at most the given milliseconds. The result is a connected
        /// client, the connection error rethrown, or a TimeoutException.
        /// </summary>
        public class TcpClientWithTimeout
        {
            protected string _hostname;
            protected int _port;
            protected int _timeout_milliseconds;

            protected TcpClient connection;
            protected bool connected;
            protected Exception exception;

            public TcpClientWithTimeout(string hostname, int port, int timeout_milliseconds)
            {
                _hostname = hostname;
                _port = port;
                _timeout_milliseconds = timeout_milliseconds;
            }
            public TcpClient Connect()
            {
                // kickoff the connection attempt, capturing any exceptions that occur
                connected = false;
                // The error from any earlier attempt is cleared, so Connect can be called again
                // without rethrowing an old exception.
                exception = null;
                // As a background thread, a connect attempt still hanging after the timeout does
                // not keep the process alive.
                var thread = new Thread(BeginConnect) { IsBackground = true };
                thread.Start();

                // now wait until either the connection attempt succeeds or our timeout is reached
                thread.Join(_timeout_milliseconds);
                if (connected)
                {
                    return connection;
                }

                // After Join, connected wins; otherwise a captured error is rethrown. When the
                // attempt is still running, neither is set and a timeout naming host and port is
                // thrown.
                if (exception != null)
                {
                    throw exception;
                }
                else
                {
                    throw new TimeoutException(string.Format("TcpClient connection to {0}:{1} timed out", _hostname, _port));
                }
            }
            /// <summary>
            /// The TcpClient(host, port) constructor connects before returning, so connected
            /// becomes true only after a completed connection. Any failure is stored for Connect to
            /// rethrow.
            /// </summary>
            protected void BeginConnect()
            {
                try
                {
                    connection = new TcpClient(_hostname, _port);
                    connected = true;
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }
        }

        // The sync server answers with a DataSet: only the types that a DataSet carries (in the Xml
        // or the Binary remoting format) are read from the stream, any other type is refused.
        public class SoloDataSetBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Allowed types are matched by full name only. DataTable is absent because the client
            /// only serializes tables and reads back whole DataSet objects.
            /// </summary>
            static readonly Type[] TipiAmmessi = { typeof(DataSet), typeof(SerializationFormat), typeof(SchemaSerializationMode), typeof(Version),
                                                   typeof(PropertyCollection), typeof(System.Collections.ArrayList), typeof(System.Collections.BitArray), typeof(System.Collections.Hashtable) };

            /// <summary>
            /// The assembly name from the stream is ignored, and the first allowed type whose
            /// FullName equals typeName is returned. Any other name throws SerializationException,
            /// which stops the whole deserialization.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type Tipo in TipiAmmessi)
                {
                    if (Tipo.FullName == typeName)
                    {
                        return Tipo;
                    }
                }
                throw new System.Runtime.Serialization.SerializationException("Tipo non ammesso nei dati ricevuti: " + typeName);
            }
        }

    }
}
