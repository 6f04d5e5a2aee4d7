/*
 * Declares an empty class with only an empty parameterless constructor.
 */
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using DocumentFormat.OpenXml;

namespace GaldaZa
{
    public class Class1
    {
        public Class1()
        {
        }
    }
}
