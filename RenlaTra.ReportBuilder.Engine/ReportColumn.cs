/*
 * Plain data holder for one report column, with public unvalidated fields and no behavior, so any
 * code holding an instance may change them.
 */
using System;

namespace RenlaTra.ReportBuilder.Engine
{
    class ReportColumn
    {
        public String DisplayName;
        public String FieldName;
        public string Expression;
        public string ExpressionFull;
        public String Format;
        public float Width;
        public String HeaderStyleXml;
        public String DetailsStyleXml;
        public String FooterStyleXml;
        public String Summary;
        public Boolean Grouping;
        public String OrigFieldName;
    }
}
