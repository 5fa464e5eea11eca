using System;
using System.Data;
using System.IO;
using System.Linq;

namespace Encode.Utilities
{
    public static class HelperMethods
    {
        /// <summary>
        /// The distinguished name of an obtenerDN table (one row per attribute: name, value, in
        /// encoding order) as X.500 text, e.g. "C=AR, O=EXAMPLE SA, CN=WORKER JUAN".
        /// </summary>
        public static string DistiguishedNameDataTableToString(DataTable table) =>
            string.Join(", ", table.Rows.Cast<DataRow>().Select(r => r[0] + "=" + Convert.ToString(r[1]).Replace(",", "\\,")));

        /// <summary>A date as the web service takes it: dd/MM/yyyy.</summary>
        public static string DateFormating(DateTime date) =>
            date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

        public static void SaveCertificate(byte[] certificate, string path) => File.WriteAllBytes(path, certificate);
    }
}
