using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.GVLObject;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>
	/// The application object: the node of a PLC logic (or of a parent application) under which the
	/// code of one PLC application lives, e.g. its task configuration and its POUs. It gives the build
	/// the code of the network variable lists of the application.
	/// </summary>
	[TypeGuid(TYPEGUID)]
	[StorageVersion("3.3.0.0")]
	public class ApplicationObject : GenericObject2, IApplicationObject, IOnlineApplicationObject, ILanguageModelProvider
	{
		private const string TYPEGUID = "{2BB4C616-7E98-4C2C-9D9E-7167725F7191}";

		private IMetaObject _metaObject;

		public IMetaObject MetaObject
		{
			get { return _metaObject; }
			set { _metaObject = value; }
		}

		public Guid Namespace
		{
			get { return Guid.Empty; }
		}

		public IEmbeddedObject[] EmbeddedObjects
		{
			get { return null; }
		}

		public IUniqueIdGenerator UniqueIdGenerator
		{
			get { return null; }
		}

		public bool CheckName(string stName)
		{
			return !string.IsNullOrEmpty(stName);
		}

		public bool CanRename
		{
			get { return true; }
		}

		public string GetPositionText(long nPosition)
		{
			return _metaObject != null ? _metaObject.Name : string.Empty;
		}

		/// <summary>An application sits below a device, a PLC logic or another application.</summary>
		public bool AcceptsParentObject(IObject parentObject)
		{
			return parentObject != null && !(parentObject is IApplicationObject && parentObject == this);
		}

		public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
		{
			return null;
		}

		public bool AcceptsChildObject(Type childObjectType)
		{
			return true;
		}

		public int CheckRelationships(IObject parentObject, IObject[] childObjects)
		{
			return 0;
		}

		/// <summary>The application this one lies directly under, or Guid.Empty below a PLC logic.</summary>
		public Guid ParentApplicationGuid
		{
			get
			{
				if (_metaObject == null || _metaObject.ParentObjectGuid == Guid.Empty
					|| !APEnvironment.ObjectMgr.ExistsObject(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid))
					return Guid.Empty;
				IMetaObjectStub parent = APEnvironment.ObjectMgr.GetMetaObjectStub(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid);
				return typeof(IApplicationObject).IsAssignableFrom(parent.ObjectType) ? parent.ObjectGuid : Guid.Empty;
			}
		}

		/// <summary>
		/// The network-variable code of the lists of this application (below it, not below a child
		/// application), one NetVarProtocol per protocol: the declarations of its blocks with the
		/// errors of the lists in a global variable list, and the start and end code of each task of
		/// the application. Null when the application has no list.
		/// </summary>
		public string GetLanguageModel()
		{
			if (_metaObject == null)
				return null;
			List<NetVarObject> lists = new List<NetVarObject>();
			List<string> tasks = new List<string>();
			CollectNetVarListsAndTasks(_metaObject.ObjectGuid, lists, tasks);
			if (lists.Count == 0)
				return null;

			ICompileContext context = APEnvironment.LanguageModelMgr.GetCompileContext(_metaObject.ObjectGuid);
			bool bMotorolaByteOrder = context != null && context.Codegenerator != null && context.Codegenerator.MotorolaByteOrder;
			StringWriter output = new StringWriter();
			XmlTextWriter xmlwriter = new XmlTextWriter(output);
			xmlwriter.WriteStartElement("language-model");
			xmlwriter.WriteAttributeString("application-id", _metaObject.ObjectGuid.ToString());
			foreach (IGrouping<string, NetVarObject> group in lists.GroupBy(GetProtocolName, StringComparer.OrdinalIgnoreCase))
			{
				StringBuilder sbInterface = new StringBuilder();
				StringBuilder sbErrors = new StringBuilder();
				INetVarProtocolProvider provider = APEnvironment.NetVarProtocols.FirstOrDefault(p => string.Equals(p.ProtocolName, group.Key, StringComparison.OrdinalIgnoreCase));
				if (provider == null)
				{
					foreach (NetVarObject list in group)
						AppendError(sbErrors, list.ObjectGuid, Helper.I18N("UnknownNetVarProtocol", group.Key));
				}
				else
				{
					// The manager block is given the packet size where it has an input for it.
					bool bPassPacketSizeToLib = provider.Library.FindNetVarManager()?[NetVarProtocol.COMPO_PACKETSIZE] != null;
					NetVarProtocol protocol = new NetVarProtocol(group.Key, provider.TargetSettings, provider.Library, bMotorolaByteOrder, bPassPacketSizeToLib);
					foreach (NetVarObject list in group)
					{
						string stError;
						if (!protocol.AddObject(list, out stError))
							AppendError(sbErrors, list.ObjectGuid, stError);
					}
					// The managers get their names here, so the task code comes after.
					protocol.AddGlobalDefinitions(this, sbInterface, sbErrors);
					foreach (string stTask in tasks)
					{
						ArrayList alStartCode = new ArrayList();
						ArrayList alEndCode = new ArrayList();
						protocol.AddTaskStartCode(stTask, alStartCode);
						protocol.AddTaskEndCode(stTask, alEndCode);
						WriteTaskCode(xmlwriter, "task-start-code", stTask, alStartCode);
						WriteTaskCode(xmlwriter, "task-end-code", stTask, alEndCode);
					}
				}
				string stName = "__NetVars_" + group.Key.Replace(" ", "_").Replace(".", "_");
				xmlwriter.WriteStartElement("global-interface");
				xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
				xmlwriter.WriteAttributeString("id", GuidHelper.CreateNameBasedGuid(new Guid(TYPEGUID), _metaObject.ObjectGuid, stName).ToString());
				xmlwriter.WriteAttributeString("name", stName);
				xmlwriter.WriteElementString("interface", sbErrors + "\r\nVAR_GLOBAL\r\n" + sbInterface + "END_VAR\r\n");
				xmlwriter.WriteEndElement();
			}
			xmlwriter.WriteEndElement();
			xmlwriter.Flush();
			xmlwriter.Close();
			return output.ToString();
		}

		/// <summary>The network variable lists and the tasks below the object, not those of a child application.</summary>
		private void CollectNetVarListsAndTasks(Guid objectGuid, List<NetVarObject> lists, List<string> tasks)
		{
			foreach (Guid guid in APEnvironment.ObjectMgr.GetMetaObjectStub(_metaObject.ProjectHandle, objectGuid).SubObjectGuids)
			{
				IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(_metaObject.ProjectHandle, guid);
				if (typeof(IApplicationObject).IsAssignableFrom(stub.ObjectType))
					continue;
				if (typeof(NetVarObject).IsAssignableFrom(stub.ObjectType))
					lists.Add((NetVarObject)APEnvironment.ObjectMgr.GetObjectToRead(_metaObject.ProjectHandle, guid).Object);
				else if (typeof(ITaskObject).IsAssignableFrom(stub.ObjectType))
					tasks.Add(stub.Name);
				CollectNetVarListsAndTasks(guid, lists, tasks);
			}
		}

		private static string GetProtocolName(NetVarObject list)
		{
			string stProtocol;
			if (list.NetVarProperties == null || !list.NetVarProperties.GetParameterValue(NetVarManager.PARAM_PROTOCOL, out stProtocol) || stProtocol == null)
				return string.Empty;
			return stProtocol.Trim();
		}

		private static void AppendError(StringBuilder sbErrors, Guid objectGuid, string stError)
		{
			sbErrors.Append("\r\n" + NetVarLanguageModel.GetMessageGuidPragma(objectGuid));
			sbErrors.Append("\r\n" + NetVarLanguageModel.GetErrorPragma(stError));
		}

		/// <summary>The code that runs at the start or the end of the task, where there is some.</summary>
		private static void WriteTaskCode(XmlTextWriter xmlwriter, string stElement, string stTask, ArrayList alCode)
		{
			if (alCode.Count == 0)
				return;
			xmlwriter.WriteStartElement(stElement);
			xmlwriter.WriteAttributeString("task", stTask);
			xmlwriter.WriteElementString("body", string.Join("\r\n", alCode.Cast<string>()));
			xmlwriter.WriteEndElement();
		}
	}
}
