using System.IO;
using System.Xml;
using System.Text;

using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
	/// <summary>
	/// Serializes the JIT settings to XML
	/// </summary>
	internal sealed class JITSettingsWriter
	{
		/// <summary>
		/// Gets the document namespace.
		/// </summary>
		/// <value>The document namespace.</value>
		public string DocumentNamespace
		{
			get 
			{ 
				return "http://talrotro.com/SmartClient/Deployment/2007/01/16"; 
			}
		}
				
		/// <summary>
		/// Write the specified stream.
		/// </summary>
		/// <param name="stream">The stream where the JIT settings are written to.</param>
		/// <param name="preJITParamsEx">The pre JIT params.</param>
		public void WriteJITSettings(Stream stream, PreJITResponseParametersEx preJITParamsEx)
		{
			PreJITResponseParameters preJITParams = preJITParamsEx.PreJITPolicy;
			XmlTextWriter xmlWriter = new XmlTextWriter(stream, Encoding.UTF8);
            xmlWriter.Formatting = Formatting.Indented;
			xmlWriter.WriteStartElement("settings", DocumentNamespace);
			xmlWriter.WriteStartElement("applicationCode");

			XmlWriteElementAndAttributeValue(xmlWriter, "preJIT", "value", XmlConvert.ToString(preJITParams.EnablePreJIT));
			XmlWriteElementAndAttributeValue(xmlWriter, "daysBack", "value", XmlConvert.ToString(preJITParams.DaysBack));
			XmlWriteElementAndAttributeValue(xmlWriter, "maxCount", "value", XmlConvert.ToString(preJITParams.MaxCount));
			XmlWriteElementAndAttributeValue(xmlWriter, "minPhysMemory", "value", XmlConvert.ToString(preJITParams.MinPhysicalMemMB));
            XmlWriteElementAndAttributeValue(xmlWriter, "maxPrivateMemoryDelta", "value", XmlConvert.ToString(preJITParams.MaxPrivateMemoryDelta));
			XmlWriteElementAndAttributeValue(xmlWriter, "maxMemLoad", "value", XmlConvert.ToString(preJITParams.MaxMemLoad));
			XmlWriteElementAndAttributeValue(xmlWriter, "maxTime", "value", XmlConvert.ToString(preJITParams.MaxTimeSec));

			// Write the EXCLUDE list
			xmlWriter.WriteStartElement("exclude");

			if (preJITParams.ExcludeApplications != null)
			{
				for (int i = 0; i < preJITParams.ExcludeApplications.Length; i++)
				{
					xmlWriter.WriteElementString("id", preJITParams.ExcludeApplications[i]);
				}
			}

			// End of the exclude element
			xmlWriter.WriteEndElement();

			// Write the Global list
			xmlWriter.WriteStartElement("global");
			XmlWriteGlobalAssemblies(xmlWriter, preJITParams.GlobalAssemblies);
			
			// End of the global element
			xmlWriter.WriteEndElement();
			
			// End the applicationCode element
			xmlWriter.WriteEndElement();

            // Write the appSettings element
            if (preJITParamsEx.AppSettings != null && preJITParamsEx.AppSettings.Length > 0)
            {
                xmlWriter.WriteStartElement("appSettings");

                foreach (AppSettingItem item in preJITParamsEx.AppSettings)
                {
                    xmlWriter.WriteStartElement("setting");
                    xmlWriter.WriteAttributeString("name", item.Name);
                    xmlWriter.WriteAttributeString("value", item.Value);
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
            }

			// End the settings element
			xmlWriter.WriteEndElement();
			xmlWriter.Flush();
		}

		/// <summary>
		/// Writes the XML element and value.
		/// </summary>
		/// <param name="xmlWriter">The XML writer.</param>
		/// <param name="eltName">Name of the elt.</param>
		/// <param name="attribName">Name of the attrib.</param>
		/// <param name="attribValue">The attrib value.</param>
		private void XmlWriteElementAndAttributeValue(XmlTextWriter xmlWriter, string eltName, string attribName, string attribValue)
		{
			xmlWriter.WriteStartElement(eltName);
			xmlWriter.WriteAttributeString(attribName, attribValue);
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes the global assemblies.
		/// </summary>
		/// <param name="xmlWriter">The XML writer.</param>
		/// <param name="globalAssemblies">The global assemblies.</param>
		private void XmlWriteGlobalAssemblies(XmlTextWriter xmlWriter, AssemblyTypeSetting[] globalAssemblies)
		{
			xmlWriter.WriteStartElement("assemblies");

			// Note: it is possible to have "assemblies" which is empty of any "assembly" or "guid" elt!
			// so we cannot do a WriteElementString(..)
			if (globalAssemblies != null)
			{
				for (int i = 0; i < globalAssemblies.Length; i++)
				{
					if (globalAssemblies[i].assemblyName != null && 
						globalAssemblies[i].assemblyName.Length > 0 &&
						globalAssemblies[i].typeNames != null &&
						globalAssemblies[i].typeNames.Length > 0)
					{
						xmlWriter.WriteStartElement("assembly");
						xmlWriter.WriteAttributeString("name", globalAssemblies[i].assemblyName);

						for (int j = 0; j < globalAssemblies[i].typeNames.Length; j++)
						{
							xmlWriter.WriteStartElement("type");
							xmlWriter.WriteAttributeString("name", globalAssemblies[i].typeNames[j]);
							xmlWriter.WriteEndElement();
						}

						xmlWriter.WriteEndElement();
					}
				}
			}
			
			// End the "assemblies" element
			xmlWriter.WriteEndElement();
		}
	}
	
}
