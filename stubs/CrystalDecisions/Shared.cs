// Stand-in de CrystalDecisions.Shared : valeurs de paramètres, informations de connexion et
// options d'impression et d'exportation.
using System.Collections.Generic;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType { NoFormat, CrystalReport, RichText, WordForWindows, Excel, PortableDocFormat, HTML40 }

    // Les valeurs sont celles des bacs et formats Windows (DMBIN_*, DMPAPER_*).
    public enum PaperSource { Upper = 1, Lower = 2, Middle = 3, Manual = 4, Envelope = 5, EnvManual = 6, Auto = 7, Tractor = 8, SmallFormat = 9, LargeFormat = 10, LargeCapacity = 11, Cassette = 14, FormSource = 15 }

    /// <summary>
    /// Only six sizes are named here; the Crystal Reports enum has many more, so other sizes have
    /// no member in this stub.
    /// </summary>
    public enum PaperSize { DefaultPaperSize = 0, PaperLetter = 1, PaperLegal = 5, PaperA3 = 8, PaperA4 = 9, PaperA5 = 11 }

    public enum PrinterDuplex { Default, Simplex, Horizontal, Vertical }

    public abstract class ParameterValue
    {
    }

    public class ParameterDiscreteValue : ParameterValue
    {
        public object Value { get; set; }
    }

    public class ParameterValues : List<ParameterValue>
    {
    }

    public class ConnectionInfo
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
    }

    public class TableLogOnInfo
    {
        private ConnectionInfo connectionInfo = new ConnectionInfo();

        public ConnectionInfo ConnectionInfo { get { return connectionInfo; } }
    }
}
