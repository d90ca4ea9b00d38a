using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Schema;

using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
	/// <summary>
	/// Used to deserialize the JIT settings
	/// </summary>
	internal sealed class JITSettingsReader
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
		/// Read the JIT settings from the specified stream
		/// using an incremental, schema validating XML reader.
		/// </summary>
		/// <param name="stream">The stream containing the JIT settings are read from.</param>
		/// <returns></returns>
		public JITSettings ReadJITSettings(Stream stream)
		{
			JITSettings jitSettings = new JITSettings();
            XmlReader reader;

            XmlTextReader textReader = new XmlTextReader(stream);
            // DTDs are rejected outright and no external resources are resolved, so the document
            // must carry everything it needs inline.
            textReader.DtdProcessing = DtdProcessing.Prohibit;
            XmlValidatingReader validating = new XmlValidatingReader(textReader);
            validating.XmlResolver = null;
            reader = validating;

			// load the xsd schema
			Stream schemaStream = typeof (JITSettingsReader).Assembly.GetManifestResourceStream( typeof (JITSettingsReader).Namespace + ".preJIT.JITSettings.xsd" );
            // The schema is added before the first read so validation covers the document from its
            // root. The resource name must match the embedded file's full name, including the
            // assembly's default namespace.
            validating.Schemas.Add(DocumentNamespace, new XmlTextReader(schemaStream));

			reader.MoveToContent();

			// Do nothing if the XML file is empty
			if (reader.IsEmptyElement) 
			{
				reader.Skip();
				// An empty root yields null rather than an empty JITSettings, so callers must
				// check for null.
				return null;
			}

			reader.ReadStartElement("settings");
			reader.MoveToContent();

			// Read the app code portion
			ReadApplicationCode(reader, jitSettings);
            ReadAppSettings(reader, jitSettings);
			reader.ReadEndElement();
            
			reader.Close();

            return jitSettings;
		}

		/// <summary>
		/// Reads the application code section
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="settings">The application settings to fill.</param>
		private void ReadApplicationCode(XmlReader reader, JITSettings settings)
		{
			reader.ReadStartElement("applicationCode");
			reader.MoveToContent();

			// These elements are required and must appear in exactly this order. A missing or
			// reordered one throws ArgumentException naming the expected element.
			settings.PreJITEnabled = ReadBoolean("preJIT", "value", reader);
			settings.DaysBack = ReadInt32("daysBack", "value", reader);
			settings.MaxCount = ReadInt32("maxCount", "value", reader);
			settings.MinPhysMemory = ReadInt32("minPhysMemory", "value", reader);
            settings.MaxPrivateMemoryDelta = ReadInt32("maxPrivateMemoryDelta", "value", reader);
            settings.MaxMemLoad = ReadInt32("maxMemLoad", "value", reader);
            settings.MaxTime = ReadInt32("maxTime", "value", reader);

			// Exclude and global are optional, but when both are present exclude must come first.
			if (reader.LocalName == "exclude")
			{
				settings.Exclude = ReadExcludeList("exclude", reader);
				reader.MoveToContent();
			}

			if (reader.LocalName == "global")
			{
				settings.Global = ReadGlobalList(reader);
				reader.MoveToContent();
			}

			reader.ReadEndElement();
			reader.MoveToContent();
		}

        /// <summary>
        /// Reads in the arbitrary appsettings. These aren't used by the PreJIT framework.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="settings"></param>
        private void ReadAppSettings(XmlReader reader, JITSettings settings)
        {
            // AppSettings is optional. When it is absent, nothing is consumed and the reader is
            // left where it was.
            if( ! reader.IsStartElement() || reader.LocalName != "appSettings") return;

            reader.ReadStartElement("appSettings");
            reader.MoveToContent();
            
            while (reader.IsStartElement() && reader.LocalName == "setting")
            {
                string name = reader.GetAttribute("name");
                string value = reader.GetAttribute("value");

                // If a name appears twice, the later value overwrites the earlier one.
                settings.AppSettings[name] = value;

                reader.Skip();
                reader.MoveToContent();
            }

            if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "appSettings")
            {
                reader.ReadEndElement();
                reader.MoveToContent();
            }
        }

		/// <summary>
		/// Reads an boolean XML
		/// </summary>
		/// <param name="eltName">Name of the elt.</param>
		/// <param name="attribName">Name of the attrib.</param>
		/// <param name="reader">The reader.</param>
		/// <returns></returns>
		private bool ReadBoolean(string eltName, string attribName, XmlReader reader)
		{
			if (reader.LocalName == eltName)
			{
				// A missing attribute makes the conversion throw, as does any text XmlConvert does
				// not accept as an xsd boolean.
				bool retVal = XmlConvert.ToBoolean(reader.GetAttribute(attribName));
				reader.Skip();
				reader.MoveToContent();
				return retVal;
			}
			else 
			{
				throw new System.ArgumentException(string.Format("XML Element not found: {0}", eltName));
			}
		}

		/// <summary>
		/// Reads an integer XML
		/// </summary>
		/// <param name="eltName">Name of the elt.</param>
		/// <param name="attribName">Name of the attrib.</param>
		/// <param name="reader">The reader.</param>
		/// <returns></returns>
		private int ReadInt32(string eltName, string attribName, XmlReader reader)
		{
			if (reader.LocalName == eltName)
			{
				// The value is parsed with invariant XML rules. Values outside the Int32 range
				// throw OverflowException.
				int retVal = XmlConvert.ToInt32(reader.GetAttribute(attribName));
				reader.Skip();
				reader.MoveToContent();
				return retVal;
			}
			else 
			{
				throw new System.ArgumentException(string.Format("XML Element not found: {0}", eltName));
			}
		}

		/// <summary>
		/// Reads the list of assemblies/classes to exclude from PreJT'ting
		/// </summary>
		/// <param name="eltName">Name of the parent elt.</param>
		/// <param name="reader">The XML reader.</param>
		/// <returns></returns>
		private string[] ReadExcludeList(string eltName, XmlReader reader)
		{
			ArrayList list = new ArrayList();

			if (reader.IsEmptyElement)
			{
				reader.Skip();
				return new string[]{};
			}

			reader.ReadStartElement(eltName);
			reader.MoveToContent();

			while (reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "id" :
							// ReadElementString already moves past the element, so continue skips
							// the trailing Read, which would otherwise step over the next node.
							list.Add(reader.ReadElementString());
							continue;

						default :
							reader.Skip();
							break;
					}
				}

				reader.Read();
				reader.MoveToContent();
			}
			
			reader.ReadEndElement();
			return (string[])list.ToArray(typeof(string));
		}

		/// <summary>
		/// Reads the list of global assemblies/classes to prejit
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <returns></returns>
		private JITSettings.AssemblyInfo[] ReadGlobalList(XmlReader reader)
		{
			JITSettings.AssemblyInfo assemblyInfo;

			ArrayList list = new ArrayList();

			if (reader.IsEmptyElement)
			{
				reader.Skip();
				return new JITSettings.AssemblyInfo[]{};
			}

			reader.ReadStartElement("global");
			reader.MoveToContent();

			// Read only the assemblies items, ignore the rest
			if (reader.LocalName == "assemblies")
			{
				if (reader.IsEmptyElement)
				{
					// Assemblies element is there but
					// empty it seems, so skip it!
					reader.Skip();
				}
				else
				{
					reader.ReadStartElement("assemblies");
					reader.MoveToContent();

					while (reader.NodeType != XmlNodeType.EndElement)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.LocalName)
							{
								case "assembly" :
									assemblyInfo = ReadAssembly(reader);
									if (assemblyInfo != null) 
									{
										list.Add(assemblyInfo);
									}
									// ReadAssembly consumes the whole element, so the trailing
									// Read is bypassed for the same reason.
									continue;
				
								default :
									reader.Skip();
									break;
							}
						}

						reader.Read();
						reader.MoveToContent();
					}

					reader.ReadEndElement();
				}
			}

			reader.ReadEndElement();

			return (JITSettings.AssemblyInfo[])list.ToArray(typeof(JITSettings.AssemblyInfo));
		}
		
		/// <summary>
		/// Reads an assembly/class definition
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		private JITSettings.AssemblyInfo ReadAssembly(XmlReader reader)
		{
			// An empty assembly element is dropped by the caller even if it has a name.
			if (reader.IsEmptyElement) 
			{
				reader.Skip();
				return null;
			}

			// The attribute is read while still on the start tag, because ReadStartElement moves
			// into the children.
			string assemblyName = reader.GetAttribute("name");
			reader.ReadStartElement("assembly");
			reader.MoveToContent();
			ArrayList typeList = new ArrayList();

			while (reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "type" :
							typeList.Add(reader.GetAttribute("name"));
							
							// Ignore because we don't support method level inclusion
							IgnoreNode("type", reader);
							// IgnoreNode has already consumed the type element, so the trailing
							// Read is skipped here as well.
							continue;
		
						default :
							reader.Skip();
							break;
					}
				}

				reader.Read();
				reader.MoveToContent();
			}
			
			reader.ReadEndElement();
            // Type names keep their document order. The assembly name is null if the attribute is
            // missing.
            return new JITSettings.AssemblyInfo(assemblyName, (string[]) typeList.ToArray(typeof(string)));
		}

		/// <summary>
		/// Ignores the specified XML element..
		/// </summary>
		/// <param name="name">The XML element name.</param>
		/// <param name="reader">The XML reader.</param>
		private void IgnoreNode(string name, XmlReader reader)
		{			
			if (reader.IsEmptyElement)
			{
				reader.Skip();
				return;
			}

			// Everything between the tags is assumed to be whitespace. Any child element makes
			// ReadEndElement throw.
			reader.ReadStartElement(name);
			reader.ReadEndElement();
		}
	}
}
