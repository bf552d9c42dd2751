/*
 * Reads .NET assemblies as raw metadata through PEReader and MetadataReader, builds AssemblyInfo
 * and TypeInfo models from them, and writes those models as indented XML reports. Each public
 * entry point either parses a fixed list of files or calls Analyze, which follows assembly
 * references breadth-first from one root file. It then calls UpdateBaseTypes to fold inherited
 * interfaces and members into each type, and hands the result to the Dump* writers. All of these
 * share the static SortResults flag and the static type providers, whose flags are set and reset
 * around decoding. Failures are caught at the entry points and written to a separate exception
 * file, with a "BIFE|" prefix for BadImageFormatException in most paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text;
using System.Xml;
using PELTELOR.ElreVia.Utilities;
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.InteropServices;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Stateless apart from SortResults and the shared decoding providers, so every call leaves its
	/// result only in the output and exception files it is given.
	/// </summary>
	public static class AssemblyAnalyzer
	{
		/// <summary>
		/// When true, the writers order enum members, interface names, failed dependencies, license
		/// infos, GAC components and class checksum members by text. DumpLogEntries then writes an
		/// empty LogEntries element. ProcessType also keeps the non-public interface types of
		/// interface assemblies.
		/// </summary>
		public static bool SortResults { get; set; }

		/// <summary>
		/// Parses each listed file that exists, without following its references, resolves base
		/// types inside the set, and writes one InterfaceComponents document. Missing files are
		/// skipped without a log entry. Two files with the same assembly full name make
		/// Dictionary.Add throw, which ends up in the general catch.
		/// </summary>
		public static bool DumpInterfaceComponentsBundle(IEnumerable<string> interfaceComponents, string stCommonFolder, string stOutputFile, string stExceptionFile)
		{
			var interfaceAssemblies = new Dictionary<string,AssemblyInfo>();

			// The constructor flag is the same value that DumpPlugInInfoBundle passes as
			// disableReferenceChecks.
			var logEntries = new LogEntryList(true);

			try
			{
				foreach (var itf in interfaceComponents)
				{
					if (AuthFile.Exists(itf))
					{
						// isMainPlugin is false, so a plug-in assembly found in this list is
						// logged as a directly referenced plug-in.
						var componentInfo = ProcessAssembly(false, itf, true, logEntries);
						if(componentInfo != null)
							interfaceAssemblies.Add(componentInfo.FullName, componentInfo);
					}
				}

				foreach (var ai in interfaceAssemblies.Values)
				{
					// The assembly is passed as its own externalAssembly, so base types without an
					// assembly scope are looked up in that same assembly. The framework set is
					// empty here, so an unresolved base type in an unknown assembly is always
					// logged.
					UpdateBaseTypes(ai, ai, interfaceAssemblies, new HashSet<string>(), logEntries);
				}

				// The output is opened only after every assembly has been parsed, so a parse
				// failure leaves no partial XML. FileMode.Create truncates an existing file.
				using (var fs = new AuthFileStream(stOutputFile, FileMode.Create, FileAccess.Write))
				using (var xmlWriter = new XmlTextWriter(fs, Encoding.UTF8))
				{
					xmlWriter.Formatting = Formatting.Indented;
					DumpInterfaceComponents(interfaceAssemblies.Values, true, logEntries, stCommonFolder, xmlWriter);
				}
				return true;
			}
			catch (BadImageFormatException e)
			{
				// The BIFE| prefix lets the caller tell a non-.NET or corrupt image apart from
				// other failures. FileMode.Create truncates, so no bytes from a previous run stay
				// behind.
				using (var fs = new AuthFileStream(stExceptionFile, FileMode.Create, FileAccess.Write))
				using (var sw = new StreamWriter(fs))
				{
					sw.Write("BIFE|" + Helper.GetExceptionText(e));
				}
				return false;
			}
			catch (Exception e)
			{
				using (var fs = new AuthFileStream(stExceptionFile, FileMode.Create, FileAccess.Write))
				using (var sw = new StreamWriter(fs))
				{
					// Failures other than a bad image are written without a prefix, which is how
					// the caller tells the two cases apart.
					sw.Write(Helper.GetExceptionText(e));
				}
				return false;
			}
		}

		/// <summary>
		/// Runs the full reference analysis from one interface assembly so that base types can be
		/// resolved. It then writes only that assembly's identity and its TypeInformation elements
		/// with checksums, and drops the log entries and failed-dependency lists.
		/// </summary>
		public static bool DumpInterfaceChecksums(string stInterfacePath, string stCommonFolder, string stOutputFile, string stExceptionFile, string[] gacSearchPath)
		{
			try
			{
				// The interface's own directory is the probing base for its references.
				var stBaseDir = Path.GetDirectoryName(stInterfacePath);
				var failedDependencies = new Dictionary<string, string>();
				var failedButFoundInGac = new HashSet<string>();
				var analyzedAssms = Analyze(stInterfacePath, stBaseDir, true, gacSearchPath, new LogEntryList(false), failedDependencies, failedButFoundInGac);
				// Analyze enqueues and processes the root path first, so an entry whose Location
				// equals this exact path string is expected. First throws if none matches.
				var interfaceAssembly = analyzedAssms.Values.First(ai => ai.Location == stInterfacePath);
				// XmlTextWriter with a null encoding writes UTF-8. No WriteStartDocument is
				// called, so no XML declaration is emitted.
				using (var fs = new AuthFileStream(stOutputFile, FileMode.Create, FileAccess.Write))
				using (var xmlWriter = new XmlTextWriter(fs, null))
				{
					xmlWriter.Formatting = Formatting.Indented;
					xmlWriter.WriteStartElement("InterfaceInformation");

					if (interfaceAssembly != null)
					{
						xmlWriter.WriteElementString("AssemblyName", interfaceAssembly.FullName);
						xmlWriter.WriteElementString("CodeBase", interfaceAssembly.Location);
						// The architecture is read again through the runtime's AssemblyName here,
						// not from the value that ProcessAssembly derived from the PE headers.
						var asmName = AssemblyName.GetAssemblyName(interfaceAssembly.Location);
						xmlWriter.WriteElementString("ProcessorArchitecture", asmName.ProcessorArchitecture.ToString());
						xmlWriter.WriteElementString("RuntimeVersion", interfaceAssembly.RuntimeVersion);
						xmlWriter.WriteStartElement("TypeInfos");
						foreach (var ti in interfaceAssembly.Types)
						{
							// bInterfaceComponent is true, so types without a TypeGuid are written
							// as well.
							DumpTypeInfo(ti, true, false, xmlWriter);
						}
						xmlWriter.WriteEndElement();
					}

					xmlWriter.WriteEndElement();
				}
				return true;
			}
			catch (BadImageFormatException e)
			{
				using (var fs = new AuthFileStream(stExceptionFile, FileMode.Create, FileAccess.Write))
				using (var sw = new StreamWriter(fs))
				{
					sw.Write("BIFE|" + Helper.GetExceptionText(e));
				}
				return false;
			}
			catch (Exception e)
			{
				using (var fs = new AuthFileStream(stExceptionFile, FileMode.Create, FileAccess.Write))
				using (var sw = new StreamWriter(fs))
				{
					sw.Write(Helper.GetExceptionText(e));
				}
				return false;
			}
		}

		/// <summary>
		/// Writes one TypeInformation element with the GUID, the converted name, optional
		/// system-interface and forwarding data, and a kind-specific checksum or enum list,
		/// followed by the implemented interface names. For class and struct the checksum is the
		/// joined member text. For interfaces and delegates it is an integer hash, and for enums it
		/// is the list of released members.
		/// </summary>
		private static void DumpTypeInfo(TypeInfo typeInfo, bool bInterfaceComponent, bool forwarded, XmlTextWriter xmlWriter)
		{
			// A plug-in type without TypeGuidAttribute produces nothing at all, while the same
			// type in an interface component is written with an empty GUID.
			if (typeInfo.TypeGuid == Guid.Empty && !bInterfaceComponent) return;

			xmlWriter.WriteStartElement("TypeInformation");
			xmlWriter.WriteElementString("TypeGuid", typeInfo.TypeGuid.ToString());
			xmlWriter.WriteElementString("TypeName", Helper.ConvertTypeToOldStyle(typeInfo.FullName));

			// ci is null for every type that is not a ClassInfo; the Class case below passes it to
			// CalculateClassChecksum.
			var ci = typeInfo as ClassInfo;
			if (ci != null && ci.SystemInterface != null)
			{
				xmlWriter.WriteElementString("SystemItf", ci.SystemInterface);
			}
			// forwarded is true only when DumpInterfaceComponents writes a type that another
			// interface assembly defines. The element then names that defining assembly.
			if (forwarded)
			{
				xmlWriter.WriteElementString("TypeForwardedTo", typeInfo.AssemblyInfo.FullName);
			}
			if (!string.IsNullOrEmpty(typeInfo.APTypeForwardFrom))
			{
				xmlWriter.WriteElementString("TypeForwardedFrom", typeInfo.APTypeForwardFrom);
			}

			switch (typeInfo.Type)
			{
				case FoundType.Class:
					// An empty or null checksum, for an unreleased class or one without members,
					// writes no Checksum element.
					var checksum = CalculateClassChecksum(ci);
					if (!string.IsNullOrEmpty(checksum))
					{
						xmlWriter.WriteStartElement("Checksum");
						xmlWriter.WriteAttributeString("kind", "Class");
						xmlWriter.WriteString(checksum);
						xmlWriter.WriteEndElement();
					}
					break;
				case FoundType.Struct:
					// Structs use the same member-list format as classes and are tagged with the
					// same kind attribute.
					var structChecksum = CalculateClassChecksum(typeInfo as StructInfo);
					if (!string.IsNullOrEmpty(structChecksum))
					{
						xmlWriter.WriteStartElement("Checksum");
						xmlWriter.WriteAttributeString("kind", "Class");
						xmlWriter.WriteString(structChecksum);
						xmlWriter.WriteEndElement();
					}
					break;
				case FoundType.Interface:
					var itfChecksum = CalculateInterfaceChecksum(typeInfo as InterfaceInfo);
					// Null means the interface is not marked released. The int is written with the
					// invariant culture, so a negative hash keeps its plain minus sign.
					if (itfChecksum != null)
					{
						xmlWriter.WriteStartElement("Checksum");
						xmlWriter.WriteAttributeString("kind", "Interface");
						xmlWriter.WriteString(itfChecksum.Value.ToString(CultureInfo.InvariantCulture));
						xmlWriter.WriteEndElement();
					}
					break;
				case FoundType.Enum:
					var ei = (EnumInfo)typeInfo;
					// Only fields that carried the released-enum-member attribute were stored by
					// ProcessEnumValues, so an enum without any yields an empty
					// ReleasedEnumMembers element.
					xmlWriter.WriteStartElement("ReleasedEnumMembers");
					IEnumerable<KeyValuePair<string, string>> enumMembers = ei.Values;

					if (SortResults)
						enumMembers = ei.Values.OrderBy(kvp => kvp.Key);
					foreach (var em in enumMembers)
					{
						xmlWriter.WriteStartElement("EnumMember");
						xmlWriter.WriteAttributeString("Name", em.Key);
						xmlWriter.WriteAttributeString("Value", em.Value);
						xmlWriter.WriteEndElement();
					}
					xmlWriter.WriteEndElement();
					break;
				case FoundType.Delegate:
					var di = typeInfo as DelegateInfo;
					var delChecksum = CalculateDelegateChecksum(di);
					if (delChecksum != null)
					{
						xmlWriter.WriteStartElement("Checksum");
						xmlWriter.WriteAttributeString("kind", "Delegate");
						xmlWriter.WriteString(delChecksum.Value.ToString(CultureInfo.InvariantCulture));
						xmlWriter.WriteEndElement();
					}
					break;
			}

			xmlWriter.WriteStartElement("ItfTypes");
			// Without sorting, itfTypes is the type's own list. With sorting, it is a new list, so
			// the stored order is left alone.
			var itfTypes = typeInfo.InterfaceRefNames;

			if (SortResults)
				itfTypes = typeInfo.InterfaceRefNames.OrderBy(p => Helper.ConvertTypeToOldStyle(p)).ToList();
			foreach (var iTypeRef in itfTypes)
			{
				xmlWriter.WriteElementString("ItfType", Helper.ConvertTypeToOldStyle(iTypeRef));
			}
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Breadth-first walk over assembly references starting at assemblyPath. Each dequeued path
		/// is parsed once and stored under its full name. References are probed on disk, with the
		/// GAC as a fallback, and are enqueued only if found. Framework-token references are only
		/// recorded, and unfound ones go to failedDependencies. Base types are then merged,
		/// interface assemblies first and the root last.
		/// </summary>
		private static Dictionary<string, AssemblyInfo> Analyze(string assemblyPath, string baseDir, bool includeTypeInfos, string[] gacSearchPaths, LogEntryList logEntries, 
			Dictionary<string, string> failedDependencies, HashSet<string> failedButFoundInGac)
		{
			var unprocessedAssemblies = new Queue<string>();
			// Holds full names of references already enqueued but not yet parsed, so two
			// assemblies that reference the same name enqueue it once.
			var processedAssemblies = new HashSet<string>();
			var result = new Dictionary<string, AssemblyInfo>();
			// Framework references are only remembered, never parsed. UpdateBaseTypesRecursive
			// uses this set to suppress errors for types it cannot find in them.
			var knownFrameworkAssms = new HashSet<string>(); // just for performance

			unprocessedAssemblies.Enqueue(assemblyPath);
			while (unprocessedAssemblies.Count > 0)
			{
				string currentAsmPath = unprocessedAssemblies.Dequeue();
				// Different reference names can probe to the same file, so the location is
				// compared case-insensitively before parsing it again.
				if (result.Values.Any(p => p.Location.Equals(currentAsmPath, StringComparison.InvariantCultureIgnoreCase)))
				{
					continue;
				}
				// Only the root counts as the main plug-in; every other parsed plug-in is logged
				// as a forbidden direct reference.
				var ai = ProcessAssembly(currentAsmPath == assemblyPath, currentAsmPath, includeTypeInfos, logEntries);
				// Two files that report the same full name make Add throw; the exception leaves
				// Analyze and is handled by the calling entry point.
				result.Add(ai.FullName, ai);
				// Once the name is in result, result.ContainsKey covers the duplicate check for
				// it.
				processedAssemblies.Remove(ai.FullName);

				// Enqueue all referenced assemblies which were not loaded, yet
				foreach (var refAsmFullName in ai.AssemblyReferences)
				{
					if (!result.ContainsKey(refAsmFullName) && !processedAssemblies.Contains(refAsmFullName))
					{
						AssemblyName refAsmName = new AssemblyName(refAsmFullName);
						if (Helper.IsFrameworkKeyToken(refAsmName))
						{
							knownFrameworkAssms.Add(refAsmName.FullName);
							continue;
						}

						string foundReferencedAsmPath = null;
						// An empty token marks an unsigned reference, whose version cannot be told
						// apart on disk.
						bool bHasKeyToken = refAsmName.GetPublicKeyToken().Length != 0;
						foreach (var possAsmPath in Helper.CreateProbingPaths(baseDir, refAsmName, gacSearchPaths))
						{
							if (AuthFile.Exists(possAsmPath))
							{
								foundReferencedAsmPath = possAsmPath;
								// GetAssemblyName throws BadImageFormatException for a file that
								// is not an assembly. That ends the whole analysis and reaches the
								// caller's BIFE handler.
								AssemblyName foundAssmName = AssemblyName.GetAssemblyName(possAsmPath);
								if (!bHasKeyToken)
								{
									// References to assemblies without public key token cannot be version-checked because the name is the same all the time
									break;
								}
								if (bHasKeyToken && refAsmName.Version == foundAssmName.Version)
								{
									// When referencing an assembly WITH public key token, the version must match.
									// Broken installations (or multiple installed Automation Server SDKs) can lead to that situation
									break;
								}
							}
						}
						if (foundReferencedAsmPath != null)
						{
							processedAssemblies.Add(refAsmFullName);
							unprocessedAssemblies.Enqueue(foundReferencedAsmPath);
						}
						else
						{
							// The file system gave nothing. A signed non-framework reference is
							// then tried through the runtime, and an unsigned one is an immediate
							// error. Both outcomes end up in failedDependencies.
							var tokenFromFullAsmName = refAsmName.GetPublicKeyToken();
							if (tokenFromFullAsmName != null && tokenFromFullAsmName.Length != 0 && !Helper.IsFrameworkKeyToken(refAsmName))
							{
								var strErrorMsg = "Did not find any matching assembly in the search path while searching for " + refAsmName.FullName + ".";
								try
								{
									// Assembly.Load loads the assembly into the running process.
									// Its Location is enqueued and parsed like a probed file, and
									// the entry is still recorded as failed but found in the GAC.
									foundReferencedAsmPath = Assembly.Load(refAsmName.FullName).Location;	 //use CLI to locate the assembly in the GAC with the csc.exe assembly search algorithm
									strErrorMsg += " However, the Assembly was found in the Global Assembly Cache.";
									failedButFoundInGac.Add(refAsmName.FullName);
									logEntries.AddWarning(strErrorMsg);
									processedAssemblies.Add(refAsmFullName);
									unprocessedAssemblies.Enqueue(foundReferencedAsmPath);
								}
								catch
								{
									logEntries.AddReferenceCheckProblem(strErrorMsg);
								}
								// Indexer assignment, so a dependency missed from several
								// assemblies is listed once, with the last message.
								failedDependencies[refAsmName.FullName] = strErrorMsg;
							}
							else
							{
								var errorMsg = "Error: No assembly found for: " + refAsmFullName;
								logEntries.AddReferenceCheckProblem(errorMsg);
								failedDependencies[refAsmFullName] = errorMsg;
							}
						}
					}
				}
			}

			// Second round: get base type and interface information for all classes found in all analyzed packages
			var analyzedAssembly = result.Values.First(ai => ai.Location == assemblyPath);
			// Interface assemblies are updated against themselves before the root. When the root's
			// base type lives in one of them, the copied base already holds its own inherited
			// interfaces and members.
			foreach (var ai in result.Values.Where(ai => ai.IsInterface))
			{
				UpdateBaseTypes(ai, ai, result, knownFrameworkAssms, logEntries);
			}
			// externalAssembly is null for the root, so its non-reference base types are looked up
			// in the root itself.
			UpdateBaseTypes(analyzedAssembly, null, result, knownFrameworkAssms, logEntries);
			return result;
		}

		/// <summary>
		/// Analyzes every plug-in file on its own and merges the results, keeping the first
		/// AssemblyInfo per full name. It writes one PlugInInformationBundle document with all
		/// plug-ins, the shared interface and GAC components, license infos, log entries and failed
		/// dependencies. commonFolder is the probing directory, while the first plug-in's directory
		/// becomes the base for module paths.
		/// </summary>
		public static bool DumpPlugInInfoBundle(IEnumerable<string> pluginFiles, string commonFolder, string outputFile, string exceptionFile, string[] gacSearchPath, bool disableReferenceChecks = false, bool includeTypeInfos = true)
		{
			string stCommonFolder = null;
			var logEntries = new LogEntryList(disableReferenceChecks);
			var failedDependencies = new Dictionary<string, string>();
			var failedButFoundInGac = new HashSet<string>();

			// Keyed by assembly full name across all analysis runs.
			IDictionary<string, AssemblyInfo> result = new Dictionary<string, AssemblyInfo>();
			Dictionary<string, Exception> exceptions = new Dictionary<string, Exception>();
			try
			{
				using (var fs = new AuthFileStream(outputFile, FileMode.Create, FileAccess.Write))
				using (var xmlWriter = new XmlTextWriter(fs, null))
				{
					xmlWriter.Formatting = Formatting.Indented;
					foreach (var plugin in pluginFiles)
					{
						try
						{
							// Set once from the first plug-in in the sequence, even if that
							// plug-in's analysis later fails.
							if (string.IsNullOrEmpty(stCommonFolder))
							{
								stCommonFolder = Path.GetDirectoryName(plugin);
							}
							// Analyze builds its whole dictionary before this loop starts, so a
							// plug-in that throws adds nothing to result.
							foreach (var analyzedPlugin in Analyze(plugin, commonFolder, includeTypeInfos, gacSearchPath, logEntries, failedDependencies, failedButFoundInGac))
							{
								// We may have several analysis runs on different files that return the same already built Components
								// same analysis result because they all include e.g. Mscorlib.dll
								// Eg: Plugin1.dll => [Plugin1.dll, InterfaceItf.dll, GACApi.dll, Mscorlib.dll]
								// Eg: Plugin2.dll => [Plugin1.dll, InterfaceItf.dll, GACApi.dll, Mscorlib.dll, Plugin2.dll]
								// Important: Keep first one!
								if(!result.ContainsKey(analyzedPlugin.Key))
									result.Add(analyzedPlugin);
							}
						}
						catch (Exception e)
						{
							// Failures are collected per plug-in path so the remaining plug-ins
							// are still analyzed and the XML is still written.
							exceptions[plugin] = e;
						}
					}
					xmlWriter.WriteStartElement("PlugInInformationBundle");
					xmlWriter.WriteStartElement("PlugInComponents");
					// Each plug-in's related files are resolved against its own directory.
					foreach (var pluginInfo in result.Values.Where(p => p.IsPlugin))
					{
						xmlWriter.WriteStartElement("PlugInInformation");
						DumpSinglePlugInInfo(pluginInfo, includeTypeInfos, xmlWriter);
						DumpRelatedFiles(xmlWriter, pluginInfo, logEntries, Path.GetDirectoryName(pluginInfo.Location));
						xmlWriter.WriteEndElement();
					}
					xmlWriter.WriteEndElement();
					// Interface and GAC assemblies shared by several plug-ins appear once, because
					// result keeps one entry per full name.
					DumpInterfaceComponents(result.Values.Where(p => p.IsInterface), includeTypeInfos, logEntries, stCommonFolder, xmlWriter);
					DumpGacComponents(result.Values.Where(p => p.IsGAC), logEntries, stCommonFolder, xmlWriter);

					DumpDependentLicenseAgreementResourceInfos(result.Where(ai => ai.Value.IsInterface || ai.Value.IsGAC).ToDictionary(p => p.Key, p => p.Value), xmlWriter);
					DumpLogEntries(logEntries, xmlWriter);
					DumpFailedDependencies(failedDependencies, failedButFoundInGac, xmlWriter);
					xmlWriter.WriteEndElement();
				}
			}
			catch (Exception e)
			{
				// An exception outside the per-plug-in loop, such as an I/O error on the output
				// file, is written as its message only.
				using (var fs = new AuthFileStream(exceptionFile, FileMode.Create, FileAccess.Write))
				using (var sw = new StreamWriter(fs))
				{
					sw.Write(e.Message);
				}
				return false;
			}
			// Written after the XML is complete, so a true output file can exist next to a false
			// return. Each line is the plug-in path, a colon, an optional "BIFE|" and the
			// exception text. For example, a bad image A.dll gives "A.dll:BIFE|" followed by the
			// text.
			if (exceptions.Any())
			{
				using (var fs = new AuthFileStream(exceptionFile, FileMode.Create, FileAccess.Write))
				using (var sw = new StreamWriter(fs))
					foreach (var pair in exceptions)
					{
						var strException = pair.Value is BadImageFormatException
							? pair.Key + ":" + "BIFE|" + Helper.GetExceptionText(pair.Value)
							: pair.Key + ":" + Helper.GetExceptionText(pair.Value);

						sw.WriteLine(strException);
					}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Single-plug-in variant of the bundle. It uses the plug-in's own directory both for
		/// probing references and for resolving module and related-file paths, and writes a
		/// PlugInInformation root with the same sections the bundle writes per plug-in.
		/// </summary>
		public static bool DumpPlugInInfo(string stPlugInPath, string stCommonFolder, string stOutputFile, string stExceptionFile, string[] gacSearchPath, bool bDisableReferenceChecks = false, bool includeTypeInfos = true)
		{
			var baseDir = Path.GetDirectoryName(stPlugInPath);
			var logEntries = new LogEntryList(bDisableReferenceChecks);
			var failedDependencies = new Dictionary<string, string>();
			var failedButFoundInGac = new HashSet<string>();
			try
			{
				Dictionary<string, AssemblyInfo> analyzedAssms = Analyze(stPlugInPath, baseDir, includeTypeInfos, gacSearchPath, logEntries, failedDependencies, failedButFoundInGac);
				// The root is matched by the exact path string passed in, which Analyze processed
				// first.
				var pluginAssm = analyzedAssms.Values.First(ai => ai.Location == stPlugInPath);

				using (var fs = new AuthFileStream(stOutputFile, FileMode.Create, FileAccess.Write))
				using (var xmlWriter = new XmlTextWriter(fs, Encoding.UTF8))
				{
					xmlWriter.Formatting = Formatting.Indented;
					xmlWriter.WriteStartElement("PlugInInformation");

					DumpSinglePlugInInfo(pluginAssm, includeTypeInfos, xmlWriter);
					DumpRelatedFiles(xmlWriter, pluginAssm, logEntries, baseDir);
					DumpInterfaceComponents(analyzedAssms.Values.Where(ai => ai.IsInterface), includeTypeInfos, logEntries, baseDir, xmlWriter);
					DumpGacComponents(analyzedAssms.Values.Where(ai => ai.IsGAC), logEntries, baseDir, xmlWriter);
					DumpDependentLicenseAgreementResourceInfos(analyzedAssms.Where(ai => ai.Value.IsInterface || ai.Value.IsGAC).ToDictionary(p => p.Key, p => p.Value), xmlWriter);
					DumpLogEntries(logEntries, xmlWriter);
					DumpFailedDependencies(failedDependencies, failedButFoundInGac, xmlWriter);

					xmlWriter.WriteEndElement();
				}
				return true;
			}
			catch (BadImageFormatException e)
			{
				using (var fs = new AuthFileStream(stExceptionFile, FileMode.Create, FileAccess.Write))
				using (var sw = new StreamWriter(fs))
				{
					sw.Write("BIFE|" + Helper.GetExceptionText(e));
				}
				return false;
			}
			catch (Exception e)
			{
				using (var fs = new AuthFileStream(stExceptionFile, FileMode.Create, FileAccess.Write))
				using (var sw = new StreamWriter(fs))
				{
					// BadImageFormatException is handled above, so only the message of other
					// failures reaches the file.
					sw.Write(e.Message);
				}
				return false;
			}
		}

		/// <summary>
		/// Writes the plug-in's identity, the optional assembly metadata, license protection lists,
		/// the GUID and version pair, the key with its flags, license resource names and, if
		/// requested, its type infos. Empty strings and null values are skipped rather than written
		/// as empty elements.
		/// </summary>
		private static void DumpSinglePlugInInfo(AssemblyInfo asmInfoOfPlugin, bool includeTypeInfos, XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteElementString("AssemblyName", asmInfoOfPlugin.FullName);
			xmlWriter.WriteElementString("CodeBase", asmInfoOfPlugin.Location);
			xmlWriter.WriteElementString("ProcessorArchitecture", asmInfoOfPlugin.ProcessorArchitecture);
			if (!string.IsNullOrEmpty(asmInfoOfPlugin.Title))
				xmlWriter.WriteElementString("Title", asmInfoOfPlugin.Title);
			if (!string.IsNullOrEmpty(asmInfoOfPlugin.Description))
				xmlWriter.WriteElementString("Description", asmInfoOfPlugin.Description);
			if (!string.IsNullOrEmpty(asmInfoOfPlugin.Company))
				xmlWriter.WriteElementString("Company", asmInfoOfPlugin.Company);
			if (!string.IsNullOrEmpty(asmInfoOfPlugin.Product))
				xmlWriter.WriteElementString("Product", asmInfoOfPlugin.Product);
			if (!string.IsNullOrEmpty(asmInfoOfPlugin.Copyright))
				xmlWriter.WriteElementString("Copyright", asmInfoOfPlugin.Copyright);
			if (!string.IsNullOrEmpty(asmInfoOfPlugin.Trademark))
				xmlWriter.WriteElementString("Trademark", asmInfoOfPlugin.Trademark);
			// APLayer is set only when the layer attribute's first argument parsed as an int.
			if (asmInfoOfPlugin.PluginInfo.APLayer != null)
			{
				xmlWriter.WriteElementString("AutomationPlatformLayer", asmInfoOfPlugin.PluginInfo.APLayer.Value.ToString());
			}
			if (asmInfoOfPlugin.PluginInfo.LicenseProtection != null)
			{
				xmlWriter.WriteStartElement("LicenseProtectionData");
				// Each string of the attribute's first argument becomes one Data element; a single
				// string argument yields one element.
				foreach (string fgpr in asmInfoOfPlugin.PluginInfo.LicenseProtection)
				{
					xmlWriter.WriteElementString("Data", fgpr);
				}
				xmlWriter.WriteEndElement();
			}
			if (asmInfoOfPlugin.PluginInfo.AlternateLicenseProtection != null)
			{
				xmlWriter.WriteStartElement("AlternativeLicenseProtectionData");
				foreach (string fgpr in asmInfoOfPlugin.PluginInfo.AlternateLicenseProtection)
				{
					xmlWriter.WriteElementString("Data", fgpr);
				}
				xmlWriter.WriteEndElement();
			}

			xmlWriter.WriteStartElement("Name");
			xmlWriter.WriteElementString("Guid", asmInfoOfPlugin.PluginInfo.Guid.ToString());
			xmlWriter.WriteElementString("Version", asmInfoOfPlugin.Version.ToString());
			xmlWriter.WriteEndElement();

			// KeyFlags holds the key attribute's arguments after the first, joined with
			// semicolons. Key "K" with flags "A" and "B" writes PlugInKey K and PlugInKeyFlag
			// "A;B". No extra flags give an empty PlugInKeyFlag element.
			if (!string.IsNullOrEmpty(asmInfoOfPlugin.PluginInfo.Key))
			{
				xmlWriter.WriteElementString("PlugInKey", asmInfoOfPlugin.PluginInfo.Key);
				if (asmInfoOfPlugin.PluginInfo.KeyFlags != null)
				{
					xmlWriter.WriteElementString("PlugInKeyFlag", string.Join(";", asmInfoOfPlugin.PluginInfo.KeyFlags));
				}
			}

			if (asmInfoOfPlugin.PluginInfo.HasAlternativeLicenseInformationText)
			{
				xmlWriter.WriteElementString("AlternativeLicenseInformationTextResourceName", asmInfoOfPlugin.PluginInfo.AlternativeLicenseInformationTextName);
				xmlWriter.WriteElementString("AlternativeLicenseInformationTextResourceIdentifier", asmInfoOfPlugin.PluginInfo.AlternativeLicenseInformationTextIdenifier);
			}

			if (!string.IsNullOrEmpty(asmInfoOfPlugin.LicenseAgreementResourceName))
			{
				xmlWriter.WriteElementString("LicenseAgreementResourceName", asmInfoOfPlugin.LicenseAgreementResourceName);
			}

			if (includeTypeInfos)
			{
				xmlWriter.WriteStartElement("TypeInfos");
				foreach (var ti in asmInfoOfPlugin.Types)
				{
					// bInterfaceComponent is false, so only types with a TypeGuid are written.
					DumpTypeInfo(ti, false, false, xmlWriter);
				}
				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes one element per failed reference with its message and whether the runtime still
		/// found it in the GAC. The flag text is "True" or "False" from bool.ToString.
		/// </summary>
		private static void DumpFailedDependencies(Dictionary<string, string> failedDependencies, HashSet<string> failedButFoundInGac, XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("FailedDependencies");
			var failedDependenciesToWrite = SortResults ? 
				failedDependencies.OrderBy(p => p.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
				: failedDependencies;

			foreach (var fd in failedDependenciesToWrite)
			{
				xmlWriter.WriteStartElement("FailedDependency");
				xmlWriter.WriteElementString("Name", fd.Key);
				xmlWriter.WriteElementString("Cause", fd.Value);
				xmlWriter.WriteElementString("FoundInGac", failedButFoundInGac.Contains(fd.Key).ToString());
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// With SortResults the LogEntries element is written empty; otherwise entries appear in
		/// the order they were added.
		/// </summary>
		private static void DumpLogEntries(LogEntryList logEntries, XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("LogEntries");
			if (!SortResults)
			{
				foreach (var logEntry in logEntries)
				{
					xmlWriter.WriteStartElement("LogEntry");
					xmlWriter.WriteAttributeString("type", logEntry.Type.ToString());
					xmlWriter.WriteString(logEntry.Text);
					xmlWriter.WriteEndElement();
				}
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Lists, per interface or GAC assembly, the license agreement resource name; assemblies
		/// without one produce no element.
		/// </summary>
		private static void DumpDependentLicenseAgreementResourceInfos(Dictionary<string, AssemblyInfo> dependentLicenseAgreementResourceInfos, XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("DependentLicenseAgreementResourceInfos");
			var resourceInfos = dependentLicenseAgreementResourceInfos;
			if (SortResults)
				resourceInfos = resourceInfos.OrderBy(kvp => kvp.Value.FullName).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
			foreach (var iKeyValuePair in resourceInfos)
			{
				var ai = iKeyValuePair.Value;
				if (!string.IsNullOrEmpty(ai.LicenseAgreementResourceName))
				{
					xmlWriter.WriteStartElement("LicenseAgreementResourceInfo");
					xmlWriter.WriteAttributeString("AssemblyName", ai.FullName);
					xmlWriter.WriteAttributeString("LicenseAgreementResourceName", ai.LicenseAgreementResourceName);
					xmlWriter.WriteEndElement();
				}
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes name, code base and related files for each GAC-classified assembly, optionally
		/// ordered by full name.
		/// </summary>
		private static void DumpGacComponents(IEnumerable<AssemblyInfo> gacComponents, LogEntryList logEntries, string baseDir, XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("GacComponents");
			IEnumerable<AssemblyInfo> assemblyInfos;
			if (!SortResults)
			{
				assemblyInfos = gacComponents;
			}
			else
			{
				var orderedByFullName = gacComponents.OrderBy(gac => gac.FullName);
				assemblyInfos = orderedByFullName;
			}
			foreach (var gac in assemblyInfos)
			{
				xmlWriter.WriteStartElement("GacComponent");
				xmlWriter.WriteElementString("Name", gac.FullName);
				xmlWriter.WriteElementString("Codebase", gac.Location);
				DumpRelatedFiles(xmlWriter, gac, logEntries, baseDir);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes each interface assembly with its types. For every forwarded type name, it writes
		/// the first type with the same converted name found in any assembly of the set, marked
		/// with TypeForwardedTo. Example: A forwards N.T and B in the set defines N.T, so A's
		/// TypeInfos also holds B's N.T naming B as target. Names no assembly in the set defines
		/// are dropped.
		/// </summary>
		private static void DumpInterfaceComponents(IEnumerable<AssemblyInfo> interfaceAssemblies, bool includeTypeInfos, LogEntryList logEntries, string baseDir, XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("InterfaceComponents");
			foreach (var itf in interfaceAssemblies)
			{
				xmlWriter.WriteStartElement("InterfaceComponent");
				xmlWriter.WriteElementString("Name", itf.FullName);
				xmlWriter.WriteElementString("Codebase", itf.Location);
				xmlWriter.WriteElementString("RuntimeVersion", itf.RuntimeVersion);

				if (includeTypeInfos)
				{
					xmlWriter.WriteStartElement("TypeInfos");
					foreach (var ti in itf.Types)
					{
						DumpTypeInfo(ti, true, false, xmlWriter);
					}
					// interfaceAssemblies is searched again for each forwarded name, and a
					// deferred Where query passed in is re-evaluated each time.
					var typesThatForward = itf.ExportedTypes.Select(forwardedTypeName =>
						interfaceAssemblies.Select(asm => 
							asm.Types.FirstOrDefault(t => Helper.ConvertTypeToOldStyle(t.FullName) == Helper.ConvertTypeToOldStyle(forwardedTypeName))
						).FirstOrDefault(type => type != null)
					).Where(type => type != null);
					foreach (var type in typesThatForward)
					{
						DumpTypeInfo(type, true, true, xmlWriter);
					}
					xmlWriter.WriteEndElement();
				}

				DumpRelatedFiles(xmlWriter, itf, logEntries, baseDir);

				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes LinkedResource entries from the additional file references, then module files not
		/// already covered by them, then satellite assemblies. Modules are joined with the caller's
		/// baseDir, while the related-file paths use the assembly's own directory, so the overlap
		/// check matches only where those directories agree.
		/// </summary>
		private static void DumpRelatedFiles(XmlTextWriter xmlWriter, AssemblyInfo assemblyInfo, LogEntryList logEntries, string baseDir)
		{
			xmlWriter.WriteStartElement("RelatedFiles");
			IList<string> absolutePathsOfRelatedFiles;

			foreach (var releatedFileEntry in ResolveRelatedFilesEntries(assemblyInfo, logEntries, out absolutePathsOfRelatedFiles))
			{
				xmlWriter.WriteElementString("LinkedResource", releatedFileEntry);
			}

			foreach (var module in assemblyInfo.ModuleFiles)
			{
				var absModule = Path.Combine(baseDir, module);
				// A module is skipped if either its joined path or its bare name is among the
				// related-file paths.
				if (!absolutePathsOfRelatedFiles.Contains(absModule) && !absolutePathsOfRelatedFiles.Contains(module))
					xmlWriter.WriteElementString("ModuleFile", module);
			}

			foreach (var relatedItem in GetSatteliteAssemblies(assemblyInfo.Location, logEntries))
			{
				xmlWriter.WriteElementString("SatelliteAssembly", relatedItem);
			}

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Looks at each immediate subdirectory whose name is a known culture for the assembly's
		/// resources file and returns the relative paths of those that contain assembly metadata.
		/// Example: Plugin.dll with a subfolder de that holds Plugin.resources.dll gives the path
		/// de plus Plugin.resources.dll.
		/// </summary>
		private static IEnumerable<string> GetSatteliteAssemblies(string assemblyLocation, LogEntryList logEntries)
		{
			var baseDir = Path.GetDirectoryName(assemblyLocation);
			// ChangeExtension swaps only the last extension, so Plugin.dll becomes
			// Plugin.resources.dll.
			var dllName = Path.ChangeExtension(Path.GetFileName(assemblyLocation), ".resources.dll");
			var satAssemblies = new List<string>();
			foreach (var dir in Directory.GetDirectories(baseDir))
			{
				var ci = new DirectoryInfo(dir);
				CultureInfo cultureInfo = null;
				try
				{
					// Unknown culture names throw and are ignored, so ordinary subfolders are
					// skipped.
					cultureInfo = CultureInfo.GetCultureInfo(ci.Name);
				}
				catch
				{
				}
				if (cultureInfo != null && !string.IsNullOrEmpty(cultureInfo.Name))		// Within .NET 2.0, neutral is a valid name
				{
					// Built from cultureInfo.Name, the culture's canonical spelling, not the
					// folder name as found on disk.
					var relDllPathName = Path.Combine(cultureInfo.Name, dllName);
					var absPath = Path.Combine(baseDir, relDllPathName);
					if (AuthFile.Exists(absPath))
					{
						try
						{
							// A file without metadata makes GetMetadataReader throw, and that
							// becomes a warning below. A module without an assembly manifest is
							// not listed because IsAssembly is false.
							using (var fs = new FileStream(absPath, FileMode.Open, FileAccess.Read))
							using(var peReader = new PEReader(fs))
							{
								var metaReader = peReader.GetMetadataReader();
								if (metaReader.IsAssembly)
								{
									satAssemblies.Add(relDllPathName);
								}
							}
						} catch(Exception e)
						{
							logEntries.AddWarning(String.Format("Exception {0} while trying to load satellite assembly {1}", e.Message, absPath));
						}
					}
				}
			}
			return satAssemblies;
		}

		/// <summary>
		/// Returns paths relative to the assembly's directory for output. The out list collects the
		/// matching absolute paths for DumpRelatedFiles' module check. Rooted paths are rejected,
		/// pattern entries are expanded with GetFilesRecursively, and plain entries must exist
		/// unless the entry is optional. Problems are logged as errors and never thrown.
		/// </summary>
		private static IEnumerable<string> ResolveRelatedFilesEntries(AssemblyInfo assemblyInfo, LogEntryList logEntries, out IList<string> absolutePathsOfRelatedFiles)
		{
			if (assemblyInfo.AdditionalFileReferences.Entries == null)
			{
				// The out list must be assigned on every path, so the early return sets an empty
				// one.
				absolutePathsOfRelatedFiles = new List<string>();
				return new string[]{};
			}

			var localDir = Path.GetDirectoryName(assemblyInfo.Location);
			var relatedFilesLogEntries = new List<string>();
			absolutePathsOfRelatedFiles = new List<string>();
			foreach (var referenceEntry in assemblyInfo.AdditionalFileReferences.Entries)
			{
				try
				{
					foreach (var file in referenceEntry.FileReferences)
					{
						// The inner catch keeps one bad file from hiding the rest of the entry;
						// the outer one covers failures while enumerating the entry itself.
						try
						{
							if (Path.IsPathRooted(file))
							{
								logEntries.AddError("While checking the additional references for Assembly " + assemblyInfo.Location + ", the absolute path '" + file + "' was found, only relative paths are allowed.");
							}
							else if (referenceEntry.UsePatternMatching)
							{

								var filesFound = GetFilesRecursively(localDir, file);

								foreach (var filePath in filesFound)
								{
									absolutePathsOfRelatedFiles.Add(filePath);
									// Directory.GetFiles returns paths that start with localDir,
									// which GetRelativePath requires.
									var relPath = GetRelativePath(localDir, filePath);
									relatedFilesLogEntries.Add(relPath);
								}
								// An optional pattern that matches nothing is silent; a required
								// one is an error.
								if (filesFound.Count == 0 && !referenceEntry.Optional)
								{
									logEntries.AddError("While checking the additional references for Assembly " + assemblyInfo.Location + ", the wildcard '" + file + "' did not match any files.");
								}
							}
							else
							{
								string absPath = Path.Combine(localDir, file);
								if (AuthFile.Exists(absPath))
								{
									absolutePathsOfRelatedFiles.Add(absPath);
									relatedFilesLogEntries.Add(file);
								}
								else
								{
									if (referenceEntry.Optional == false)
									{
										logEntries.AddError("While checking the additional references for Assembly " + assemblyInfo.Location + ", the reference '" + file + "' was not found at '" + absPath + "'.");
									}
								}
							}
						}
						catch (Exception e)
						{
							logEntries.AddError("Exception " + e.Message + " while trying to check additional reference '" + file + "' of assembly '" + assemblyInfo.Location + "'");
						}
					}
				}
				catch (Exception e)
				{
					logEntries.AddError("Exception " + e.Message + " while trying to check additional references of " + assemblyInfo.Location);
				}
			}
			return relatedFilesLogEntries;
		}

		/// <summary>
		/// Strips the root and the separator that follows it. Root C:\a with C:\a\b\c.txt gives
		/// b\c.txt. The root is expected without a trailing separator, and a path outside the root
		/// throws.
		/// </summary>
		private static string GetRelativePath(string stRootPath, string stFullPath)
		{
			if (!stFullPath.StartsWith(stRootPath))
			{
				throw new InvalidOperationException("Relative path calculation: " + stFullPath + " is no sub path of " + stRootPath);
			}
			return stFullPath.Substring(stRootPath.Length + 1);
		}


		private static IList<string> GetFilesRecursively(string stBaseDir, string referencedFile)
		{
			var patternParts = referencedFile.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
			if (patternParts.Length == 0)
			{ 
				return new string[]{};
			}

			var result = new List<string>();
			GetFilesRecursively(stBaseDir, patternParts, 0, result);
			return result;
		}

		private static void GetFilesRecursively(string stBaseDir, string[] patternParts, int level, List<string> result)
		{
			var nextLevel = level + 1;
			var pattern = patternParts[level];
			if (nextLevel == patternParts.Length)
			{
				var filesFound = Directory.GetFiles(stBaseDir, pattern, SearchOption.TopDirectoryOnly);
				result.AddRange(filesFound);
				return;
			}

			var dirsFound = Directory.GetDirectories(stBaseDir, pattern, SearchOption.TopDirectoryOnly);
			foreach (var dir in dirsFound)
			{
				// Directory.GetDirectories returns paths that already start with stBaseDir; for a
				// rooted stBaseDir they are rooted, and Path.Combine returns them unchanged.
				var currentDir = Path.Combine(stBaseDir, dir);
				GetFilesRecursively(currentDir, patternParts, nextLevel, result);
				if (pattern == "**")
					GetFilesRecursively(currentDir, patternParts, level, result);
			}
		}

		/// <summary>
		/// Compared against base type names built with scope but without the full assembly name.
		/// That is the bare name for a type defined in the same assembly, and "[.assembly Name]
		/// Ns.Type" for a reference. Both the mscorlib and System.Runtime forms are listed.
		/// </summary>
		private static readonly HashSet<string> s_delegateTypes = new HashSet<string>
		{
			"System.Delegate",
			"System.MulticastDelegate",
			"[.assembly mscorlib] System.Delegate",
			"[.assembly mscorlib] System.MulticastDelegate",
			"[.assembly System.Runtime] System.Delegate",
			"[.assembly System.Runtime] System.MulticastDelegate"
		};
		
		/// <summary>
		/// Any of these on the base chain makes ProcessClass treat the type as an enum.
		/// </summary>
		private static readonly HashSet<string> s_enumTypes = new HashSet<string>
		{
			"System.Enum",
			"[.assembly mscorlib] System.Enum",
			"[.assembly System.Runtime] System.Enum"
		};

		/// <summary>
		/// Any of these on the base chain makes ProcessClass treat the type as a struct.
		/// </summary>
		private static readonly HashSet<string> s_structTypes = new HashSet<string>
		{
			"System.ValueType",
			"[.assembly mscorlib] System.ValueType",
			"[.assembly System.Runtime] System.ValueType"
		};

		/// <summary>
		/// Decodes attribute arguments with string type names, which GetAttributeValues compares
		/// against "System.String[]".
		/// </summary>
		private static readonly ICustomAttributeTypeProvider<string> s_attributeTypeProvider = new CustomAttributeTypeProvider();
		/// <summary>
		/// Shared by all decoding. GetInterfacesOfType changes its BuildAssemblyQualifiedName and
		/// HasGenericTemplateParameters flags and resets them afterwards, so other decodes see the
		/// defaults.
		/// </summary>
		private static readonly DisassemblingTypeProvider s_disassemblingTypeProvider = new DisassemblingTypeProvider();

		/// <summary>
		/// Returns null for types that are neither class nor struct, or are not released. Otherwise
		/// it returns each member converted to the old style, prefixed with "member: " and joined
		/// with semicolons. Members A and B give "member: A;member: B", sorted only when
		/// SortResults is set.
		/// </summary>
		private static string CalculateClassChecksum(BaseTypeWithMembersInfo typeInfo)
		{
			if (!(typeInfo is ClassInfo) && !(typeInfo is StructInfo))
			{
				return null;
			}
			if (!typeInfo.Released)
			{
				return null;
			}
			if(SortResults)
				return string.Join(";", typeInfo.Members
									.Select(m => "member: " + Helper.ConvertMemberToOldStyle(m))
									.OrderBy(p => p));
			return string.Join(";", typeInfo.Members
									.Select(m => "member: " + Helper.ConvertMemberToOldStyle(m)));
		}

		/// <summary>
		/// Builds one line per base interface, from the checksum list, and one per member, each
		/// with a kind prefix. It sorts the lines and returns String.GetHashCode of the joined
		/// text, so declaration order does not change the value. The value depends on the runtime's
		/// string hashing.
		/// </summary>
		private static int? CalculateInterfaceChecksum(InterfaceInfo itfInfo)
		{
			if (itfInfo == null)
				return null;

			if (!itfInfo.Released)
			{
				return null;
			}

			var materialChunks = new List<string>();
			// InterfaceRefNamesForChecksum is decoded without assembly qualification for generic
			// instantiations, unlike InterfaceRefNames used for ItfTypes.
			foreach (var interfaceRefName in itfInfo.InterfaceRefNamesForChecksum)
			{
				materialChunks.Add("interface: " + Helper.ConvertTypeToOldStyle(interfaceRefName));
			}

			foreach (var m in itfInfo.Members)
			{
				materialChunks.Add("member: " + Helper.ConvertMemberToOldStyle(m));
			}

			materialChunks.Sort();

			StringBuilder checksumMaterial = new StringBuilder();
			foreach (var chunk in materialChunks)
			{
				checksumMaterial.AppendLine(chunk);
			}
			return checksumMaterial.ToString().GetHashCode();
		}

		/// <summary>
		/// The checksum is the hash of the Invoke signature text that ProcessDelegate stored;
		/// unreleased delegates get none.
		/// </summary>
		private static int? CalculateDelegateChecksum(DelegateInfo delegateInfo)
		{
			if (!delegateInfo.Released)
			{
				return null;
			}

			return Helper.ConvertMemberToOldStyle(delegateInfo.Method).GetHashCode();
		}

		/// <summary>
		/// Opens one assembly file and builds its AssemblyInfo. The identity comes from the
		/// assembly definition and the architecture from the PE headers. Attributes give plug-in
		/// and license data, and reference checks are logged. It records references, type
		/// references, forwarders and existing module files, and, if requested, every type
		/// definition.
		/// </summary>
		private static AssemblyInfo ProcessAssembly(bool isMainPlugin, string assemblyPath, bool includeTypeInfos, LogEntryList logEntries)
		{
			using (var fs = AuthFile.OpenRead(assemblyPath))
			{
				var peReader = new PEReader(fs);
				var metaReader = peReader.GetMetadataReader();
				var asmDef = metaReader.GetAssemblyDefinition();
				// The token is computed from the assembly's full public key and stored as
				// lowercase hex.
				var asmPublicKeyToken = Helper.ToHexToken(Helper.GetKeyTokenFromFullKey(metaReader.GetBlobBytes(asmDef.PublicKey))).ToLower();
				var asmName = metaReader.GetString(asmDef.Name);
				var culture = GetCulture(metaReader, asmDef.Culture);
				var headers = peReader.PEHeaders;
				ProcessorArchitecture procArch;
				switch (headers.CoffHeader.Machine)
				{
					case Machine.I386:
						// Platform-neutral images also carry the I386 machine type, so only the
						// Requires32Bit flag separates MSIL from X86. An AnyCPU library gives
						// MSIL, an x86 build gives X86 and an x64 build gives Amd64.
						bool requires32Bit = (headers.CorHeader.Flags & CorFlags.Requires32Bit) != 0;
						procArch = requires32Bit ? ProcessorArchitecture.X86 : ProcessorArchitecture.MSIL;
						break;
					case Machine.Amd64:
						procArch = ProcessorArchitecture.Amd64;
						break;
					default:
						// Any other machine type aborts parsing of this assembly and of the whole
						// analysis that asked for it.
						throw new InvalidOperationException(string.Format("Unhandled machine type: {0}", headers.CoffHeader.Machine));
				}
				var assemblyInfo = new AssemblyInfo(assemblyPath, asmName, asmDef.Version, culture, asmPublicKeyToken, procArch.ToString(), metaReader.MetadataVersion);
				ProcessAssemblyAttributes(metaReader, assemblyInfo, asmDef);

				// Plug-ins may only be analysis roots; one reached as a reference is logged.
				if (!isMainPlugin && assemblyInfo.IsPlugin)
				{
					logEntries.AddReferenceCheckProblem("Plug-in component '" + assemblyInfo.FullName + "' is directly referenced. This is not allowed!");
				}

				if (string.IsNullOrEmpty(assemblyInfo.LicenseAgreementResourceName))
				{
					// Falls back to the first manifest resource whose name ends with the fixed
					// license-text suffix.
					assemblyInfo.LicenseAgreementResourceName = GetLicenseAgreementResourceName(metaReader);
					if (string.IsNullOrEmpty(assemblyInfo.LicenseAgreementResourceName))
					{
						ProcessAttributes(metaReader, asmDef.GetCustomAttributes(), (fullName, attrib) =>
						{
							if (fullName == "PELTELOR.ElreVia.Core.Components.LicenseAgreementResourceNameAttribute")
							{
								assemblyInfo.LicenseAgreementResourceName = GetFirstFixedValueAsString(attrib);
							}
						});
					}
				}

				// Each reference becomes a display-name string and is later probed by Analyze.
				// References named as additional file references are skipped, so they are never
				// followed.
				foreach (var assemblyRefRow in metaReader.AssemblyReferences)
				{
					var assemblyRef = metaReader.GetAssemblyReference(assemblyRefRow);
					var refAsmCulture = GetCulture(metaReader, asmDef.Culture);
					var refAsmPubKeyToken = Helper.ToHexToken(metaReader.GetBlobBytes(assemblyRef.PublicKeyOrToken));
					var refAsmName = AssemblyInfo.GetAssemblyFullName(metaReader.GetString(assemblyRef.Name), assemblyRef.Version, refAsmCulture, refAsmPubKeyToken);
					var refAsmObj = new AssemblyName(refAsmName);
					if (Helper.IsAdditionalFileReference(assemblyInfo, refAsmObj.Name))
						continue;

					// Interface components may reference only unsigned or framework assemblies;
					// the token text "null" counts as unsigned.
					if (assemblyInfo.IsInterface && !refAsmPubKeyToken.Equals("null", StringComparison.InvariantCultureIgnoreCase) && !Helper.IsFrameworkKeyToken(refAsmObj))
					{
						logEntries.AddReferenceCheckProblem("Interface component '" + assemblyInfo.FullName + "' references strong named assembly '" + refAsmName + "'. This is not allowed!");
					}

					assemblyInfo.AddAssemblyReferences(refAsmName);
				}

				// Stored as namespace-qualified names without scope, because withScope is false.
				foreach (var typeRef in metaReader.TypeReferences)
				{
					var tr = metaReader.GetTypeReference(typeRef);
					var fullName = GetFullName(metaReader, tr, false);
					assemblyInfo.AddTypeReference(fullName);
				}

				foreach (ExportedTypeHandle typeRef in metaReader.ExportedTypes)
				{
					var tr = metaReader.GetExportedType(typeRef);
					// Only forwarders are kept; DumpInterfaceComponents looks up their targets
					// among the interface assemblies.
					if (tr.IsForwarder)
					{
						var fullName = GetFullName(metaReader, tr);
						assemblyInfo.AddExportedType(fullName);
					}
				}

				var baseDir = Path.GetDirectoryName(assemblyPath);
				var moduleDef = metaReader.GetModuleDefinition();
				var moduleName = metaReader.GetString(moduleDef.Name);
				var moduleFullPath = Path.Combine(baseDir, moduleName);
				// For a single-file assembly the module name is the file's own name, the joined
				// path equals assemblyPath, and nothing is added.
				if (assemblyPath != moduleFullPath && AuthFile.Exists(moduleFullPath))
				{
					assemblyInfo.AddModule(moduleName);
				}
				
				foreach (var fileRef in metaReader.AssemblyFiles)
				{
					var file = metaReader.GetAssemblyFile(fileRef);
					// Only files with metadata count as modules; resource-only entries of the file
					// table are skipped.
					if (file.ContainsMetadata)
					{
						moduleName = metaReader.GetString(file.Name);
						moduleFullPath = Path.Combine(baseDir, moduleName);
						if (assemblyPath != moduleFullPath && AuthFile.Exists(moduleFullPath))
						{
							assemblyInfo.AddModule(moduleName);
						}
					}
				}

				// Without type infos no types are added, so base-type merging and type dumps find
				// nothing for this assembly.
				if (includeTypeInfos)
				{
					foreach (var typeDefHandle in metaReader.TypeDefinitions)
					{
						if (typeDefHandle.IsNil)
							continue;

						ProcessType(metaReader, typeDefHandle, assemblyInfo);
					}
				}

				return assemblyInfo;
			}
		}

		/// <summary>
		/// Prefixes each nested type with its declaring types, separated by "+". Nested definitions
		/// have no namespace, so only the outermost type contributes one. Ns.Outer with nested
		/// Inner gives Ns.Outer+Inner.
		/// </summary>
		private static string GetNestedTypeFullName(MetadataReader metaReader, TypeDefinitionHandle typeDefHandle)
		{
			var typeDef = metaReader.GetTypeDefinition(typeDefHandle);
			if (typeDef.IsNested)
			{
				var name = metaReader.GetString(typeDef.Name);
				name = GetNestedTypeFullName(metaReader, typeDef.GetDeclaringType()) + "+" + name;
				return name;
			}
			return GetFullName(metaReader, typeDef);
		}

		/// <summary>
		/// Reads visibility and the type's attributes and filters out types the report ignores. It
		/// builds an InterfaceInfo or a class-like TypeInfo and stores it with its released flag,
		/// GUID and forwarded-from name.
		/// </summary>
		private static void ProcessType(MetadataReader metaReader, TypeDefinitionHandle typeDefHandle, AssemblyInfo assemblyInfo)
		{
			var typeDef = metaReader.GetTypeDefinition(typeDefHandle);
			string fullName;
			if (typeDef.IsNested)
			{
				fullName = GetNestedTypeFullName(metaReader, typeDefHandle);
			}
			else
			{
				fullName = GetFullName(metaReader, typeDef);
			}

			// The metadata pseudo-type that holds global members is not a real type.
			if (fullName == "<Module>")
				return;

			// Visibility is a three-bit field and these are single-bit tests. A top-level public
			// type (1) gives isPublic true and isNestedPublic false. An internal type (0) gives
			// both false, and NestedPrivate (3) gives both true.
			var isPublic = typeDef.Attributes.HasFlag(TypeAttributes.Public);
			var isNestedPublic = typeDef.Attributes.HasFlag(TypeAttributes.NestedPublic);
			// ClassSemanticsMask is the single Interface bit, so this tests for an interface.
			var isItf = (typeDef.Attributes & TypeAttributes.ClassSemanticsMask) == TypeAttributes.ClassSemanticsMask;
			var isClass = (typeDef.Attributes & TypeAttributes.NotPublic) == 0;
			var isAbstract = typeDef.Attributes.HasFlag(TypeAttributes.Abstract);

			// Get some information from attributes
			bool isReleased = false;
			Guid typeGuid = Guid.Empty;
			string systemInterface = null;
			string typeForwardedFrom = null;
			// Repeated attributes overwrite earlier ones. Guid.Parse throws FormatException on
			// malformed text, which aborts parsing of the assembly.
			ProcessAttributes(metaReader, typeDef.GetCustomAttributes(), (fullTypeName, attrib) =>
			{
				if (fullTypeName == "PELTELOR.ElreVia.Core.Components.TypeGuidAttribute")
				{
					typeGuid = Guid.Parse(GetFirstFixedValueAsString(attrib));
				}
				else if (fullTypeName == "PELTELOR.ElreVia.Core.Components.ReleasedClassAttribute"
					|| fullTypeName == "PELTELOR.ElreVia.Core.Components.ReleasedInterfaceAttribute"
					|| fullTypeName == "PELTELOR.ElreVia.Core.Components.ReleasedDelegateAttribute")
				{
					isReleased = true;
				}
				else if (fullTypeName == "PELTELOR.ElreVia.Core.Components.SystemInterfaceAttribute")
				{
					systemInterface = GetFirstFixedValueAsString(attrib);
				}
				else if (fullTypeName == "PELTELOR.ElreVia.Core.Components.APTypeForwardedFromAttribute")
				{
					typeForwardedFrom = GetFirstFixedValueAsString(attrib);
				}
			});

			// Ignore nested types (that are not components) and certain internal types
			if (!assemblyInfo.IsInterface)
			{
				// Outside interface assemblies, a type passes if the visibility bits differ, it is
				// abstract, or it has a GUID. An internal, non-abstract class without GUID is
				// dropped, as are nested types without a GUID.
				if (!(isPublic ^ isNestedPublic) && !isAbstract && typeGuid == Guid.Empty)
					return;
				if (typeDef.IsNested && typeGuid == Guid.Empty)
				{
					return;
				}
			}
			else
			{
				// In interface assemblies only interfaces are filtered, and only when results are
				// unsorted: an internal interface (both bits clear) is dropped then, but kept with
				// SortResults set.
				if(!SortResults && isPublic == isNestedPublic && isItf)
					return;
			}

			TypeInfo typeInfo = null;
			// Interfaces go to ProcessInterface; other types go to ProcessClass, which sorts them
			// into enum, delegate, struct or class by their base chain.
			if (isItf)
			{
				typeInfo = ProcessInterface(metaReader, typeDef, fullName, assemblyInfo);
				typeInfo.Released = isReleased;
				typeInfo.TypeGuid = typeGuid;
				typeInfo.APTypeForwardFrom = typeForwardedFrom;
			}
			else if (isClass)
			{
				typeInfo = ProcessClass(metaReader, typeDef, fullName, assemblyInfo);
				typeInfo.Released = isReleased;
				typeInfo.TypeGuid = typeGuid;
				typeInfo.APTypeForwardFrom = typeForwardedFrom;
				if (typeInfo.Type == FoundType.Class && systemInterface != null)
				{
					((ClassInfo) typeInfo).SystemInterface = systemInterface;
				}
			}

			if (typeInfo != null)
			{
				assemblyInfo.AddType(typeInfo);
			}
		}

		/// <summary>
		/// Collects the names of the interfaces the type lists directly, without inherited ones.
		/// References are written as "[.assembly Name] Ns.Type", definitions in the same assembly
		/// as plain names, and generic instantiations through the disassembling provider. The
		/// HashSet drops duplicates, so the returned order follows its enumeration.
		/// </summary>
		private static List<string> GetInterfacesOfType(MetadataReader metaReader, TypeDefinition typeDef, ImmutableArray<string> genericTypeParameters, bool buildAssemblyQualifiedName)
		{
			s_disassemblingTypeProvider.BuildAssemblyQualifiedName = buildAssemblyQualifiedName;

			HashSet<string> interfaces = new HashSet<string>();
			foreach (var ifaceHandle in typeDef.GetInterfaceImplementations())
			{
				var iface = metaReader.GetInterfaceImplementation(ifaceHandle);
				var interfaceTypeHandle = iface.Interface;
				switch (interfaceTypeHandle.Kind)
				{
					case HandleKind.TypeReference:
						var typeRef = metaReader.GetTypeReference((TypeReferenceHandle)interfaceTypeHandle);
						var typeRefName = GetFullName(metaReader, typeRef, false, true);
						interfaces.Add(typeRefName);
						break;
					case HandleKind.TypeDefinition:
						var typeDefinition = metaReader.GetTypeDefinition((TypeDefinitionHandle)interfaceTypeHandle);
						var typeDefName = GetFullName(metaReader, typeDefinition);
						interfaces.Add(typeDefName);
						break;
					case HandleKind.TypeSpecification:
						// Tells the provider whether the owning type declares generic parameters
						// before it decodes the instantiation, and is cleared right after.
						s_disassemblingTypeProvider.HasGenericTemplateParameters = genericTypeParameters.Any();
						var typeSpec = metaReader.GetTypeSpecification((TypeSpecificationHandle)interfaceTypeHandle);
						var gctx = new DisassemblingGenericContext(genericTypeParameters, ImmutableArray<string>.Empty);
						var typeSpecName = typeSpec.DecodeSignature(s_disassemblingTypeProvider, gctx);
						typeSpecName = TrimEndForAssemblyQualifiedName(typeSpecName, buildAssemblyQualifiedName);
						interfaces.Add(Helper.ConvertMemberToOldStyle(typeSpecName));
						s_disassemblingTypeProvider.HasGenericTemplateParameters = false;
						break;
				}
			}

			s_disassemblingTypeProvider.BuildAssemblyQualifiedName = false;
			return interfaces.ToList();
		}

		/// <summary>
		/// For qualified names only, it cuts anything after the last ']' when the text holds "]]"
		/// but does not end with it. For example "A[[B]]C" becomes "A[[B]]", while "A[[B]]" and
		/// unqualified names are returned unchanged.
		/// </summary>
		private static string TrimEndForAssemblyQualifiedName(string type, bool buildAssemblyQualifiedName)
		{
			if (!buildAssemblyQualifiedName)
			{
				return type;
			}

			var lastBracketIndex = type.LastIndexOf(']');
			if (type.Contains("]]") && !type.EndsWith("]]"))
			{
				if (lastBracketIndex > 0 && lastBracketIndex + 1 <= type.Length)
				{
					type = type.Substring(0, lastBracketIndex + 1);
				}
			}

			return type;
		}

		/// <summary>
		/// Classifies a non-interface type by its base chain and records members by kind. Enums get
		/// only their released values and delegates only their Invoke signature. Structs get
		/// methods, fields and properties, and classes also get events and public nested types plus
		/// the TypeGuid and SystemInterface attributes. Every kind gets base type names and
		/// qualified interface names.
		/// </summary>
		private static TypeInfo ProcessClass(MetadataReader metaReader, TypeDefinition typeDef, string typeFullName, AssemblyInfo info)
		{
			// Generic parameter names are passed to every decode, so signatures show names such as
			// T instead of positions.
			var genericTypeParameters = ImmutableArray.ToImmutableArray(typeDef.GetGenericParameters().Select(h => metaReader.GetString(metaReader.GetGenericParameter(h).Name)));
			TypeInfo typeInfo;

			bool isEnum;
			bool isDelegate;
			bool isStruct;
			var baseTypes = GetBaseTypesOfType(metaReader, typeDef.BaseType, genericTypeParameters, out isEnum, out isDelegate, out isStruct);
			if (isEnum )
			{
				var enumInfo = new EnumInfo(typeFullName, info);
				typeInfo = enumInfo;
				ProcessEnumValues(metaReader, typeDef, genericTypeParameters, enumInfo);
			}
			else if (isDelegate)
			{
				var delegateInfo = new DelegateInfo(typeFullName, info);
				typeInfo = delegateInfo;
				ProcessDelegate(metaReader, typeDef, genericTypeParameters, delegateInfo);
			}
			else if (isStruct)
			{
				var structInfo = new StructInfo(typeFullName, info);
				typeInfo = structInfo;
				ProcessMethodsAsMembers(metaReader, typeDef, genericTypeParameters, structInfo);
				ProcessFieldsAsMembers(metaReader, typeDef, genericTypeParameters, structInfo);
				ProcessPropertiesAsMembers(metaReader, typeDef, genericTypeParameters, structInfo);
			}
			else
			{
				var classInfo = new ClassInfo(typeFullName, info);
				typeInfo = classInfo;
				ProcessAttributes(metaReader, typeDef.GetCustomAttributes(), (fullName, attrib) =>
				{
					if (fullName == "PELTELOR.ElreVia.Core.Components.TypeGuidAttribute")
					{
						classInfo.TypeGuid = Guid.Parse(GetFirstFixedValueAsString(attrib));
					}
					else if (fullName == "PELTELOR.ElreVia.Core.Components.SystemInterfaceAttribute")
					{
						classInfo.SystemInterface = GetFirstFixedValueAsString(attrib);
					}
				});

				typeInfo.BaseTypeRefNames = baseTypes;

				ProcessMethodsAsMembers(metaReader, typeDef, genericTypeParameters, classInfo);
				ProcessPropertiesAsMembers(metaReader, typeDef, genericTypeParameters, classInfo);
				ProcessFieldsAsMembers(metaReader, typeDef, genericTypeParameters, classInfo);
				ProcessEventsAsMembers(metaReader, typeDef, genericTypeParameters, classInfo);
				ProcessNestedTypesAsMemebers(metaReader, typeDef, classInfo);
			}

			typeInfo.BaseTypeRefNames = baseTypes;
			typeInfo.InterfaceRefNames = GetInterfacesOfType(metaReader, typeDef, genericTypeParameters, true);

			return typeInfo;
		}

		/// <summary>
		/// Walks the base chain while it stays inside the same assembly and stops at the first
		/// reference or generic instantiation, recording every visited name. The flags come from
		/// any visited name in the three sets. Example: class C : B, where B is defined locally and
		/// derives from referenced System.Object, gives B, then Object qualified with its
		/// assembly's full name.
		/// </summary>
		private static List<string> GetBaseTypesOfType(MetadataReader metaReader, EntityHandle handle, ImmutableArray<string> genericTypeParameters, out bool isEnum, out bool isDelegate, out bool isStruct)
		{
			isEnum = false;
			isDelegate = false;
			isStruct = false;
			var baseTypes = new List<string>();
			while (!handle.IsNil)
			{
				switch (handle.Kind)
				{
					case HandleKind.TypeReference:
						var typeRef = metaReader.GetTypeReference((TypeReferenceHandle)handle);
						// The scoped but unqualified form matches the sets, for example
						// "[.assembly mscorlib] System.Enum" for a type deriving from System.Enum.
						var typeRefNameWithoutScope = GetFullName(metaReader, typeRef, false, true);
						if (!isEnum && s_enumTypes.Contains(typeRefNameWithoutScope))
						{
							// System.Enum is the base type => it's an enum
							isEnum = true;
						}
						if (!isDelegate && s_delegateTypes.Contains(typeRefNameWithoutScope))
						{
							isDelegate = true;
						}
						if (!isStruct && s_structTypes.Contains(typeRefNameWithoutScope))
						{
							isStruct = true;
						}
						// The stored name carries the full assembly display name, which
						// GetAssemblyFrom and UpdateBaseTypesRecursive later take apart.
						var typeRefName = GetFullName(metaReader, typeRef, true, true);
						baseTypes.Add(typeRefName);
						return baseTypes;
					case HandleKind.TypeDefinition:
						var typeDef = metaReader.GetTypeDefinition((TypeDefinitionHandle)handle);
						var typeDefName = GetFullName(metaReader, typeDef);
						if (!isEnum && s_enumTypes.Contains(typeDefName))
						{
							isEnum = true;
						}
						if (!isDelegate && s_delegateTypes.Contains(typeDefName))
						{
							isDelegate = true;
						}
						if (!isStruct && s_structTypes.Contains(typeDefName))
						{
							isStruct = true;
						}
						baseTypes.Add(typeDefName);
						// Continuing with the local base's own base lets a chain of same-assembly
						// types reach the framework root.
						handle = typeDef.BaseType;
						break;
					case HandleKind.TypeSpecification:
						var typeSpec = metaReader.GetTypeSpecification((TypeSpecificationHandle)handle);
						var gctx = new DisassemblingGenericContext(genericTypeParameters, ImmutableArray<string>.Empty);
						var typeSpecName = typeSpec.DecodeSignature(s_disassemblingTypeProvider, gctx);
						baseTypes.Add(typeSpecName);
						return baseTypes;
					default:
						throw new InvalidOperationException("Unhandled base type");
				}
			}
			return baseTypes;
		}

		/// <summary>
		/// Interfaces have no base type in metadata, so BaseTypeRefNames comes back empty. The two
		/// interface lists differ only for generic instantiations, which are qualified in the first
		/// list and not in the checksum list.
		/// </summary>
		private static InterfaceInfo ProcessInterface(MetadataReader metaReader, TypeDefinition typeDef, string typeFullName, AssemblyInfo info)
		{
			var genericTypeParameters = ImmutableArray.ToImmutableArray(typeDef.GetGenericParameters().Select(h => metaReader.GetString(metaReader.GetGenericParameter(h).Name)));
			var itfInfo = new InterfaceInfo(typeFullName, info);
			itfInfo.InterfaceRefNames = GetInterfacesOfType(metaReader, typeDef, genericTypeParameters, true);
			itfInfo.InterfaceRefNamesForChecksum = GetInterfacesOfType(metaReader, typeDef, genericTypeParameters, false);

			bool isEnum;
			bool isDelegate;
			bool isStruct;
			itfInfo.BaseTypeRefNames = GetBaseTypesOfType(metaReader, typeDef.BaseType, genericTypeParameters, out isEnum, out isDelegate, out isStruct);

			ProcessMethodsAsMembers(metaReader, typeDef, genericTypeParameters, itfInfo);
			ProcessPropertiesAsMembers(metaReader, typeDef, genericTypeParameters, itfInfo);
			ProcessEventsAsMembers(metaReader, typeDef, genericTypeParameters, itfInfo);

			return itfInfo;
		}

		/// <summary>
		/// Keeps only the part after the last "+", so Ns.Outer+Inner becomes Inner. Names with a
		/// backtick, and names whose only "+" is the first character, are returned whole.
		/// </summary>
		private static string GetLastNestedTypeIfAny(string type)
		{
			var lastPlusIndex = type.LastIndexOf('+');
			if (lastPlusIndex > 0 && !type.Contains('`')) return type.Substring(lastPlusIndex + 1);
			return type;
		}

		/// <summary>
		/// Records each public method, accessors and constructors included, as return type, name,
		/// optional generic parameter list, parameter types, then each parameter name with its
		/// attribute markers. A method with generic parameter T and two parameters a and b gives
		/// the return type, the name, "[T]", the two types in parentheses, then ", a, b".
		/// </summary>
		private static void ProcessMethodsAsMembers(MetadataReader metaReader, TypeDefinition typeDef, ImmutableArray<string> genericTypeParameters, BaseTypeWithMembersInfo typeInfo)
		{
			foreach (var m in typeDef.GetMethods())
			{
				var methodDef = metaReader.GetMethodDefinition(m);
				var methodName = metaReader.GetString(methodDef.Name);

				// Public is 6 in the three-bit access field, and & 6 == 6 holds only for Public.
				if ((methodDef.Attributes & MethodAttributes.Public) == MethodAttributes.Public)
				{
					var actualGenericMethodParameters = ImmutableArray.ToImmutableArray(methodDef.GetGenericParameters().Select(h => metaReader.GetString(metaReader.GetGenericParameter(h).Name)));
					var gctx = new DisassemblingGenericContext(genericTypeParameters, actualGenericMethodParameters);
					var methodSignature = methodDef.DecodeSignature(s_disassemblingTypeProvider, gctx);
					var retTypeFullName = methodSignature.ReturnType;
					var member = new StringBuilder(GetLastNestedTypeIfAny(retTypeFullName) + " " + methodName);
					if (actualGenericMethodParameters.Length > 0)
					{
						// Generic parameter names are joined with a bare comma here, while
						// properties and delegates use a comma and a space.
						member.Append("[" + string.Join(",", actualGenericMethodParameters) + "]");
					}
					member.Append("(" + string.Join(", ", methodSignature.ParameterTypes.Select(p => GetLastNestedTypeIfAny(p))) + ")");
					foreach (var paramHandle in methodDef.GetParameters())
					{
						var param = metaReader.GetParameter(paramHandle);
						var paramName = metaReader.GetString(param.Name);
						// Metadata may hold an unnamed row for the return value; it is skipped so
						// only real parameters are listed.
						if (String.IsNullOrEmpty(paramName))
							continue;	// Ignore return type

						member.Append(", " + paramName);

						ProcessCustomParameterAttributes(member, metaReader, param);
					}
					typeInfo.AddMember(member.ToString());
				}
			}
		}

		/// <summary>
		/// Records each property through its getter, or through its setter if there is no getter.
		/// The type comes from the getter's return type or the setter's value parameter. Only
		/// getters add generic parameters, indexer parameter types in brackets, and parameter
		/// names. A setter-only property gives just the type and the name.
		/// </summary>
		private static void ProcessPropertiesAsMembers(MetadataReader metaReader, TypeDefinition typeDef, ImmutableArray<string> genericTypeParameters, BaseTypeWithMembersInfo typeInfo)
		{
			foreach (var p in typeDef.GetProperties())
			{
				var propDef = metaReader.GetPropertyDefinition(p);
				var propName = metaReader.GetString(propDef.Name);
				var accessors = propDef.GetAccessors();

				bool isGetter = false;
				MethodDefinitionHandle? accessorHandle = null;
				if (!accessors.Getter.IsNil)
				{
					accessorHandle = accessors.Getter;
					isGetter = true;
				}
				else if (!accessors.Setter.IsNil)
				{
					accessorHandle = accessors.Setter;
				}
				if (accessorHandle.HasValue)
				{
					var methodDef = metaReader.GetMethodDefinition(accessorHandle.Value);
					// Visibility is judged only on the accessor chosen above.
					if ((methodDef.Attributes & MethodAttributes.Public) == MethodAttributes.Public)
					{
						var actualGenericMethodParameters = ImmutableArray.ToImmutableArray(methodDef.GetGenericParameters().Select(h => metaReader.GetString(metaReader.GetGenericParameter(h).Name)));
						var gctx = new DisassemblingGenericContext(genericTypeParameters, actualGenericMethodParameters);
						var methodSignature = methodDef.DecodeSignature(s_disassemblingTypeProvider, gctx);
						var member = new StringBuilder(GetLastNestedTypeIfAny(isGetter ? methodSignature.ReturnType : methodSignature.ParameterTypes.First()) + " " + propName);
						if (isGetter)
						{
							if (actualGenericMethodParameters.Length > 0)
							{
								member.Append("[" + string.Join(", ", actualGenericMethodParameters) + "]");
							}
							if (methodSignature.ParameterTypes.Any())
							{
								member.Append(" [" + string.Join(", ", methodSignature.ParameterTypes) + "]");
							}

							foreach (var paramHandle in methodDef.GetParameters())
							{
								var param = metaReader.GetParameter(paramHandle);
								var paramName = metaReader.GetString(param.Name);
								member.Append(", " + paramName);
								ProcessCustomParameterAttributes(member, metaReader, param);
							}
						}
						typeInfo.AddMember(member.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Public fields become the decoded field type, a space and the name; nested type names are
		/// not shortened here.
		/// </summary>
		private static void ProcessFieldsAsMembers(MetadataReader metaReader, TypeDefinition typeDef, ImmutableArray<string> genericTypeParameters, BaseTypeWithMembersInfo typeInfo)
		{
			foreach (var fh in typeDef.GetFields())
			{
				var field = metaReader.GetFieldDefinition(fh);
				var fieldName = metaReader.GetString(field.Name);
				if ((field.Attributes & FieldAttributes.Public) == FieldAttributes.Public)
				{
					var gctx = new DisassemblingGenericContext(genericTypeParameters, ImmutableArray<string>.Empty);
					var fieldTypeFullName = field.DecodeSignature(s_disassemblingTypeProvider, gctx);
					typeInfo.AddMember(fieldTypeFullName + " " + fieldName);
				}
			}
		}

		/// <summary>
		/// Stores the public Invoke method's signature as the delegate's only member, in the method
		/// format but with full parameter type names. The loop stops at the first match.
		/// </summary>
		private static void ProcessDelegate(MetadataReader metaReader, TypeDefinition typeDef, ImmutableArray<string> genericTypeParameters, DelegateInfo delegateInfo)
		{
			foreach (var m in typeDef.GetMethods())
			{
				var method = metaReader.GetMethodDefinition(m);
				if ((method.Attributes & MethodAttributes.Public) == MethodAttributes.Public)
				{
					var methodName = metaReader.GetString(method.Name);
					// We're only interested in the Invoke method
					if (methodName == "Invoke")
					{
						var actualGenericMethodParameters = ImmutableArray.ToImmutableArray(method.GetGenericParameters().Select(h => metaReader.GetString(metaReader.GetGenericParameter(h).Name)));
						var gctx = new DisassemblingGenericContext(genericTypeParameters, actualGenericMethodParameters);
						var methodSignature = method.DecodeSignature(s_disassemblingTypeProvider, gctx);
						var member = new StringBuilder(methodSignature.ReturnType + " " + methodName);
						if (actualGenericMethodParameters.Length > 0)
						{
							member.Append("[" + string.Join(", ", actualGenericMethodParameters) + "]");
						}
						member.Append("(" + string.Join(", ", methodSignature.ParameterTypes) + ")");
						foreach (var paramHandle in method.GetParameters())
						{
							var param = metaReader.GetParameter(paramHandle);
							var paramName = metaReader.GetString(param.Name);
							member.Append(", " + paramName);
							ProcessCustomParameterAttributes(member, metaReader, param);
						}
						delegateInfo.Method = member.ToString();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Appends " [DefaultParameterValue=v]" for that attribute and " [Optional]" for the
		/// optional attribute, or for the metadata Optional flag when no attribute was seen.
		/// Example: C# int x = 5 sets the flag without the attribute and yields ", x [Optional]".
		/// </summary>
		private static void ProcessCustomParameterAttributes(StringBuilder sb, MetadataReader metaReader, Parameter param)
		{
			var optionalHandled = false;
			ProcessAttributes(metaReader, param.GetCustomAttributes(), (fullName, attrib) =>
			{
				if (fullName == Constants.TYPENAME_DEFAULT_PARAM_VALUE)
				{
					sb.Append(" [DefaultParameterValue=" + GetFirstFixedValueAsString(attrib) + "]");
				}
				else if (fullName == Constants.TYPENAME_OPTIONAL)
				{
					optionalHandled = true;
					sb.Append(" [Optional]");
				}
			});

			if (!optionalHandled && param.Attributes.HasFlag(ParameterAttributes.Optional))
			{
				sb.Append(" [Optional]");
			}
		}

		private static string GetDefaultValue(MetadataReader metaReader, Parameter param)
		{
			var constHandle = param.GetDefaultValue();
			if (!constHandle.IsNil)
			{
				var constant = metaReader.GetConstant(constHandle);
				var constReader = metaReader.GetBlobReader(constant.Value);
				string value = null;
				switch (constant.TypeCode)
				{
					case ConstantTypeCode.Int32:
						value = constReader.ReadInt32().ToString();
						break;
					case ConstantTypeCode.Int64:
						value = constReader.ReadInt64().ToString();
						break;
					case ConstantTypeCode.Int16:
						value = constReader.ReadInt16().ToString();
						break;
					case ConstantTypeCode.UInt32:
						value = constReader.ReadUInt32().ToString();
						break;
					case ConstantTypeCode.UInt64:
						value = constReader.ReadUInt64().ToString();
						break;
					case ConstantTypeCode.UInt16:
						value = constReader.ReadUInt16().ToString();
						break;
					case ConstantTypeCode.SByte:
						value = constReader.ReadSByte().ToString();
						break;
					case ConstantTypeCode.Byte:
						value = constReader.ReadByte().ToString();
						break;
					case ConstantTypeCode.Boolean:
						value = constReader.ReadBoolean().ToString();
						break;
					case ConstantTypeCode.Single:
						value = constReader.ReadSingle().ToString();
						break;
					case ConstantTypeCode.NullReference:
						value = "null";
						break;
					case ConstantTypeCode.String:
						value = constReader.ReadConstant(constant.TypeCode).ToString();
						break;
					case ConstantTypeCode.Double:
						value = constReader.ReadDouble().ToString();
						break;
					case ConstantTypeCode.Char:
						value = constReader.ReadChar().ToString();
						break;
					default:
						throw new InvalidOperationException(string.Format("<Unhandled type code: {0}>", constant.TypeCode));
				}
				return value;
			}
			return null;
		}

		/// <summary>
		/// Adds each field marked as a released enum member with its constant as decimal text. The
		/// compiler's value field carries no such attribute and is skipped. A released field
		/// without a constant is added with a null value, and constant kinds other than the integer
		/// ones throw.
		/// </summary>
		private static void ProcessEnumValues(MetadataReader metaReader, TypeDefinition typeDef, ImmutableArray<string> genericTypeParameters, EnumInfo enumInfo)
		{
			foreach (var fh in typeDef.GetFields())
			{
				var field = metaReader.GetFieldDefinition(fh);
				var fieldName = metaReader.GetString(field.Name);

				bool isReleaseEnumValue = false;
				ProcessAttributes(metaReader, field.GetCustomAttributes(), (fullName, attrib) =>
				{
					if (fullName == "PELTELOR.ElreVia.Core.Components.ReleasedEnumMemberAttribute")
					{
						isReleaseEnumValue = true;
					}
				});
				if (isReleaseEnumValue)
				{
					var constHandle = field.GetDefaultValue();
					string value = null;
					if (!constHandle.IsNil)
					{
						var constant = metaReader.GetConstant(constHandle);
						var constReader = metaReader.GetBlobReader(constant.Value);
						switch (constant.TypeCode)
						{
							case ConstantTypeCode.Int32:
								value = constReader.ReadInt32().ToString();
								break;
							case ConstantTypeCode.Int64:
								value = constReader.ReadInt64().ToString();
								break;
							case ConstantTypeCode.Int16:
								value = constReader.ReadInt16().ToString();
								break;
							case ConstantTypeCode.UInt32:
								value = constReader.ReadUInt32().ToString();
								break;
							case ConstantTypeCode.UInt64:
								value = constReader.ReadUInt64().ToString();
								break;
							case ConstantTypeCode.UInt16:
								value = constReader.ReadUInt16().ToString();
								break;
							case ConstantTypeCode.SByte:
								value = constReader.ReadSByte().ToString();
								break;
							case ConstantTypeCode.Byte:
								value = constReader.ReadByte().ToString();
								break;
							default:
								throw new InvalidOperationException(string.Format("<Unhandled type code: {0}>", constant.TypeCode));
						}
					}
					enumInfo.AddValue(fieldName, value);
				}
			}
		}

		/// <summary>
		/// The event's declared type is the first name that GetBaseTypesOfType yields for its
		/// handle: scoped and qualified for a reference, plain for a local definition. It is
		/// converted to the old style.
		/// </summary>
		private static void ProcessEventsAsMembers(MetadataReader metaReader, TypeDefinition typeDef, ImmutableArray<string> genericTypeParameters, BaseTypeWithMembersInfo typeInfo)
		{
			foreach (var eventDefHandle in typeDef.GetEvents())
			{
				var eventDef = metaReader.GetEventDefinition(eventDefHandle);
				var name = metaReader.GetString(eventDef.Name);
				var eventHandlerType = GetBaseTypesOfType(metaReader, eventDef.Type, genericTypeParameters, out _, out _, out _).FirstOrDefault();
				typeInfo.AddMember(Helper.ConvertTypeToOldStyle(eventHandlerType) + " " + name);
			}
		}

		/// <summary>
		/// NestedPublic (2) passes, while NestedPrivate (3) sets both bits and is excluded by the
		/// second test. Names are built from the class's full name and a "+".
		/// </summary>
		private static void ProcessNestedTypesAsMemebers(MetadataReader metaReader, TypeDefinition typeDef, ClassInfo classInfo)
		{
			foreach (var ntHandle in typeDef.GetNestedTypes())
			{
				var nestedType = metaReader.GetTypeDefinition(ntHandle);
				if (nestedType.Attributes.HasFlag(TypeAttributes.NestedPublic) && !nestedType.Attributes.HasFlag(TypeAttributes.NestedPrivate))
				{
					var nestedTypeName = classInfo.FullName + "+" + metaReader.GetString(nestedType.Name);
					classInfo.AddMember(nestedTypeName);
				}
			}
		}

		/// <summary>
		/// A reference without namespace, nested type references included, returns just its name
		/// before any scope handling. Without withScope it returns Ns.Type. With it, module scopes
		/// give "[.module  name] Ns.Type" (two spaces), and assembly scopes give the simple name or
		/// the full display name. Any other scope kind throws.
		/// </summary>
		private static string GetFullName(MetadataReader metaReader, TypeReference typeRef, bool buildAssemblyQualifiedName, bool withScope = false)
		{
			var typeRefName = metaReader.GetString(typeRef.Name);
			if (typeRef.Namespace.IsNil) return typeRefName;
			var typeRefNS = metaReader.GetString(typeRef.Namespace);
			if(!withScope || typeRef.ResolutionScope.IsNil) return typeRefNS + "." + typeRefName;
			switch(typeRef.ResolutionScope.Kind)
			{
				case HandleKind.ModuleReference:
					var modRef = metaReader.GetModuleReference((ModuleReferenceHandle)typeRef.ResolutionScope);
					var modRefName = metaReader.GetString(modRef.Name);
					return $"[.module  {modRefName}] {typeRefNS}.{typeRefName}";
				case HandleKind.AssemblyReference:
					var asmRef = metaReader.GetAssemblyReference((AssemblyReferenceHandle)typeRef.ResolutionScope);
					var asmFullName = Helper.GetAssemblyFullName(metaReader, asmRef);
					var asmName = metaReader.GetString(asmRef.Name);
					if(buildAssemblyQualifiedName)
						return $"[.assembly {asmFullName}] {typeRefNS}.{typeRefName}";
					return $"[.assembly {asmName}] {typeRefNS}.{typeRefName}";
				default:
					throw new InvalidOperationException("Unhandled resolution scope for base type");
			}
		}

		/// <summary>
		/// A forwarder nested in another exported type is named recursively, as Outer+Inner.
		/// </summary>
		private static string GetFullName(MetadataReader metaReader, ExportedType exportedType)
		{
			var typeRefName = metaReader.GetString(exportedType.Name);
			if (exportedType.Implementation.Kind == HandleKind.ExportedType)
			{
				var exportedTypeDef = metaReader.GetExportedType((ExportedTypeHandle)exportedType.Implementation);
				var exportedTypeName = GetFullName(metaReader, exportedTypeDef);
				return exportedTypeName + "+" + typeRefName;
			}
			else
			{
				if (exportedType.Namespace.IsNil)
					return typeRefName;
				var typeRefNS = metaReader.GetString(exportedType.Namespace);
				return typeRefNS + "." + typeRefName;
			}
		}

		private static string GetFullName(MetadataReader metaReader, TypeDefinition typeDef)
		{
			var typeDefName = metaReader.GetString(typeDef.Name);
			if (typeDef.Namespace.IsNil)
				return typeDefName;
			var typeDefNS = metaReader.GetString(typeDef.Namespace);
			return typeDefNS + "." + typeDefName;
		}

		/// <summary>
		/// Null or empty cultures become "neutral", the text assembly display names use.
		/// </summary>
		private static string GetCulture(MetadataReader metaReader, StringHandle cultureHandle)
		{
			string culture = null;
			if (!cultureHandle.IsNil)
			{
				culture = metaReader.GetString(cultureHandle);
			}
			if (string.IsNullOrEmpty(culture))
			{
				culture = "neutral";
			}
			return culture;
		}

		/// <summary>
		/// Finds the attribute's type name from its constructor: the declaring type for a local
		/// definition, or the parent type reference for a member reference, without scope.
		/// Constructors on other parents, such as generic instantiations, are skipped, and any
		/// other constructor kind throws. Callers compare plain Ns.Type names.
		/// </summary>
		private static void ProcessAttributes(MetadataReader metaReader, CustomAttributeHandleCollection handles, Action<string, CustomAttribute> processAttrib)
		{
			foreach (var attribHandle in handles)
			{
				var attrib = metaReader.GetCustomAttribute(attribHandle);
				switch (attrib.Constructor.Kind)
				{
					case HandleKind.MethodDefinition:
						var methodDef = metaReader.GetMethodDefinition((MethodDefinitionHandle)attrib.Constructor);
						var declType = methodDef.GetDeclaringType();
						if (declType.IsNil)
							continue;
						var declTypeDef = metaReader.GetTypeDefinition(declType);
						var declTypeDefName = GetFullName(metaReader, declTypeDef);
						processAttrib(declTypeDefName, attrib);
						break;
					case HandleKind.MemberReference:
						var memberRefDef = metaReader.GetMemberReference((MemberReferenceHandle)attrib.Constructor);
						if (memberRefDef.Parent.Kind != HandleKind.TypeReference)
							continue;
						var typeRef = metaReader.GetTypeReference((TypeReferenceHandle)memberRefDef.Parent);
						var typeRefName = GetFullName(metaReader, typeRef, false);
						processAttrib(typeRefName, attrib);
						break;
					default:
						throw new InvalidOperationException("Unhandled attribute kind");
				}
			}
		}

		/// <summary>
		/// Collects plug-in data into a local PluginInfo and assigns it only when a non-empty
		/// plug-in GUID was seen. Otherwise the key, layer and license data are dropped and
		/// assemblyInfo.PluginInfo is left as it was. Company, title and the other metadata strings
		/// are stored either way.
		/// </summary>
		private static void ProcessAssemblyAttributes(MetadataReader metaReader, AssemblyInfo assemblyInfo, AssemblyDefinition asmDef)
		{
			PluginInfo pluginInfo = new PluginInfo();
			ProcessAttributes(metaReader, asmDef.GetCustomAttributes(), (fullName, attrib) =>
			{
				if (fullName == "PELTELOR.ElreVia.Core.Components.PlugInGuidAttribute")
				{
					pluginInfo.Guid = Guid.Parse(GetFirstFixedValueAsString(attrib));
				}
				else if (fullName == Constants.TYPENAME_COMPANY)
				{
					assemblyInfo.Company = GetFirstFixedValueAsString(attrib);
				}
				else if (fullName == Constants.TYPENAME_COPYRIGHT)
				{
					assemblyInfo.Copyright = GetFirstFixedValueAsString(attrib);
				}
				else if (fullName == Constants.TYPENAME_DESC)
				{
					assemblyInfo.Description = GetFirstFixedValueAsString(attrib);
				}
				else if (fullName == Constants.TYPENAME_PRODUCT)
				{
					assemblyInfo.Product = GetFirstFixedValueAsString(attrib);
				}
				else if (fullName == Constants.TYPENAME_TITLE)
				{
					assemblyInfo.Title = GetFirstFixedValueAsString(attrib);
				}
				else if (fullName == Constants.TYPENAME_TRADEMARK)
				{
					assemblyInfo.Trademark = GetFirstFixedValueAsString(attrib);
				}
				else if (fullName == "PELTELOR.ElreVia.Core.Components.PlugInKeyAttribute")
				{
					IDictionary<string, string> namedValues;
					var fixedValues = GetAttributeValues(attrib, out namedValues);
					// The first fixed argument is the key and the rest are flags, so at least one
					// argument is needed. Arguments K, F1 and F2 give key K and flags F1 and F2.
					var key = (string) fixedValues[0];
					pluginInfo.Key = key;
					var flags = new string[fixedValues.Length-1];
					Array.Copy(fixedValues, 1, flags, 0, fixedValues.Length-1);
					pluginInfo.KeyFlags = flags;
				}
				else if (fullName == "PELTELOR.ElreVia.Core.Licensing.LicenseProtectionAttribute")
				{
					pluginInfo.LicenseProtection = GetFirstFixedValueAsStringArray(attrib);
				}
				else if (fullName == "PELTELOR.ElreVia.Core.Components.AdditionalFileReferencesAttribute")
				{
					// Only added when the first argument decoded to a string array; the named
					// arguments decide optional and pattern handling.
					var patterns = GetAdditionalFileRefs(attrib, out var optional, out var usePatternMatching);
					if (patterns != null)
						assemblyInfo.AdditionalFileReferences.Add(patterns, optional, usePatternMatching);
				}
				else if (fullName == "PELTELOR.ElreVia.Core.Components.PlugInLayerAttribute")
				{
					int val;
					if (int.TryParse(GetFirstFixedValueAsString(attrib), out val))
					{
						pluginInfo.APLayer = val;
					}
				}
				else if (fullName == "PELTELOR.ElreVia.Core.Components.LicenseAgreementResourceNameAttribute")
				{
					assemblyInfo.LicenseAgreementResourceName = GetFirstFixedValueAsString(attrib);
				}
				else if (fullName == "PELTELOR.ElreVia.Core.Components.AlternativeLicenseInformationTextAttribute")
				{
					IDictionary<string, string> namedValues;
					var fixedValues = GetAttributeValues(attrib, out namedValues);
					// Needs two fixed arguments, the resource name and its identifier, in that
					// order.
					pluginInfo.AlternativeLicenseInformationTextName = (string)fixedValues[0];
					pluginInfo.AlternativeLicenseInformationTextIdenifier = (string)fixedValues[1];
				}
				else if (fullName == "PELTELOR.ElreVia.Core.Licensing.AlternativeLicenseProtectionAttribute")
				{
					pluginInfo.AlternateLicenseProtection = GetFirstFixedValueAsStringArray(attrib);
				}
			});

			if (pluginInfo.Guid != Guid.Empty)
			{
				assemblyInfo.PluginInfo = pluginInfo;
			}
		}

		/// <summary>
		/// Returns the attribute's string array of files and sets the two bool named arguments.
		/// bool.Parse reads the "True" or "False" text of the boxed values, and unknown named
		/// arguments are ignored.
		/// </summary>
		private static string[] GetAdditionalFileRefs(CustomAttribute attrib, out bool optional, out bool usePatternMatching)
		{
			IDictionary<string, string> namedValues;
			var fixedValues = GetAttributeValues(attrib, out namedValues);
			optional = false;
			usePatternMatching = false;
			foreach (var kvp in namedValues)
			{
				switch (kvp.Key)
				{
					case "Optional":
						optional = bool.Parse(kvp.Value);
						break;
					case "UsePatternMatching":
						usePatternMatching = bool.Parse(kvp.Value);
						break;
				}
			}
			// Null when the first argument is not a string array.
			return fixedValues[0] as string[];
		}

		/// <summary>
		/// Flattens an attribute's arguments: string arrays become string[] and every other fixed
		/// value its ToString text. Named arguments become name-to-text pairs.
		/// </summary>
		static object[] GetAttributeValues(CustomAttribute attrib, out IDictionary<string, string> namedValues)
		{
			var decl = attrib.DecodeValue(s_attributeTypeProvider);
			var fixedValues = new List<object>(decl.FixedArguments.Length);
			foreach (var fixedArg in decl.FixedArguments)
			{
				if (fixedArg.Type == "System.String[]")
				{
					var arrayValues = (ImmutableArray<CustomAttributeTypedArgument<string>>) fixedArg.Value;
					fixedValues.Add(arrayValues.Select(e => (string)e.Value).ToArray());
				}
				else
				{
					fixedValues.Add(fixedArg.Value.ToString());
				}
			}
			namedValues = new Dictionary<string, string>();
			foreach (var namedArg in decl.NamedArguments)
			{
				namedValues.Add(namedArg.Name, namedArg.Value.ToString());
			}
			return fixedValues.ToArray();
		}

		/// <summary>
		/// The first fixed argument as a string array; a single string is wrapped in a one-element
		/// array. An attribute without fixed arguments makes First throw.
		/// </summary>
		private static string[] GetFirstFixedValueAsStringArray(CustomAttribute attrib)
		{
			var decl = attrib.DecodeValue(s_attributeTypeProvider);
			var firstFixedArg = decl.FixedArguments.First();
			if (firstFixedArg.Type == "System.String[]")
			{
				return ((ImmutableArray<CustomAttributeTypedArgument<string>>) firstFixedArg.Value).Select(e => (string)e.Value).ToArray();
			}
			return new string[] { (string)firstFixedArg.Value };
		}

		/// <summary>
		/// A null first argument gives an empty string, which Guid.Parse in ProcessType rejects
		/// with FormatException.
		/// </summary>
		private static string GetFirstFixedValueAsString(CustomAttribute attrib)
		{
			var decl = attrib.DecodeValue(s_attributeTypeProvider);
			var firstFixedArg = decl.FixedArguments.First();
			return firstFixedArg.Value?.ToString() ?? string.Empty;
		}

		/// <summary>
		/// Matching is case-insensitive and returns the first resource in manifest order, or null.
		/// </summary>
		private static string GetLicenseAgreementResourceName(MetadataReader metaReader)
		{
			foreach (var resourceHandle in metaReader.ManifestResources)
			{
				var resource = metaReader.GetManifestResource(resourceHandle);
				var resourceName = metaReader.GetString(resource.Name);
				if (resourceName.EndsWith("._3S_About_License.txt", StringComparison.OrdinalIgnoreCase))
				{
					return resourceName;
				}
			}
			return null;
		}

		/// <summary>
		/// Merges the interfaces and members of each base type of targetTypeInfo into it. A
		/// referenced base is first resolved through the runtime; if that fails, it is looked up
		/// among the analyzed assemblies and the found base is processed recursively. A base found
		/// nowhere is logged unless it is excused. A runtime-resolved base is walked through
		/// reflection for all its interfaces and public members.
		/// </summary>
		private static void UpdateBaseTypesRecursive(AssemblyInfo assemblyInfo, TypeInfo targetTypeInfo, AssemblyInfo externalAssembly, Dictionary<string, AssemblyInfo> doneAssemblies, HashSet<string> frameworkAssemblies, LogEntryList logEntries)
		{
			var typeWithMembersInfo = targetTypeInfo as BaseTypeWithMembersInfo;
			foreach (var baseTypeRefName in targetTypeInfo.BaseTypeRefNames)
			{
				var typeFullName = Helper.ConvertTypeToOldStyle(baseTypeRefName);
				// The text between "[.assembly " and "]", for example Lib from "[.assembly Lib]
				// Ns.Base"; names without brackets give an empty string.
				var assemblyFullName = GetAssemblyFrom(baseTypeRefName);
				string assemblyRefName;
				AssemblyName refAssemblyName = null;
				// A display name with a token is reduced to its simple name; otherwise the text
				// already is one.
				if (assemblyFullName.Contains("PublicKeyToken"))
				{
					refAssemblyName = new AssemblyName(assemblyFullName);
					assemblyRefName = refAssemblyName.Name;
				}
				else
				{
					assemblyRefName = assemblyFullName;
				}

				Type resolvedType = null;
				if (Helper.IsTypeReference(baseTypeRefName))
				{
					// Type.GetType with a bare name finds only core-library types and returns null
					// otherwise. Already-loaded assemblies are then searched by simple name, and
					// framework assemblies are loaded reflection-only, with failures ignored.
					resolvedType = Type.GetType(typeFullName);
					if (resolvedType == null)
					{
						var loadedAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => p.GetName().Name == assemblyRefName);
						if (loadedAssembly == null && refAssemblyName != null && Helper.IsFrameworkKeyToken(refAssemblyName))
						{
							try
							{
								loadedAssembly = Assembly.ReflectionOnlyLoad(refAssemblyName.FullName);
							}
							catch
							{
							}
						}
						if (loadedAssembly != null)
						{
							resolvedType = Type.GetType(typeFullName + ", " + loadedAssembly.FullName);
						}
					}
				}

				if (resolvedType == null)
				{
					AssemblyInfo owningAssembly;
					// A name without assembly scope belongs to the assembly the chain came from:
					// the external one during recursion, or the analyzed assembly itself.
					// Referenced names are matched to analyzed assemblies by simple name.
					if (!Helper.IsTypeReference(baseTypeRefName) && externalAssembly != null)
					{
						owningAssembly = externalAssembly;
					}
					else if (!Helper.IsTypeReference(baseTypeRefName))
					{
						owningAssembly = assemblyInfo;
					}
					else
					{
						owningAssembly = doneAssemblies.Values.FirstOrDefault(p => p.Name.Equals(assemblyRefName, StringComparison.InvariantCulture));
					}

					// Helper.RemoveGenericArguments is applied before comparing against the
					// FullName of the owning assembly's types.
					typeFullName = Helper.RemoveGenericArguments(typeFullName);
					var foundType = owningAssembly != null ? owningAssembly.Types.FirstOrDefault(p => p.FullName == typeFullName) : null;
					if (foundType != null)
					{
						foreach (var foundTypeInterfaceRefName in foundType.InterfaceRefNames)
						{
							// Interfaces are compared in their old-style form, so the same
							// interface written with and without assembly scope is added once.
							if (!targetTypeInfo.InterfaceRefNames.Any(p => Helper.ConvertTypeToOldStyle(p).Equals(Helper.ConvertTypeToOldStyle(foundTypeInterfaceRefName))))
							{
								targetTypeInfo.InterfaceRefNames.Add(foundTypeInterfaceRefName);
							}
						}

						var foundTypeWithMembers = foundType as BaseTypeWithMembersInfo;
						if (typeWithMembersInfo != null && foundTypeWithMembers != null)
						{
							// Members are copied before the recursive call, so only what the base
							// already holds at this point reaches the target.
							foreach (var inheritedMember in foundTypeWithMembers.Members)
							{
								typeWithMembersInfo.AddMember(inheritedMember);
							}
						}
						// The recursion updates the found base itself, with its own assembly as
						// externalAssembly, so the base's unscoped bases resolve there.
						UpdateBaseTypesRecursive(assemblyInfo, foundType, owningAssembly, doneAssemblies, frameworkAssemblies, logEntries);
						continue;
					}

					// GAC-owned bases are exempt from logging. A GUID-less plug-in type whose base
					// lives in an additional-file assembly is skipped. So is a framework assembly
					// whose recorded display name starts with the simple name, such as mscorlib.
					if (externalAssembly != null || owningAssembly == null || !owningAssembly.IsGAC)
					{
						if (assemblyInfo.IsPlugin && targetTypeInfo.TypeGuid == Guid.Empty && Helper.IsAdditionalFileReference(assemblyInfo, assemblyRefName))
							continue;

						if (!frameworkAssemblies.Any(p => p.StartsWith(assemblyRefName)))
						{
							logEntries.AddError("Exception while loading type " + typeFullName + " of assembly '" + assemblyRefName + "'");
						}
					}
				}

				// Depth-first over the runtime type: base classes are pushed until none is left,
				// and each interface is pushed once because interfaceNames.Add refuses repeats.
				// Members are gathered only from class types, using Type.GetMembers, which returns
				// public members.
				if (resolvedType != null)
				{
					var interfaceNames = new HashSet<string>();
					var members = new List<string>();
					var typesToVisit = new Stack<Type>();
					typesToVisit.Push(resolvedType);
					while (typesToVisit.Count > 0)
					{
						var currentType = typesToVisit.Pop();
						if (currentType.BaseType != null)
						{
							typesToVisit.Push(currentType.BaseType);
						}
						foreach (var itfType in currentType.GetInterfaces())
						{
							// FullName is null for some generic forms, so the name is rebuilt from
							// namespace and name.
							var itfName = itfType.FullName ?? itfType.Namespace + "." + itfType.Name;
							if (interfaceNames.Add(itfName))
							{
								typesToVisit.Push(itfType);
							}
						}
						if (typeWithMembersInfo != null && currentType.IsClass)
						{
							foreach (var memberInfo in currentType.GetMembers())
							{
								members.Add(GetClassicMemberString(memberInfo));
							}
						}
					}

					foreach (var itfTypeName in interfaceNames)
					{
						if (!targetTypeInfo.InterfaceRefNames.Any(p => Helper.ConvertTypeToOldStyle(p).Equals(Helper.ConvertTypeToOldStyle(itfTypeName))))
						{
							// Added with the display name parsed from the base type's scope, in
							// the same bracket form as metadata-derived names.
							targetTypeInfo.InterfaceRefNames.Add(string.Format("[.assembly {0}] {1}", refAssemblyName, itfTypeName));
						}
					}

					if (typeWithMembersInfo != null)
					{
						members.ForEach(member => typeWithMembersInfo.AddMember(member));
					}
				}
			}
		}

		/// <summary>
		/// Runs the recursive merge once for every type of the assembly, with the same external
		/// assembly and lookup sets.
		/// </summary>
		private static void UpdateBaseTypes(AssemblyInfo assembly, AssemblyInfo externalAssembly, Dictionary<string, AssemblyInfo> doneAssemblies, HashSet<string> frameworkAssemblies, LogEntryList logEntries)
		{
			foreach (var typeInfo in assembly.Types)
			{
				UpdateBaseTypesRecursive(assembly, typeInfo, externalAssembly, doneAssemblies, frameworkAssemblies, logEntries);
			}
		}

		/// <summary>
		/// Assumes the "[.assembly " prefix, whose length is cut off before the closing bracket. An
		/// opening bracket without a closing one throws.
		/// </summary>
		private static string GetAssemblyFrom(string fullName)
		{
			if (string.IsNullOrEmpty(fullName))
				return fullName;

			if (fullName[0] == '[')
			{
				var endIndex = fullName.IndexOf(']');
				if (endIndex > 0)
				{
					var prefixLength = "[.assembly ".Length;
					return fullName.Substring(prefixLength, endIndex - prefixLength);
				}
				throw new InvalidOperationException("No end bracket for assembly or module found.");
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds a member string from reflection in the same shape as the metadata path. It is
		/// MemberInfo.ToString followed by ", name" per parameter and the Optional and
		/// DefaultParameterValue markers. A method Run(int count) gives "Void Run(Int32), count",
		/// and a default value that is null is written as "null".
		/// </summary>
		private static string GetClassicMemberString(MemberInfo member)
		{
			ParameterInfo[] parameters;
			if (member is ConstructorInfo)
			{
				parameters = ((ConstructorInfo)member).GetParameters();
			}
			else if (member is MethodInfo)
			{
				parameters = ((MethodInfo)member).GetParameters();
			}
			else if (member is PropertyInfo)
			{
				parameters = ((PropertyInfo)member).GetIndexParameters();
			}
			else
			{
				parameters = null;
			}

			var sb = new StringBuilder(member.ToString());
			if (parameters != null && parameters.Length != 0)
			{
				foreach (var parameter in parameters)
				{
					sb.Append(", ");
					sb.Append(parameter.Name);
					var attributes = parameter.GetCustomAttributes(typeof(OptionalAttribute), false);
					if (attributes != null && attributes.Length != 0)
					{
						sb.Append(" [Optional]");
					}
					attributes = parameter.GetCustomAttributes(typeof(DefaultParameterValueAttribute), false);
					var defaultValueAttribute = attributes != null && attributes.Length != 0 ? attributes[0] as DefaultParameterValueAttribute : null;
					if (defaultValueAttribute != null)
					{
						sb.Append(" [DefaultParameterValue=");
						sb.Append(defaultValueAttribute.Value != null ? defaultValueAttribute.Value.ToString() : "null");
						sb.Append("]");
					}
				}
			}
			return sb.ToString();
		}
	}
}
