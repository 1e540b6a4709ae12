/*
 * Runs as a hidden Windows Forms companion that takes print data from standard input when no port
 * is given, or from local TCP connections otherwise, and routes it either to Crystal Reports or
 * straight to a printer. lireFluxEntree fills the shared buffer in blocks of up to 16384
 * characters. rediriger strips escape sequences and cuts the text into segments that each start
 * with "@@IVCR". redirigerVersCrystalReports parses a segment's markers into fields, then calls
 * Exporter, ExecuterInstructionsSQL and ImprimerDocuments, which read those fields, before
 * previewing or printing. Data with no marker in its first block goes raw to the printer through
 * winspool. The loaded report is kept between segments and reloaded only when its file or
 * connection markers change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Data.OleDb;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using CALRITRA.Compagnons.Partagees;
using CALRITRA.Utilities;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports;
using CrystalDecisions.CrystalReports.Engine;

namespace CALRITRA.Compagnons.ImpressionsVersCR
{
    public class Compagnon : Form
    {
        /// <summary>
        /// Each value becomes the text that DefinirModeSortie writes into a report parameter named
        /// "IVCR", so a report can adapt its layout to where it is going.
        /// </summary>
        public enum IVCRModeSortie
        {
            Imprimante = 1,
            Ecran = 2,
            Fichier = 3
        }

        public const string TexteVersionEvaluation = "les fonctions d'impression et d'exportation sont interdites.";

        private static Regex rgxMarqueurEtat = new Regex("\\@\\@Etat\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurParametre = new Regex("\\@\\@Parametre\\(([^),]+),([^)\\r]*)[)\\r]", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
        private static Regex rgxMarqueurServeur = new Regex("\\@\\@Serveur\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurBase = new Regex("\\@\\@Base\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurUtilisateur = new Regex("\\@\\@Utilisateur\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurMotPasse = new Regex("\\@\\@MotPasse\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurCopies = new Regex("\\@\\@Copies\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurPageDe = new Regex("\\@\\@PageDe\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurPageA = new Regex("\\@\\@PageA\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurSourcePapier = new Regex("\\@\\@SourcePapier\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurTaillePapier = new Regex("\\@\\@TaillePapier\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// This marker takes no argument; its mere presence turns on duplex printing.
        /// </summary>
        private static Regex rgxMarqueurRectoVerso = new Regex("\\@\\@RectoVerso", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurApercu = new Regex("\\@\\@Apercu\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurChoixImprimante = new Regex("\\@\\@ChoixImprimante", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurExporter = new Regex("\\@\\@Exporter\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Group 1, the OLE DB connection string, cannot contain a comma, while group 2, the SQL
        /// text, may contain commas but not ')'. With RightToLeft, the statements are executed from
        /// the last one in the text to the first.
        /// </summary>
        private static Regex rgxMarqueurInstructionSQL = new Regex("\\@\\@InstructionSQL\\(([^,]+),([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
        private static Regex rgxMarqueurImprimerDocument = new Regex("\\@\\@ImprimerDocument\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex rgxMarqueurImprimante = new Regex("\\@\\@Imprimante\\(([^)]+)\\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches a "password=" or "pwd=" setting up to the next separator, so masquerMotsPasse
        /// can hide connection string passwords before they reach a log.
        /// </summary>
        private static Regex rgxMotPasseConnexion = new Regex("(password|pwd)\\s*=[^;,)\\r\\n]*", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// This is the size in characters of the shared buffer and the largest block one call to
        /// lireFluxEntree can return.
        /// </summary>
        private const int TailleBuffer = 16384;
        private const int SW_HIDE = 0;
        private const int FORMAT_MESSAGE_IGNORE_INSERTS = 512;
        private const int FORMAT_MESSAGE_FROM_SYSTEM = 4096;

        private IContainer components;
        private NotifyIcon iconeNotification;
        private Janus.Windows.UI.CommandBars.UICommandManager uicmControleur;
        private Janus.Windows.UI.CommandBars.UIRebar BottomRebar1;
        private Janus.Windows.UI.CommandBars.UIRebar LeftRebar1;
        private Janus.Windows.UI.CommandBars.UIRebar RightRebar1;
        private Janus.Windows.UI.CommandBars.UIRebar TopRebar1;
        private Janus.Windows.UI.CommandBars.UIContextMenu uicmCompagnon;
        /// <summary>
        /// Stays 0 unless a valid "-p" argument is given; 0 selects console input in Compagnon_Load
        /// and in lireFluxEntree.
        /// </summary>
        private int portTCP;
        /// <summary>
        /// Set by "-i"; when present, NomImprimante returns it instead of the system default
        /// printer.
        /// </summary>
        private string nomImprimanteParametre;
        /// <summary>
        /// Set by "-s"; every error path then writes to the event log instead of showing a message
        /// box.
        /// </summary>
        private bool modeSilencieux;
        /// <summary>
        /// Makes Compagnon_Activated hide the form and check the licence only once.
        /// </summary>
        private bool premiereFois = true;
        /// <summary>
        /// Holds a TextReader in console mode or the current Socket in TCP mode; lireFluxEntree
        /// casts it according to portTCP, so the two must stay consistent.
        /// </summary>
        private object fluxEntree;
        private char[] buffer = new char[TailleBuffer];
        /// <summary>
        /// Number of valid characters in buffer after the last read; 0 means the stream has ended
        /// and stops every reading loop.
        /// </summary>
        private int occupationBuffer;
        private Thread processusEcoute;
        /// <summary>
        /// Set by the Quitter command so the listening loop ends and the exception caused by
        /// stopping the listener is not reported.
        /// </summary>
        private bool finProcessusEcoute;
        private TcpListener serveurTCP;
        /// <summary>
        /// Reset and set for each segment by redirigerVersCrystalReports; a value of null means no
        /// export was requested or the extension was not recognised.
        /// </summary>
        private string fichierExportation;
        private ExportFormatType exportationType;
        /// <summary>
        /// These two collections are filled per segment and consumed by ExecuterInstructionsSQL and
        /// ImprimerDocuments.
        /// </summary>
        private MatchCollection instructionsSQL;
        private MatchCollection documentsAImprimer;
        /// <summary>
        /// Report kept loaded between segments to avoid reloading the same file; set to null after
        /// a failure so the next segment reloads it.
        /// </summary>
        private ReportDocument etatCR;
        private Patienter frmPatienter = new Patienter();

        /// <summary>
        /// Layout expected by StartDocPrinter at level 1, with ANSI strings to match the "A" entry
        /// points declared below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DOC_INFO_1
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDatatype;
        }

        /// <summary>
        /// Connection values used for the current etatCR; a change in any of them forces a reload
        /// and a new logon.
        /// </summary>
        private string dernierServeur = "";
        private string derniereBaseDonnees = "";
        private string dernierUtilisateur = "";
        private string dernierMotPasse = "";

        /// <summary>
        /// ShellExecute returns a value greater than 32 on success and an error code otherwise,
        /// which ImprimerDocuments tests.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ShellExecuteA")]
        private static extern int ShellExecute(int hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string pPrinterName, out int phPrinter, int pDefault);

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter")]
        private static extern bool ClosePrinter(int hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true)]
        private static extern bool StartDocPrinter(int hPrinter, int Level, [MarshalAs(UnmanagedType.LPArray)] DOC_INFO_1[] pDocInfo);

        [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", SetLastError = true)]
        private static extern bool EndDocPrinter(int hPrinter);

        [DllImport("winspool.drv", EntryPoint = "WritePrinter", SetLastError = true)]
        private static extern bool WritePrinter(int hPrinter, char[] pBuf, int cdBuf, out int pcWritten);

        [DllImport("kernel32.dll", EntryPoint = "FormatMessageA")]
        private static extern int FormatMessage(int dwFlags, int lpSource, int dwMessageId, int dwLanguageId, StringBuilder lpBuffer, int nSize, int Arguments);

        #region Constructeurs et finaliseurs classiques non retouchables

        /// <summary>
        /// Arguments are matched by prefix, with the value glued on: "-iHP4050" sets the printer,
        /// and "-p9100" sets portTCP to 9100. An unparsable port leaves 0, which means console
        /// mode, and any argument starting with "-s" turns on silent mode.
        /// </summary>
        public Compagnon(string[] args)
        {
            InitializeComponent();

            foreach (string arg in args)
            {
                if (arg.StartsWith("-i"))
                    nomImprimanteParametre = arg.Substring(2);
                else if (arg.StartsWith("-p"))
                {
                    try
                    {
                        portTCP = int.Parse(arg.Substring(2));
                    }
                    catch { }
                }
                else if (arg.StartsWith("-s"))
                    modeSilencieux = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: the notification icon gets a context menu with "A propos de" and
        /// "Quitter", both routed to uicmControleur_CommandClick, and the form is kept out of the
        /// taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Compagnon));
            this.iconeNotification = new System.Windows.Forms.NotifyIcon(this.components);
            this.uicmControleur = new Janus.Windows.UI.CommandBars.UICommandManager(this.components);
            this.TopRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
            this.LeftRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
            this.RightRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
            this.BottomRebar1 = new Janus.Windows.UI.CommandBars.UIRebar();
            this.uicmCompagnon = new Janus.Windows.UI.CommandBars.UIContextMenu();
            Janus.Windows.UI.CommandBars.UICommand cmdQuitter = new Janus.Windows.UI.CommandBars.UICommand("Quitter");
            Janus.Windows.UI.CommandBars.UICommand cmdAProposDe = new Janus.Windows.UI.CommandBars.UICommand("AProposDe");
            Janus.Windows.UI.CommandBars.UICommand cmdCMQuitter = new Janus.Windows.UI.CommandBars.UICommand("Quitter");
            Janus.Windows.UI.CommandBars.UICommand cmdCMAProposDe = new Janus.Windows.UI.CommandBars.UICommand("AProposDe");
            Janus.Windows.UI.CommandBars.UICommand cmdCMSeparator1 = new Janus.Windows.UI.CommandBars.UICommand("Separator");
            ((System.ComponentModel.ISupportInitialize)(this.uicmControleur)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopRebar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LeftRebar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RightRebar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomRebar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uicmCompagnon)).BeginInit();
            this.SuspendLayout();
            // 
            // uicmControleur
            // 
            this.uicmControleur.SetContextMenu(this.iconeNotification, this.uicmCompagnon);
            this.iconeNotification.Icon = ((System.Drawing.Icon)(resources.GetObject("iconeNotification.Icon")));
            this.uicmControleur.BottomRebar = this.BottomRebar1;
            this.uicmControleur.Commands.AddRange(new Janus.Windows.UI.CommandBars.UICommand[] {
            cmdQuitter,
            cmdAProposDe});
            this.uicmControleur.ContainerControl = this;
            this.uicmControleur.ContextMenus.AddRange(new Janus.Windows.UI.CommandBars.UIContextMenu[] {
            this.uicmCompagnon});
            this.uicmControleur.Id = new System.Guid("95f83e3f-bd49-4176-8c77-a0f85204a5f7");
            this.uicmControleur.LeftRebar = this.LeftRebar1;
            this.uicmControleur.RightRebar = this.RightRebar1;
            this.uicmControleur.TopRebar = this.TopRebar1;
            this.uicmControleur.CommandClick += new Janus.Windows.UI.CommandBars.CommandEventHandler(this.uicmControleur_CommandClick);
            // 
            // TopRebar1
            // 
            this.TopRebar1.CommandManager = this.uicmControleur;
            this.TopRebar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopRebar1.Location = new System.Drawing.Point(0, 0);
            this.TopRebar1.Name = "TopRebar1";
            this.TopRebar1.Size = new System.Drawing.Size(118, 0);
            this.TopRebar1.TabIndex = 0;
            // 
            // LeftRebar1
            // 
            this.LeftRebar1.CommandManager = this.uicmControleur;
            this.LeftRebar1.Dock = System.Windows.Forms.DockStyle.Left;
            this.LeftRebar1.Location = new System.Drawing.Point(0, 0);
            this.LeftRebar1.Name = "LeftRebar1";
            this.LeftRebar1.Size = new System.Drawing.Size(0, 0);
            this.LeftRebar1.TabIndex = 1;
            // 
            // RightRebar1
            // 
            this.RightRebar1.CommandManager = this.uicmControleur;
            this.RightRebar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.RightRebar1.Location = new System.Drawing.Point(118, 0);
            this.RightRebar1.Name = "RightRebar1";
            this.RightRebar1.Size = new System.Drawing.Size(0, 0);
            this.RightRebar1.TabIndex = 2;
            // 
            // BottomRebar1
            // 
            this.BottomRebar1.CommandManager = this.uicmControleur;
            this.BottomRebar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomRebar1.Location = new System.Drawing.Point(0, 0);
            this.BottomRebar1.Name = "BottomRebar1";
            this.BottomRebar1.Size = new System.Drawing.Size(118, 0);
            this.BottomRebar1.TabIndex = 3;
            // 
            // cmdQuitter
            // 
            cmdQuitter.Image = ((System.Drawing.Image)(resources.GetObject("cmdQuitter.Image")));
            cmdQuitter.Key = "Quitter";
            cmdQuitter.Name = "cmdQuitter";
            cmdQuitter.Text = "Quitter";
            // 
            // cmdAProposDe
            // 
            cmdAProposDe.Image = ((System.Drawing.Image)(resources.GetObject("cmdAProposDe.Image")));
            cmdAProposDe.Key = "AProposDe";
            cmdAProposDe.Name = "cmdAProposDe";
            cmdAProposDe.Text = "A propos de";
            // 
            // uicmCompagnon
            // 
            this.uicmCompagnon.CommandManager = this.uicmControleur;
            this.uicmCompagnon.Commands.AddRange(new Janus.Windows.UI.CommandBars.UICommand[] {
            cmdCMAProposDe,
            cmdCMSeparator1,
            cmdCMQuitter});
            this.uicmCompagnon.Key = "MenuContextuel";
            // 
            // cmdCMQuitter
            // 
            cmdCMQuitter.Key = "Quitter";
            cmdCMQuitter.Name = "cmdCMQuitter";
            // 
            // cmdCMAProposDe
            // 
            cmdCMAProposDe.Key = "AProposDe";
            cmdCMAProposDe.Name = "cmdCMAProposDe";
            // 
            // cmdCMSeparator1
            // 
            cmdCMSeparator1.CommandType = Janus.Windows.UI.CommandBars.CommandType.Separator;
            cmdCMSeparator1.Key = "Separator";
            cmdCMSeparator1.Name = "cmdCMSeparator1";
            // 
            // Compagnon
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(118, 0);
            this.Controls.Add(this.LeftRebar1);
            this.Controls.Add(this.RightRebar1);
            this.Controls.Add(this.TopRebar1);
            this.Controls.Add(this.BottomRebar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Compagnon";
            this.ShowInTaskbar = false;
            this.Activated += new System.EventHandler(this.Compagnon_Activated);
            this.Load += new System.EventHandler(this.Compagnon_Load);
            ((System.ComponentModel.ISupportInitialize)(this.uicmControleur)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopRebar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LeftRebar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RightRebar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomRebar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uicmCompagnon)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The single-threaded apartment is required for the message loop and for the dialogs and
        /// report viewer opened from this thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.DoEvents();
            Application.Run(new Compagnon(args));
        }

        /// <summary>
        /// The form only hosts the tray icon, so it hides itself the first time it is shown and,
        /// for one evaluation licence type, displays a warning once.
        /// </summary>
        private void Compagnon_Activated(object sender, EventArgs e)
        {
            if (premiereFois)
            {
                this.Hide();
                premiereFois = false;
                Application.DoEvents();
                // Vérifie la licence
                if (ProductModules.Instance.GetModuleByCode("BASE").ApplicationLicensingClient.LicenseType == eLicenseType.EvaluationApiSvcVenteInterdite)
                    new VersionVenteInterdite().ShowDialog(this);
            }
        }

        /// <summary>
        /// In console mode all of standard input is processed synchronously here and the process
        /// then exits. In TCP mode, the tray icon is shown and a listener thread starts, while the
        /// UI thread stays free for the tray menu.
        /// </summary>
        private void Compagnon_Load(object sender, EventArgs e)
        {
            // Vérifie la licence
            ProductModules.Instance.CheckAll(true, false);
            // Initialisation de l'interface
            this.Text = Application.ProductName;
            if (portTCP == 0)
            {
                fluxEntree = Console.In;
                rediriger();
                // Sous Mono, Application.Exit n'arrête plus la boucle de messages quand la
                // vérification de licence l'a déjà appelé : le processus se termine ici.
                Environment.Exit(0);
            }
            else
            {
                iconeNotification.Text = Application.ProductName;
                iconeNotification.Visible = true;

                processusEcoute = new Thread(attendreConnexionTCP);
                // The listener thread opens forms and Crystal Reports dialogs, which need an STA
                // thread.
                processusEcoute.SetApartmentState(ApartmentState.STA);
                processusEcoute.Start();
            }
        }

        /// <summary>
        /// Quitter stops the listener first, which unblocks AcceptSocket, and then ends the
        /// application; errors such as a listener that never started are ignored.
        /// </summary>
        private void uicmControleur_CommandClick(object sender, Janus.Windows.UI.CommandBars.CommandEventArgs e)
        {
            switch (e.Command.Key)
            {
                case "AProposDe":
                    new AProposDe().ShowDialog(this);
                    break;
                case "Quitter":
                    finProcessusEcoute = true;
                    try
                    {
                        serveurTCP.Stop();
                        Application.Exit();
                    }
                    catch
                    { }
                    break;
            }
        }

        private void mnuAProposDe_Click(object sender, EventArgs e)
        {
        }

        private void mnuQuitter_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only one client is handled at a time, because each connection is read and processed to
        /// its end by rediriger before the next AcceptSocket call.
        /// </summary>
        private void attendreConnexionTCP()
        {
            try
            {
                // Seuls les programmes de ce poste joignent le compagnon.
                serveurTCP = new TcpListener(IPAddress.Loopback, portTCP);
                serveurTCP.Start();
                while (!finProcessusEcoute)
                {
                    // This call blocks until a client connects; once serveurTCP.Stop is called it
                    // throws, which ends the loop through the outer catch.
                    Socket s = serveurTCP.AcceptSocket();
                    try
                    {
                        // rediriger and lireFluxEntree read from fluxEntree, so it must point at
                        // this socket before the call.
                        fluxEntree = s;
                        rediriger();
                    }
                    catch (SocketException ex)
                    {
                        // La connexion rompue par son client n'arrête pas l'écoute.
                        if (modeSilencieux)
                            EventLog.WriteEntry(Application.ProductName, ex.Message, EventLogEntryType.Error);
                        else
                            MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        // The socket is closed whether processing succeeded or failed, which
                        // signals the end to the client.
                        s.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // When the user asked to quit, the exception comes from stopping the listener and
                // is not reported.
                if (!finProcessusEcoute)
                {
                    if (modeSilencieux)
                        EventLog.WriteEntry(Application.ProductName, ex.Message, EventLogEntryType.Error);
                    else
                        MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
        }

        private void rediriger()
        {
            lireFluxEntree();
            if (occupationBuffer > 0)
            {
                string chaine = epurerSequenceImpression(new string(buffer, 0, occupationBuffer));
                string marqueurBegin = "@@IVCR";
                int first = chaine.IndexOf(marqueurBegin);
                if (first > -1)
                {
                    int next;
                    do
                    {
                        // The search starts past the current marker so that it does not find
                        // itself again.
                        next = chaine.IndexOf(marqueurBegin, first + marqueurBegin.Length);
                        if (next > -1)
                        {
                            redirigerVersCrystalReports(chaine.Substring(first, next - first));
                            chaine = chaine.Substring(next);
                            first = 0;
                        }
                        else
                        {
                            // With no next marker in hand, more data is read, because the current
                            // segment may go on or the next marker may arrive in a later block.
                            lireFluxEntree();
                            if (occupationBuffer == 0)
                            {
                                // End of stream: the text left over is the last segment, and
                                // emptying chaine ends the loop.
                                redirigerVersCrystalReports(chaine);
                                chaine = "";
                            }
                            else
                                chaine += epurerSequenceImpression(new string(buffer, 0, occupationBuffer));
                        }
                    }
                    while (chaine.Length > 0);
                }
                else
                    redirigerVersImprimante();
            }
        }

        /// <summary>
        /// Keeps reading until the buffer is full or a read returns 0, so a short TCP packet does
        /// not end a block early. Socket bytes are decoded with the system ANSI code page into
        /// buffer at the current fill position.
        /// </summary>
        private void lireFluxEntree()
        {
            int occupationCourante = 0;
            int tailleLecture = 0;
            do
            {
                if (portTCP == 0)
                    tailleLecture = ((TextReader)fluxEntree).ReadBlock(buffer, occupationCourante, TailleBuffer - occupationCourante);
                else
                {
                    byte[] b = new byte[TailleBuffer];
                    tailleLecture = ((Socket)fluxEntree).Receive(b, 0, TailleBuffer - occupationCourante, SocketFlags.None);
                    if (tailleLecture != 0)
                        Encoding.Default.GetChars(b, 0, tailleLecture, buffer, occupationCourante);
                }
                occupationCourante += tailleLecture;
            }
            while (tailleLecture > 0 && occupationCourante < TailleBuffer);
            occupationBuffer = occupationCourante;
        }

        /// <summary>
        /// Removes printer control sequences that start with the escape character (0x1B), so that
        /// the markers can be found in text produced for a printer.
        /// </summary>
        private string epurerSequenceImpression(string sequence)
        {
            return Regex.Replace(sequence, "\\x1B[\\x21-2F][\\x60-\\x7E]*[\\d\\+\\-\\.]*[\\x40-\\x5E]", "");
        }

        private static string masquerMotsPasse(string texte)
        {
            if (texte == null)
                return texte;
            texte = rgxMarqueurMotPasse.Replace(texte, "@@MotPasse(****)");
            return rgxMotPasseConnexion.Replace(texte, "$1=****");
        }

        /// <summary>
        /// Obtient le nom de l'imprimante qui sera atteinte par l'impression.
        /// </summary>
        public string NomImprimante
        {
            get
            {
                // A new PrintDocument reports the system default printer when no "-i" argument was
                // given.
                if (nomImprimanteParametre != null)
                    return nomImprimanteParametre;
                else
                    return new PrintDocument().DefaultPageSettings.PrinterSettings.PrinterName;
            }
        }

        /// <summary>
        /// Exporte le rapport selon le fichier et le format demandé.
        /// </summary>
        public void Exporter(ReportDocument rptX)
        {
            // Relies on fichierExportation and exportationType set by redirigerVersCrystalReports
            // for the current segment.
            if (fichierExportation != null)
            {
                Patienter("Exportation de l'état.");
                DefinirModeSortie(rptX, IVCRModeSortie.Fichier);
                try
                {
                    // Every "!" is removed from the path, but a leading "!" first asks to keep an
                    // existing file, which is renamed with its last write time; for example,
                    // "etat.pdf" becomes "etat_" followed by yyMMddHHmmss and ".pdf".
                    string fichierDestination = fichierExportation.Replace("!", "");
                    FileInfo fi = new FileInfo(fichierDestination);
                    if (!new DirectoryInfo(fi.DirectoryName).Exists)
                        Directory.CreateDirectory(fi.DirectoryName);
                    if (fichierExportation.StartsWith("!") && fi.Exists)
                        fi.MoveTo(Path.Combine(fi.DirectoryName, Path.GetFileNameWithoutExtension(fi.Name) + "_" + fi.LastWriteTime.ToString("yyMMddHHmmss") + fi.Extension));
                    rptX.ExportToDisk(exportationType, fichierDestination);
                }
                catch (Exception excep)
                {
                    if (modeSilencieux)
                        EventLog.WriteEntry(Application.ProductName, "Méthode Exporter\n" + excep.Message + "\n" + fichierExportation, EventLogEntryType.Error);
                    else
                        MessageBox.Show(excep.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Exécute les instructions SQL Server demandées.
        /// </summary>
        public void ExecuterInstructionsSQL()
        {
            // Matches never returns null, so this branch runs for every segment, and an empty
            // collection simply executes nothing.
            if (instructionsSQL != null)
            {
                Patienter("Exécution des instructions SQL Server.");
                OleDbConnection cnADOX = null;
                OleDbCommand comADOX = null;
                string instruction = "";
                try
                {
                    // Each statement opens its own connection from its own connection string; the
                    // first failure stops the remaining statements, and instruction keeps the
                    // failing text for the log.
                    foreach (Match i in instructionsSQL)
                    {
                        if (comADOX != null) comADOX.Dispose();
                        if (cnADOX != null) cnADOX.Dispose();
                        instruction = i.Value;
                        // "/" becomes "\", "&0x20;" becomes a space, and line breaks are removed,
                        // so paths and spaces can be written inside a marker.
                        string connexionChaine = i.Groups[1].Value.Replace("/", "\\").Replace("\r", "").Replace("\n", "").Replace("&0x20;", " ");
                        cnADOX = new OleDbConnection(connexionChaine);
                        cnADOX.Open();
                        comADOX = cnADOX.CreateCommand();
                        comADOX.CommandText = i.Groups[2].Value.Replace("/", "\\").Replace("&0x20;", " ");
                        // Because ')' ends the marker, SQL parentheses are written as braces and
                        // restored here: "VALUES {1,2}" becomes "VALUES (1,2)".
                        comADOX.CommandText = comADOX.CommandText.Replace("{", "(");
                        comADOX.CommandText = comADOX.CommandText.Replace("}", ")");
                        comADOX.CommandText = comADOX.CommandText.Replace("\r", "");
                        comADOX.CommandText = comADOX.CommandText.Replace("\n", "");
                        comADOX.ExecuteNonQuery();
                    }
                }
                catch (Exception excep)
                {
                    if (modeSilencieux)
                        EventLog.WriteEntry(Application.ProductName, "Méthode ExecuterInstructionsSQL\n" + excep.Message + "\n" + masquerMotsPasse(instruction), EventLogEntryType.Error);
                    else
                        MessageBox.Show(excep.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    if (comADOX != null) comADOX.Dispose();
                    if (cnADOX != null) cnADOX.Dispose();
                }
            }
        }

        public void ImprimerDocuments()
        {
            if (documentsAImprimer != null)
            {
                Patienter("Impression des documents associés.");
                // Each document is sent to the "print" verb of its associated application; one
                // failure is reported and the loop moves on to the next document.
                foreach (Match d in documentsAImprimer)
                {
                    string document = d.Groups[1].Value.Replace("/", "\\").Replace("\r", "").Replace("\n", "").Replace("&0x20;", " ");
                    int resultat = ShellExecute(0, "print", document, "", "", SW_HIDE);
                    if (resultat <= 32)
                    {
                        if (modeSilencieux)
                            EventLog.WriteEntry(Application.ProductName, "Méthode ImprimerDocuments - Erreur (" + resultat.ToString() + ")\n" + document, EventLogEntryType.Error);
                        else
                            MessageBox.Show("Erreur (" + resultat.ToString() + ") durant l'impression du document " + document, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// The value is wrapped as a single discrete value; when Crystal Reports rejects its
        /// format, the parameter's first default value is used instead, and that fails if the
        /// parameter has no default value.
        /// </summary>
        public void DefinirParametre(ReportDocument rptX, string nomParametre, object valeur)
        {
            try
            {
                ParameterValues paramValues = new ParameterValues();
                ParameterDiscreteValue discreteParamValue = new ParameterDiscreteValue();
                discreteParamValue.Value = valeur;
                paramValues.Add(discreteParamValue);
                rptX.SetParameterValue(nomParametre, paramValues);
            }
            catch (FormatException)
            {
                // Définit la valeur par défaut pour éviter l'erreur de la valeur nulle
                rptX.SetParameterValue(nomParametre, rptX.DataDefinition.ParameterFields[nomParametre].DefaultValues[0]);
            }
        }

        /// <summary>
        /// Reports that do not declare an "IVCR" parameter are left untouched.
        /// </summary>
        public void DefinirModeSortie(ReportDocument rptX, IVCRModeSortie modeSortie)
        {
            for (int i = 0; i < rptX.DataDefinition.ParameterFields.Count; i++)
                if (rptX.DataDefinition.ParameterFields[i].Name == "IVCR")
                    switch (modeSortie)
                    {
                        case IVCRModeSortie.Imprimante:
                            DefinirParametre(rptX, "IVCR", "Imprimante");
                            break;
                        case IVCRModeSortie.Ecran:
                            DefinirParametre(rptX, "IVCR", "Ecran");
                            break;
                        case IVCRModeSortie.Fichier:
                            DefinirParametre(rptX, "IVCR", "Fichier");
                            break;
                    }
        }

        /// <summary>
        /// A single wait form is reused. DoEvents lets it repaint, because the long work that
        /// follows runs on the same thread.
        /// </summary>
        public void Patienter(string message)
        {
            frmPatienter.Message = message;
            if (!frmPatienter.Visible)
                frmPatienter.Show();
            else
                Formulaires.MettreAuPremierPlan(frmPatienter.Handle);
            Application.DoEvents();
        }

        public void FermerPatienter()
        {
            frmPatienter.Hide();
            Application.DoEvents();
        }

        private void redirigerVersCrystalReports(string sequenceRedirection)
        {
            #region AMORCE - Analyse des marqueur de redirection
            string etat = null;
            // A missing @@Etat marker shows a warning even in silent mode, and the segment is
            // skipped.
            if (!rgxMarqueurEtat.IsMatch(sequenceRedirection))
            {
                MessageBox.Show("Le marqueur @@Etat(?) est absent de la demande d'impression !", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            else
                etat = rgxMarqueurEtat.Match(sequenceRedirection).Groups[1].Value;

            MatchCollection params_RegEx = rgxMarqueurParametre.Matches(sequenceRedirection);

            // When a marker is absent, the failed Match gives an empty group value, so the server
            // and base default to "".
            string serveurCRQ = rgxMarqueurServeur.Match(sequenceRedirection).Groups[1].Value;
            string baseCRQ = rgxMarqueurBase.Match(sequenceRedirection).Groups[1].Value;
            string utilisateurCRQ = "";
            if (rgxMarqueurUtilisateur.IsMatch(sequenceRedirection))
                utilisateurCRQ = rgxMarqueurUtilisateur.Match(sequenceRedirection).Groups[1].Value;
            string mdpCRQ = "";
            if (rgxMarqueurMotPasse.IsMatch(sequenceRedirection))
                mdpCRQ = rgxMarqueurMotPasse.Match(sequenceRedirection).Groups[1].Value;

            // The defaults print one copy with pageDe and pageA at 0, and they apply whenever a
            // marker is absent or unreadable.
            int copies = 1;
            int pageDe = 0;
            int pageA = 0;
            int sourcePapier = (int)CrystalDecisions.Shared.PaperSource.Auto;
            int taillePapier = 0;
            // All numeric markers share one try block: with @@Copies(x), copies stays 1 and the
            // page, source and size markers after it are not read either.
            try
            {
                if (rgxMarqueurCopies.IsMatch(sequenceRedirection))
                    copies = int.Parse(rgxMarqueurCopies.Match(sequenceRedirection).Groups[1].Value);
                if (rgxMarqueurPageDe.IsMatch(sequenceRedirection))
                    pageDe = int.Parse(rgxMarqueurPageDe.Match(sequenceRedirection).Groups[1].Value);
                if (rgxMarqueurPageA.IsMatch(sequenceRedirection))
                    pageA = int.Parse(rgxMarqueurPageA.Match(sequenceRedirection).Groups[1].Value);
                if (rgxMarqueurSourcePapier.IsMatch(sequenceRedirection))
                    sourcePapier = int.Parse(rgxMarqueurSourcePapier.Match(sequenceRedirection).Groups[1].Value);
                if (rgxMarqueurTaillePapier.IsMatch(sequenceRedirection))
                    taillePapier = int.Parse(rgxMarqueurTaillePapier.Match(sequenceRedirection).Groups[1].Value);
            }
            catch(Exception) { }
            bool recto_verso = false;
            if (rgxMarqueurRectoVerso.IsMatch(sequenceRedirection))
                recto_verso = true;

            bool apercu = false;
            if (rgxMarqueurApercu.IsMatch(sequenceRedirection))
            {
                // "O" forces the preview, "?" lets the user decide through ApercuON, and any other
                // value prints normally.
                string choix = rgxMarqueurApercu.Match(sequenceRedirection).Groups[1].Value;
                if (choix == "O")
                    apercu = true;
                else if (choix == "?")
                {
                    ApercuON f = new ApercuON();
                    if (f.ShowDialog() == DialogResult.Yes)
                        apercu = true;
                    f.Dispose();
                }
            }

            bool choixImprimante = false;
            if (rgxMarqueurChoixImprimante.IsMatch(sequenceRedirection))
                choixImprimante = true;

            // An export applies only to the segment that asks for it, so the value left by the
            // previous segment is cleared first.
            fichierExportation = null;
            if (rgxMarqueurExporter.IsMatch(sequenceRedirection))
            {
                fichierExportation = rgxMarqueurExporter.Match(sequenceRedirection).Groups[1].Value;
                // « /d » marque la date, sauf au début d'un nom de dossier ou de fichier (« /donnees »).
                fichierExportation = Regex.Replace(fichierExportation, "/d(?![\\p{L}\\d])", DateTime.Now.ToString("yyMMddHHmmss"));
                fichierExportation = fichierExportation.Replace("/", "\\");
                fichierExportation = fichierExportation.Replace("\r", "");
                fichierExportation = fichierExportation.Replace("\n", "");
                // The format comes from the first extension found in this order, and a match
                // anywhere in the path counts, so ".DOCX" gives Word. An unknown extension cancels
                // the export.
                if (fichierExportation.ToUpper().IndexOf(".XLS") != -1)
                    exportationType = ExportFormatType.Excel;
                else if (fichierExportation.ToUpper().IndexOf(".DOC") != -1)
                    exportationType = ExportFormatType.WordForWindows;
                else if (fichierExportation.ToUpper().IndexOf(".PDF") != -1)
                    exportationType = ExportFormatType.PortableDocFormat;
                else if (fichierExportation.ToUpper().IndexOf(".HTML") != -1)
                    exportationType = ExportFormatType.HTML40;
                else if (fichierExportation.ToUpper().IndexOf(".TXT") != -1)
                    exportationType = ExportFormatType.RichText;
                else if (fichierExportation.ToUpper().IndexOf(".RPT") != -1)
                    exportationType = ExportFormatType.CrystalReport;
                else
                    fichierExportation = null;
            }
            instructionsSQL = rgxMarqueurInstructionSQL.Matches(sequenceRedirection);
            documentsAImprimer = rgxMarqueurImprimerDocument.Matches(sequenceRedirection);

            string imprimanteCRQ = "";
            if (rgxMarqueurImprimante.IsMatch(sequenceRedirection))
            {
                imprimanteCRQ = rgxMarqueurImprimante.Match(sequenceRedirection).Groups[1].Value;
                imprimanteCRQ = imprimanteCRQ.Replace("/", "\\");
            }
            #endregion
            Patienter("Chargement de l'état en cours.");
            try
            {
                // The report is reloaded when none is cached, when the file differs, or when any
                // connection value has changed since the last load.
                if (etatCR == null || etatCR.FilePath != etat || serveurCRQ != dernierServeur || baseCRQ != derniereBaseDonnees || utilisateurCRQ != dernierUtilisateur || mdpCRQ != dernierMotPasse)
                {
                    if (etatCR != null)
                    {
                        etatCR.Close();
                        etatCR.Dispose();
                    }
                    etatCR = new ReportDocument();
                    etatCR.Load(etat);
                    // The logon is applied only when a server or a base is given; otherwise the
                    // report keeps the connection saved in its file.
                    if (serveurCRQ != "" || (baseCRQ != ""))
                        connecterEtatCrystalReports(etatCR, serveurCRQ, baseCRQ, utilisateurCRQ, mdpCRQ);
                    dernierServeur = serveurCRQ;
                    derniereBaseDonnees = baseCRQ;
                    dernierUtilisateur = utilisateurCRQ;
                    dernierMotPasse = mdpCRQ;
                }
                // Reports saved with data are refreshed so that they query current data instead of
                // printing the saved copy.
                if (etatCR.HasSavedData)
                    etatCR.Refresh();
                foreach (Match m in params_RegEx)
                    DefinirParametre(etatCR, m.Groups[1].Value, m.Groups[2].Value);
                // The default target is set first; @@Imprimante and the printer dialog can replace
                // it later.
                etatCR.PrintOptions.PrinterName = NomImprimante;
                // A preview skips export, SQL statements and document printing; they run only when
                // the report goes straight to print.
                if (fichierExportation != null && !apercu)
                    Exporter(etatCR);
                if (instructionsSQL != null && !apercu)
                    ExecuterInstructionsSQL();
                if (documentsAImprimer != null && !apercu)
                    ImprimerDocuments();
                if (apercu)
                {
                    DefinirModeSortie(etatCR, IVCRModeSortie.Ecran);
                    Apercu frmApercu = new Apercu(etatCR, this);
                    frmApercu.ShowDialog();
                    frmApercu.Close();
                    frmApercu.Dispose();
                }
                else
                {
                    // The wait form is closed before the printer dialog can appear, so it does not
                    // cover the dialog.
                    FermerPatienter();
                    DefinirModeSortie(etatCR, IVCRModeSortie.Imprimante);
                    // In the dialog path, the user's printer, copies, page range and paper source
                    // replace the marker values, while paper size and duplex still come from the
                    // markers.
                    if (choixImprimante)
                    {
                        Imprimer frmQuestion = new Imprimer();
                        frmQuestion.StartPosition = FormStartPosition.CenterScreen;
                        frmQuestion.NomImprimante = NomImprimante;
                        frmQuestion.SourcePapier = sourcePapier;
                        if (frmQuestion.ShowDialog(this) == DialogResult.OK)
                        {
                            Patienter("Lancement de l'impression.");
                            etatCR.PrintOptions.PrinterName = frmQuestion.NomImprimante;
                            // The numeric source is turned into its text and parsed back into the
                            // enum; for example, SourcePapier 1 gives the PaperSource whose value
                            // is 1.
                            etatCR.PrintOptions.PaperSource = (CrystalDecisions.Shared.PaperSource)Enum.Parse(typeof(CrystalDecisions.Shared.PaperSource), frmQuestion.SourcePapier.ToString());
                            if (taillePapier != 0)
                                etatCR.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)Enum.Parse(typeof(CrystalDecisions.Shared.PaperSize), taillePapier.ToString());
                            if (recto_verso)
                                etatCR.PrintOptions.PrinterDuplex = PrinterDuplex.Vertical;
                            etatCR.PrintToPrinter(frmQuestion.Copies, false, frmQuestion.PageDe, frmQuestion.PageA);
                        }
                        frmQuestion.Dispose();
                    }
                    else if (copies > 0)
                    {
                        Patienter("Lancement de l'impression.");
                        Application.DoEvents();
                        if (imprimanteCRQ != "")
                            etatCR.PrintOptions.PrinterName = imprimanteCRQ;
                        etatCR.PrintOptions.PaperSource = (CrystalDecisions.Shared.PaperSource)Enum.Parse(typeof(CrystalDecisions.Shared.PaperSource), sourcePapier.ToString());
                        if (taillePapier != 0)
                            etatCR.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)Enum.Parse(typeof(CrystalDecisions.Shared.PaperSize), taillePapier.ToString());
                        if (recto_verso)
                            etatCR.PrintOptions.PrinterDuplex = PrinterDuplex.Vertical;
                        etatCR.PrintToPrinter(copies, false, pageDe, pageA);
                    }
                }
            }
            catch (Exception excep)
            {
                if (modeSilencieux)
                    EventLog.WriteEntry(Application.ProductName, "Méthode redirigerVersCrystalReports\n" + excep.Message + "\n" + masquerMotsPasse(sequenceRedirection), EventLogEntryType.Error);
                else
                    MessageBox.Show(excep.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The cached report is discarded so that the next segment reloads it from scratch.
                etatCR.Close();
                etatCR.Dispose();
                etatCR = null;
            }
            finally
            {
                FermerPatienter();
            }
        }

        /// <summary>
        /// The logon goes on every table of the report and then, recursively, on every subreport. A
        /// user ID is set only when one is given, and a password only when a user ID is also given.
        /// </summary>
        private void connecterEtatCrystalReports(ReportDocument rptX, string serveur, string baseDonnees, string utilisateur, string motPasse)
        {
            try
            {
                TableLogOnInfo logOnInfo;
                foreach (CrystalDecisions.CrystalReports.Engine.Table myTable in rptX.Database.Tables)
                {
                    logOnInfo = myTable.LogOnInfo;
                    logOnInfo.ConnectionInfo.ServerName = serveur;
                    logOnInfo.ConnectionInfo.DatabaseName = baseDonnees;
                    if (utilisateur != "")
                    {
                        logOnInfo.ConnectionInfo.UserID = utilisateur;
                        if (motPasse != "")
                            logOnInfo.ConnectionInfo.Password = motPasse;
                    }
                    myTable.ApplyLogOnInfo(logOnInfo);
                    if (!myTable.Location.StartsWith("Command"))    // Ne retouche pas les SELECT en dur emmagasinés dans les états (ex : SELECT NULL...)
                        myTable.Location = myTable.Location;
                }
                foreach (CrystalDecisions.CrystalReports.Engine.ReportObject ro in rptX.ReportDefinition.ReportObjects)
                    if (ro.GetType() == typeof(CrystalDecisions.CrystalReports.Engine.SubreportObject))
                    {
                        CrystalDecisions.CrystalReports.Engine.SubreportObject objetSousEtat = (CrystalDecisions.CrystalReports.Engine.SubreportObject)ro;
                        connecterEtatCrystalReports(objetSousEtat.OpenSubreport(objetSousEtat.SubreportName), serveur, baseDonnees, utilisateur, motPasse);
                    }
            }
            catch (Exception excep)
            {
                throw excep;
            }
        }

        /// <summary>
        /// The first block is already in buffer when this runs; each loop pass writes the current
        /// block and then reads the next, until the stream ends.
        /// </summary>
        private void redirigerVersImprimante()
        {
            int hPrinter = 0;
            try
            {
                // Exceptions with an empty message mark a Win32 failure, and the catch turns the
                // last Win32 error into its system text.
                if (!OpenPrinter(NomImprimante, out hPrinter, 0))
                    throw new Exception("");
                DOC_INFO_1[] docinfo = new DOC_INFO_1[1];
                docinfo[0].pDocName = "...";
                docinfo[0].pOutputFile = null;
                // RAW sends the bytes to the printer as they are, printer control sequences
                // included.
                docinfo[0].pDatatype = "RAW";
                if (!StartDocPrinter(hPrinter, 1, docinfo))
                    throw new Exception("");
                int occupationEcrite;
                do
                {
                    if (!WritePrinter(hPrinter, buffer, occupationBuffer, out occupationEcrite))
                        throw new Exception("");
                    // A partial write is treated as an error, because the rest of the block would
                    // otherwise be lost.
                    if (occupationEcrite != occupationBuffer)
                        throw new Exception("Toutes les données n'ont pas été ecrites par l'imprimante !");
                    lireFluxEntree();
                }
                while (occupationBuffer != 0);
                if (!EndDocPrinter(hPrinter))
                    throw new Exception("");
            }
            catch (Exception exception)
            {
                if (exception.Message == "")
                {
                    StringBuilder strBuilder = new StringBuilder(1024);
                    int nChar = FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS, 0, Marshal.GetLastWin32Error(), 0, strBuilder, 1024, 0);
                    if (modeSilencieux)
                        EventLog.WriteEntry(Application.ProductName, "Méthode redirigerVersImprimante\n" + strBuilder.ToString(0, nChar), EventLogEntryType.Error);
                    else
                        MessageBox.Show(strBuilder.ToString(0, nChar), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    if (modeSilencieux)
                        EventLog.WriteEntry(Application.ProductName, "Méthode redirigerVersImprimante\n" + exception.Message, EventLogEntryType.Error);
                    else
                        MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // The printer handle is closed only if OpenPrinter returned one, including after
                // an error.
                if (hPrinter != 0)
                    ClosePrinter(hPrinter);
            }
        }
    }
}
