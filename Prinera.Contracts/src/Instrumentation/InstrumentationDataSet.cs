/*
 * Persists instrumentation as an XML file that holds one application identity and a list of
 * per-session records, and renders the same object as JSON for upload. LoadFrom falls back to
 * Create when the file is missing or unreadable, so callers get a fresh set rather than an
 * exception. Save logs failures through the resolved ILogger instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Contracts.Utilities;

namespace Prinera.Contracts.Instrumentation
{
	[Serializable]
	public class InstrumentationDataSet
	{
		public ApplicationInfo AppInfo { get; set; }
		public List<InstrumentationData> InstrumentationData { get; set; }

		public void Save(string file)
		{
			try
			{
				var serializer = new XmlSerializer(typeof(InstrumentationDataSet));
				// File.Create truncates any existing file, so each save replaces the whole stored
				// set.
				using (var stream = File.Create(file))
				{
					serializer.Serialize(stream, this);
				}
			}
			catch (Exception exception)
			{
				var logger = DependencyInjector.Resolve<ILogger>();
                logger.LogError("Exception saving InstrumentationDataSet", exception);
			}
		}

		public static InstrumentationDataSet LoadFrom(string file)
		{
			var logger = DependencyInjector.Resolve<ILogger>();
			try
			{
				if (File.Exists(file) == false)
				{
					logger.Log(file + " doesn't exist");
					// A fresh set gets a new random AppID, so the next upload after a missing file
					// carries a different identity.
					return Create();
				}

				var serializer = new XmlSerializer(typeof(InstrumentationDataSet));
                
				using (var stream = File.OpenRead(file))
				{
					return serializer.Deserialize(stream) as InstrumentationDataSet;
				}
			}
			catch (Exception exception)
			{
                logger.LogError("Exception loading Instrumentation Data", exception);
				// The same fallback covers corrupt XML; the unreadable contents are replaced at
				// the next Save.
				return Create();
			}
		}

        public static InstrumentationDataSet Create()
        {
            var data = new InstrumentationDataSet();
            data.AppInfo = new ApplicationInfo()
            {
                AppID = Guid.NewGuid().ToString(),
                Partner = DependencyInjector.Resolve<IInformation>().ExtensionInfo().Partner,
                Platform = "WINDOWS"
            };

            // Starts with one record for the current session, built from live settings and machine
            // data.
            data.InstrumentationData = new List<InstrumentationData>()
            {
                Instrumentation.InstrumentationData.Create()
            };
            
            return data;
        }

		public string ToJson()
		{
			var encoder = new JavaScriptSerializer();
			// Wraps the set in an anonymous object, giving JSON shaped as
			// {"d":{"AppInfo":...,"InstrumentationData":[...]}}.
			var serialized = encoder.Serialize(new
			{
				d = this
			});
            
			return serialized;
		}
	}
}
