using System;
using System.Xml;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// The profiling part of a task configuration's language model: the profiler's global
	/// variables when the device supports profiling; otherwise their models are removed.
	/// </summary>
	internal class ProfilerConfigObject
	{
		private readonly TaskConfigObject _tco;

		public ProfilerConfigObject(TaskConfigObject tco)
		{
			_tco = tco;
		}

		public void GenerateCode(XmlTextWriter xmlwriter)
		{
			int nProjectHandle = _tco.MetaObject.ProjectHandle;
			if (!_tco.ProfilingSupported())
			{
				foreach (Guid guid in new Guid[] { _tco.PROFILER_GLOBAL_VARS_GUID, _tco.PROFILER_INIT_CODE_GUID, _tco.PROFILER_CYCLE_CODE_GUID, _tco.PROFILER_FB_GUID })
				{
					if (guid != Guid.Empty)
						APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(nProjectHandle, guid);
				}
				return;
			}
			xmlwriter.WriteStartElement("global-interface");
			xmlwriter.WriteAttributeString("object-id", _tco.MetaObject.ObjectGuid.ToString());
			xmlwriter.WriteAttributeString("id", _tco.PROFILER_GLOBAL_VARS_GUID.ToString());
			xmlwriter.WriteAttributeString("name", "__Profiler");
			xmlwriter.WriteElementString("interface", "{attribute 'hide'}\r\nVAR_GLOBAL\r\n\t__dwProfilerTaskIndex: DWORD;\r\nEND_VAR\r\n");
			xmlwriter.WriteEndElement();
		}
	}
}
