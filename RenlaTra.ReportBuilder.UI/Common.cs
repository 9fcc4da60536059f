/*
 * Reads the embedded styles text resource from the executing assembly and returns its whole
 * content, which several wizard pages pass to their stylesheets.
 */
using System.IO;
using System.Reflection;

namespace RenlaTra.ReportBuilder.UI
{
    internal class Common
    {
        public static string GetStylesContent()
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.styles.txt");
            using (StreamReader sr = new StreamReader(stream))
                return sr.ReadToEnd();
        }
    }
}
