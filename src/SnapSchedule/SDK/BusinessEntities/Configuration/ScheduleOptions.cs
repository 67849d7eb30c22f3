/*
 * Holds schedule display settings and converts them to and from an XML string with XmlSerializer.
 * Serializer failures are logged rather than thrown, and the caller receives an empty string or
 * null instead.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using ClientFramework = TORSATRA.Framework;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Configuration
{
	[Obfuscation (Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
	public class ScheduleOptions
	{
		public bool ShowEmployeeCode;
        /// <summary>
        /// Returns String.Empty when XmlSerializer raises InvalidOperationException. Other
        /// exception types propagate.
        /// </summary>
        static public string Serialize(ScheduleOptions entity)
        {
            string text = String.Empty;
            try
            {
                XmlSerializer bfmt = new XmlSerializer(typeof(ScheduleOptions));
                StringWriter sw = new StringWriter();
                bfmt.Serialize(sw, entity);
                text = (string)sw.ToString();
            }
            catch (System.InvalidOperationException ex)
            {
                ClientFramework.EventManager.LogException(ex);
            }

            return text;
        }

        /// <summary>
        /// Malformed XML surfaces from XmlSerializer as InvalidOperationException and yields null
        /// here. A null text throws from the StringReader constructor instead.
        /// </summary>
        static public ScheduleOptions Deserialize(string text)
        {
            ScheduleOptions entity = null;
            try
            {
                XmlSerializer bfmt = new XmlSerializer(typeof(ScheduleOptions));
                StringReader sr = new StringReader(text);
                entity = (ScheduleOptions)bfmt.Deserialize(sr);
            }

            catch (System.InvalidOperationException ex)
            {
                ClientFramework.EventManager.LogException(ex);
            }

            return entity;
        }

	}
}
