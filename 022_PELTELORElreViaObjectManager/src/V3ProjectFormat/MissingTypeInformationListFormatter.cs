/*
 * Stores the list as an Int32 count followed by four length-prefixed UTF-8 strings per entry: type
 * guid, package guid, package name, package version. Deserialize reads them in that order, and the
 * reader and writer leave the stream open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	/// <summary>
	/// Reads and writes the legacy SaveAsNotificationData auxiliary: a list of MissingTypeInformation.
	/// </summary>
	internal class MissingTypeInformationListFormatter : IFormatter
	{
		public SerializationBinder Binder { get; set; }
		public StreamingContext Context { get; set; }
		public ISurrogateSelector SurrogateSelector { get; set; }

		public object Deserialize(Stream serializationStream)
		{
			var list = new List<MissingTypeInformation>();
			using (var reader = new BinaryReader(serializationStream, Encoding.UTF8, true))
			{
				int nCount = reader.ReadInt32();
				for (int i = 0; i < nCount; i++)
				{
					// Arguments are evaluated left to right, so the reads follow the write order.
					list.Add(new MissingTypeInformation(new Guid(reader.ReadString()), new Guid(reader.ReadString()), reader.ReadString(), new Version(reader.ReadString())));
				}
			}
			return list;
		}

		public void Serialize(Stream serializationStream, object graph)
		{
			var list = (IList<MissingTypeInformation>)graph;
			using (var writer = new BinaryWriter(serializationStream, Encoding.UTF8, true))
			{
				writer.Write(list.Count);
				foreach (MissingTypeInformation m in list)
				{
					writer.Write(m.MissingTypeGuid.ToString());
					writer.Write(m.OwningPackageId.ToString());
					// A null package name is written as an empty string, so it reads back as "".
					writer.Write(m.OwningPackageName ?? string.Empty);
					// A null version is written as "0.0" and reads back as Version 0.0.
					writer.Write((m.OwningPackageVersion ?? new Version()).ToString());
				}
			}
		}
	}
}
