/*
 * Stores the list as an Int32 count followed by six length-prefixed UTF-8 strings per entry: type
 * guid, plug-in name, plug-in version, package guid, package name, package version. Deserialize
 * reads them back in the same order and parses the guids and versions. Both the reader and the
 * writer leave the stream open for the caller.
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
	/// Reads and writes the MissingTypeInformation auxiliary: a list of MissingTypeInformation2.
	/// </summary>
	internal class MissingTypeInformation2ListFormatter : IFormatter
	{
		public SerializationBinder Binder { get; set; }
		public StreamingContext Context { get; set; }
		public ISurrogateSelector SurrogateSelector { get; set; }

		public object Deserialize(Stream serializationStream)
		{
			var list = new List<MissingTypeInformation2>();
			using (var reader = new BinaryReader(serializationStream, Encoding.UTF8, true))
			{
				int nCount = reader.ReadInt32();
				for (int i = 0; i < nCount; i++)
				{
					// C# evaluates arguments left to right, so the six reads match the order in
					// which Serialize writes the fields.
					list.Add(new MissingTypeInformation2(new Guid(reader.ReadString()), reader.ReadString(), new Version(reader.ReadString()),
						new Guid(reader.ReadString()), reader.ReadString(), new Version(reader.ReadString())));
				}
			}
			return list;
		}

		public void Serialize(Stream serializationStream, object graph)
		{
			var list = (IList<MissingTypeInformation2>)graph;
			using (var writer = new BinaryWriter(serializationStream, Encoding.UTF8, true))
			{
				writer.Write(list.Count);
				foreach (MissingTypeInformation2 m in list)
				{
					writer.Write(m.MissingTypeGuid.ToString());
					// A null name is written as an empty string, so it reads back as "", not null.
					writer.Write(m.PlugInName ?? string.Empty);
					// A null version is written as "0.0" and reads back as Version 0.0, not null.
					writer.Write((m.PlugInVersion ?? new Version()).ToString());
					writer.Write(m.OwningPackageId.ToString());
					writer.Write(m.OwningPackageName ?? string.Empty);
					writer.Write((m.OwningPackageVersion ?? new Version()).ToString());
				}
			}
		}
	}
}
