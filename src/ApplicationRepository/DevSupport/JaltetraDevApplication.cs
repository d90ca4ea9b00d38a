/*
 * Serializable value that groups an application, a version, a version manifest and a path string;
 * XmlType puts it in a fixed XML namespace.
 */
using System;
using System.Xml.Serialization;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository.DevSupport {
	/// <summary>
	/// Summary description for JaltetraDevApplication.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://talrotro.com/SmartClient/Deployment/2004/07/15")]
	public struct JaltetraDevApplication	{
		public JaltetraApplication Application;
		public JaltetraVersion	Version;
		public VersionManifest VersionManifest;
		public string StreamFilesFromPath;
	}
}
