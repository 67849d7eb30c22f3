/*
 * Reads and saves report templates through ReportTemplatePersistence, opening a connection from
 * Sql for each call. Reads return either a list or a dictionary keyed by template ID that is built
 * from that list. A save runs inside a transaction that is completed only when the persistence
 * save returns true.
 */
using System.Collections.Generic;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ReportInfo
{
    public class ReportDataManager : BaseDataManager
    {
        /// <summary>
        /// The constructor is internal, so instances can only be created inside this assembly.
        /// </summary>
        internal ReportDataManager()
        {
        }

        public List<ReportTemplate> ReadReportTemplates()
        {
            List<ReportTemplate> reportTemplateList = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                reportTemplateList = ReportTemplatePersistence.Instance.ReadAll(connection);
            }

            return reportTemplateList;
        }

        public Dictionary<int, ReportTemplate> ReadReportTemplateDictionary()
        {
            Dictionary<int, ReportTemplate> reportTemplateDictionary = new Dictionary<int, ReportTemplate>();

            foreach (ReportTemplate reportTemplate in this.ReadReportTemplates())
            {
                // Dictionary.Add throws on a repeated key, so if two templates come back with the
                // same ID this method fails instead of keeping one of them.
                reportTemplateDictionary.Add(reportTemplate.ID, reportTemplate);
            }

            return reportTemplateDictionary;
        }

        public ReportTemplate ReadReportTemplate(int reportTemplateID)
        {
            ReportTemplate reportTemplate = new ReportTemplate();

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                reportTemplate = ReportTemplatePersistence.Instance.Read(connection, reportTemplateID);
            }

            return reportTemplate;
        }

        public bool SaveReportTemplate(ReportTemplate reportTemplate)
        {
            // Starting at true and combining with &= means the result equals Save's return value;
            // Complete below is skipped when it is false.
            bool result = true;
            ArgumentValidation.CheckNull(reportTemplate, "ReportTemplate");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    result &= ReportTemplatePersistence.Instance.Save(connection, reportTemplate);
                }

                if (result)
                {
                    transaction.Complete();
                }
            }

            return result;
        }
    }
}
