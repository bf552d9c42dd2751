using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.LanguageModelUtilities.CompileFramework;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.OnlineManager
{
    
    /// <summary>
    /// Implementation of the online application manager. Instances of this class are returned from the
    /// <see cref="OnlineApplicationManager"/>.
    /// </summary>
    public partial class OnlineApplication : IOnlineApplication24, IOnlineApplication19, IOnlineApplication21, IDebuggableOnlineApplication2, 
        IOnlineInstrumentationProvider, IDisposable,
        ISupportRecycledDataTags //new in V3.5 SP9 Patch 4
    {
        #region IOnlineApplication18 Members

        /// <summary>
        /// Install a data breakpoint on the specified input, output or memory variable
        /// On PLC the breakpoint is related to the code file(s)/code version(s) of the running application(s) 
        /// </summary>
        /// <param name="stData">Location of the data from which the symbolic address should be retrieved.</param>
        /// <param name="nLength">The size of the accessed data in (8 bit) bytes</param>
        /// <param name="tasks">The tasks for which the breakpoint will be valid.</param>
        /// <param name="hitCountCondition">The condition how <paramref name="nHitCount"/> is interpreted.</param>
        /// <param name="nHitCount">The hit count value.</param>
        /// <param name="bExecutionpoint">true, if the execution point should be executed if the breakpoint 
        /// is hit. <paramref name="stCondition"/> must be non-empty in this case.</param>
        /// <param name="stCondition">An expression that must evaluate to true that the execution point is executed.</param>
        /// <param name="stCodeToExecute">The code to be executed if the breakpoint is hit.</param>
        /// <param name="stLogMessageFormat">Te log message to be printed if the breakpoint is hit.</param>
        public void SetDataBreakpoint(string stData, int nLength, string[] tasks, HitCountCondition hitCountCondition, int nHitCount, bool bExecutionpoint, 
            string stCondition, string stCodeToExecute, string stLogMessageFormat)
        {
            // Disposal is checked before the variable lookup, so a disposed instance fails here
            // and never reaches the language model.
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().Name);

            // These stay -1 when the variable cannot be resolved or has no absolute address. They
            // are passed on unchanged and become 0xFFFF for the area and -1 for the offset in the
            // data breakpoint tag.
            int iArea = -1;
            int iOffset = -1;

            // determine symbol address of the data
            IVarRef varRef = APEnvironment.LanguageModelMgr.GetVarReference(ApplicationGuid, stData);
            // Only an absolute address gives an area and offset the device can watch. Any other
            // kind of address info is treated the same as an unknown variable.
            if (varRef?.AddressInfo is IAbsoluteAddressInfo)
            {
                IAbsoluteAddressInfo abai = (IAbsoluteAddressInfo)varRef.AddressInfo;
                iArea = abai.Area;
                iOffset = abai.Offset;
            }

            // call interal routine
            this.SetDataBreakpoint(iArea, iOffset, nLength, tasks, hitCountCondition, nHitCount, bExecutionpoint, stCondition, stCodeToExecute, stLogMessageFormat);
        }

        /// <summary>
        /// Install a data breakpoint on the specified input, output or memory variable
        /// On PLC the breakpoint is related to the code file(s)/code version(s) of the running application(s) 
        /// </summary>
        /// <param name="iArea">Runtime Area index from that the runtime location should be retrieved.</param>
        /// <param name="iOffset">Data offset from the specified area on which the breakpoint is defined.</param>
        /// <param name="nLength">The size of the accessed data in (8 bit) bytes</param>
        /// <param name="tasks">The tasks for which the breakpoint will be valid.</param>
        /// <param name="hitCountCondition">The condition how <paramref name="nHitCount"/> is interpreted.</param>
        /// <param name="nHitCount">The hit count value.</param>
        /// <param name="bExecutionpoint">true, if the execution point should be executed if the breakpoint 
        /// is hit. <paramref name="stCondition"/> must be non-empty in this case.</param>
        /// <param name="stCondition">An expression that must evaluate to true that the execution point is executed.</param>
        /// <param name="stCodeToExecute">The code to be executed if the breakpoint is hit.</param>
        /// <param name="stLogMessageFormat">Te log message to be printed if the breakpoint is hit.</param>
        public void SetDataBreakpoint(int iArea, int iOffset, int nLength, string[] tasks, HitCountCondition hitCountCondition, int nHitCount, bool bExecutionpoint, 
            string stCondition, string stCodeToExecute, string stLogMessageFormat)
        {
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().Name);

            // get IExpression from the stCondition string
            IExpression condition = null;
            // A null or empty condition leaves condition null, so SetBreakpoint writes no
            // condition tag for it.
            if (!string.IsNullOrEmpty(stCondition))
            {
                // The typifier is created for the global scope (-1), because a data breakpoint
                // belongs to no POU. Names in the condition must therefore resolve globally.
                ILanguageModelBuilder4 builder4 = APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder() as ILanguageModelBuilder4;
                IExpressionTypifier6 fullOnlineGlobalTypifier = APEnvironment.LanguageModelMgr.CreateTypifier(ApplicationGuid, -1, true, true) as IExpressionTypifier6;
                condition = builder4.ParseExpression(stCondition, true);
                IEnumerable<IMessage> conditionMessages;
                fullOnlineGlobalTypifier.TypifyAndCheckExpression(condition, out conditionMessages);
                // The first message the typifier reports aborts the call, so the breakpoint is
                // never sent while the condition still has any message.
                foreach (IMessage message in conditionMessages)
                {
                    throw new OnlineManagerException(ExecutionpointStrings.BPCond_VarUnknown + System.Environment.NewLine + message.Text);
                }
            }

            // call internal routine
            this.SetBreakpoint(
                    null, null, string.Empty,
                    tasks,
                    hitCountCondition, nHitCount, false, bExecutionpoint,
                    condition, stCodeToExecute, stLogMessageFormat,
                    true, iArea, iOffset, nLength);
        }
        #endregion

        #region IDebuggableOnlineApplication2 Members

        /// <summary>
        /// Install a temporary breakpoint.
        /// </summary>
        /// <param name="compiledPOU">The POU the breakpoint is installed in.</param>
        /// <param name="breakpoint">The breakpoint within the POU where the the breakpoint is installed.</param>
        /// <param name="stInstancePath">The instance the POU is executed in. Must not be <c>null</c>.</param>
        /// <param name="tasks">The tasks for which the breakpoint will be valid.</param>
        public void SetTemporaryBreakpoint(ICompiledPOU compiledPOU, IBreakpoint breakpoint, string stInstancePath, string[] tasks)
        {
            // Disposal is checked before any breakpoint state is built.
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().Name);

            // always set any breakpoint temporarily, no hit count, no execution point
            this.SetBreakpoint(
                    compiledPOU, breakpoint, stInstancePath,
                    tasks,
                    default(HitCountCondition), 0, true, false,
                    null, string.Empty, string.Empty,
                    false, -1, -1, -1);
        }


        /// <summary>
        /// Sets a breakpoint to an application.
        /// </summary>
        /// <param name="cpou">The POU the breakpoint is installed in.</param>
        /// <param name="breakpoint">The breakpoint within the POU where the the breakpoint is installed.</param>
        /// <param name="stInstancePath">The instance the POU is executed in. Must not be <c>null</c>.</param>
        /// <param name="stTasks">A list of tasks in which the breakpoint should only be hit.</param>
        /// <param name="hitCountCondition">The condition for the hit count.</param>
        /// <param name="nHitCount">The value of the hit count.</param>
        /// <param name="bTemporary"><c>true</c> if the breakpoint should be temporary.</param>
        /// <param name="bExecutionpoint"><c>true</c> if the breakpoint should become an execution point.</param>
        /// <param name="condition">The expression specifying the condition for the execution point. Should be <c>null</c> if <paramref name="bExecutionpoint"/> == <c>false</c>.</param>
        /// <param name="stCodeToExecute">The code to execute if the breakpoint is hit. Should be an empty string if <paramref name="bExecutionpoint"/> == <c>false</c>.</param>
        /// <param name="stLogMessageFormat">The log message to write if the breakpoint is hit.Should be an empty string if <paramref name="bExecutionpoint"/> == <c>false</c>.</param>
        /// <param name="bDataBreakpoint">Defines if that is a data breakpoint</param>
        /// <param name="iDataBpArea">runtime area for data breakpoint</param>
        /// <param name="iDataBpOffset">runtime offset for data breakpoint</param>
        /// <param name="iDataBpLen">length of the data breakpoint in bytes</param>
        private void SetBreakpoint(
            ICompiledPOU cpou, IBreakpoint breakpoint, 
            string stInstancePath, string[] stTasks, 
            HitCountCondition hitCountCondition, int nHitCount, 
            bool bTemporary, bool bExecutionpoint, 
            IExpression condition, string stCodeToExecute, string stLogMessageFormat,
            bool bDataBreakpoint, int iDataBpArea, int iDataBpOffset, int iDataBpLen)
        {

            // Every public entry point repeats this check because this method talks to the device
            // directly.
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().Name);

            // The service needs a valid session id, and that only exists while logged in.
            if (!IsLoggedIn)
            {
                throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
            }

            // The session id must be the first data tag in the complex tag. Every breakpoint tag
            // below is appended after it, in the order written.
            ITaggedServiceWriter serviceWriter = _device.CreateService(0x2L, 19);
            IComplexNodeWriter complexNodeWriter = serviceWriter.AddComplexTag(0x81);
            complexNodeWriter.AddDataTag(0x11, ContentAlignment.Align40).Write(_dwSessionId);


            // ----------------------------------
            // Determine address of the Breakpoint in code of the POU, invalid in case of an data breakpoint
            if (!bDataBreakpoint)
            {
                // Code breakpoint layout, in this order: area, successor count, temporary flag,
                // line address, then one address per successor. The successor count must match the
                // number of addresses that follow.
                IDataNodeWriter dataBreakpoint = complexNodeWriter.AddDataTag(0x12, ContentAlignment.Align40);
                ushort uiArea = cpou.CompiledCode.Location.Area;
                // The address is relative to the POU's code location. For example, a code offset
                // of 0x100 and a breakpoint offset of 0x24 give 0x124.
                uint uiOffset = (uint)(cpou.CompiledCode.Location.Offset + breakpoint.Offset);
                ushort usAssemblySuccessors = (ushort)breakpoint.AssemblySuccessors.Length;
                dataBreakpoint.Write(uiArea);                // write Area
                dataBreakpoint.Write(usAssemblySuccessors);  // write number of alternative successor for addresses
                if (bTemporary)
                {
                    // The flag is written as an int literal (1 or 0), so its width follows the
                    // Write(int) overload.
                    dataBreakpoint.Write(1); // write flag temporary
                }
                else
                {
                    dataBreakpoint.Write(0);
                }
                dataBreakpoint.Write(uiOffset);                             // write line address
                // Each successor is rebased on the same code location as the line address, e.g.
                // 0x100 + 0x30 = 0x130.
                foreach (int iFollower in breakpoint.AssemblySuccessors)    // write addresses of possible following sections to detect the end of a jump
                {
                    uiOffset = (uint)(cpou.CompiledCode.Location.Offset + iFollower);
                    dataBreakpoint.Write(uiOffset);
                }
            }
            else
            {            // ----------------------------------
                // Hardware data breakpoint (set breakpoint on symbol address)
                IDataNodeWriter dataBPSymbol = complexNodeWriter.AddDataTag(0x1a, ContentAlignment.Align40);
                // Area and length are narrowed to ushort and the offset stays int. Layout: area,
                // length, offset.
                ushort uiArea = (ushort)iDataBpArea;
                int iOffset = iDataBpOffset;
                ushort iLength = (ushort)iDataBpLen;

                dataBPSymbol.Write(uiArea);
                dataBPSymbol.Write(iLength);
                dataBPSymbol.Write(iOffset);

            }

            // ------------------------------------
            // evaluate correct instance path, if given
            if (!string.IsNullOrEmpty(stInstancePath)
                || hitCountCondition != default(HitCountCondition)
                || (null != stTasks && stTasks.Length != 0)
                || condition != null)
            {
                // Any exception while resolving the instance or the tasks is swallowed here. The
                // service is still sent, and the settings tag may be missing or incomplete.
                try
                {
                    // These are the values sent when no instance path is given or it cannot be
                    // resolved: area 0xFFFF, both offsets -1, and task mask 0.
                    ushort resultArea = 0xFFFF;
                    int iInstancePtrOffset = -1;
                    int iInstancePtrBPOffset = -1;
                    uint tasks = 0;


                    // get the instance pointer offset
                    if (!string.IsNullOrEmpty(stInstancePath))
                    {
                        IVarRef instancePathVariable = APEnvironment.LanguageModelMgr.GetVarReference(stInstancePath);

                        // The instance is resolved without the application guid, so stInstancePath
                        // must be a fully qualified path.
                        if (instancePathVariable != null && instancePathVariable.AddressInfo is IAbsoluteAddressInfo)
                        {
                            // now get instance pointer offset
                            IAbsoluteAddressInfo programinstanceaddressinfo = instancePathVariable.AddressInfo as IAbsoluteAddressInfo;
                            ICompileContext cmp_context = APEnvironment.LanguageModelMgr.GetReferenceContextIfAvailable(ApplicationGuid);
                            ISignature signature = null;
                            IVariable ip_variable = null;

                            // get instance pointer variable
                            if (cmp_context != null)
                            {
                                // cpou is dereferenced here. An instance path therefore requires a
                                // compiled POU, and for a data breakpoint it raises an exception
                                // that the catch below swallows.
                                signature = cmp_context.GetSignatureById(cpou.SignatureId);
                            }
                            if (signature != null)
                            {
                                // Without an __INSTANCEPOINTER variable in the signature, all
                                // three instance values keep their "not set" defaults.
                                ip_variable = signature["__INSTANCEPOINTER"];
                            }

                            if (ip_variable != null)
                            {
                                // get all addresses
                                resultArea = (ushort)programinstanceaddressinfo.Area;
                                iInstancePtrOffset = programinstanceaddressinfo.Offset;
                                iInstancePtrBPOffset = ip_variable.DataLocation.Offset;


                                // due to unknown reason (may be absolute values, more code instead of code dis). The instance pointer offset must be added here by stackdisplacement
                                bool bIsAbsoluteCG = false;
                                ICodegenerator3 cg3 = cmp_context.Codegenerator as ICodegenerator3;
                                if (cg3 != null)
                                {
                                    bIsAbsoluteCG = cg3.GetProperty(CodegeneratorProperties.IsAlwaysAbsolute);
                                }
                                // The stack displacement is added when the offset is non-negative
                                // on a non-absolute code generator, or negative on an
                                // always-absolute one. In the other two combinations the offset is
                                // sent unchanged. If the generator is not ICodegenerator3, it
                                // counts as non-absolute.
                                if (iInstancePtrBPOffset >= 0 && !bIsAbsoluteCG ||
                                    iInstancePtrBPOffset < 0 && bIsAbsoluteCG)
                                {
                                    iInstancePtrBPOffset += cmp_context.Codegenerator.StackDisplacement;
                                }

                            }

                        }
                    }

                    // set tasks
                    if (null != stTasks && stTasks.Length != 0)
                    {
                        ITaskConfigObject task_config_object = null;
                        // Tasks are looked up in the primary project, not in the project that owns
                        // the application object.
                        IProject proj = APEnvironment.Engine.Projects.PrimaryProject; // You have to use the primary project for the real find.

                        Guid[] childIDs = APEnvironment.ObjectMgr.GetObjectToRead(proj.Handle, ApplicationGuid).SubObjectGuids;
                        foreach (Guid ID in childIDs)
                        {
                            IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(proj.Handle, ID);
                            // Only the first task configuration found among the application's
                            // children is used.
                            if (mos != null && typeof(ITaskConfigObject).IsAssignableFrom(mos.ObjectType))
                            {
                                IMetaObject metaObjectTask = APEnvironment.ObjectMgr.GetObjectToRead(proj.Handle, ID);
                                task_config_object = metaObjectTask.Object as ITaskConfigObject;
                                break;
                            }
                        }

                        if (task_config_object != null)
                        {
                            // Each matching task name sets the bit at its index in the task list.
                            // For example, matches at indexes 0 and 3 give 0x00000009. Names that
                            // match nothing add no bit, a duplicate name sets the same bit again,
                            // and tasks at index 32 or above can never be selected. A mask of 0 is
                            // sent when nothing matches.
                            ITaskObject[] alltaskobjects = task_config_object.Tasks;

                            // go through all given task IDs
                            foreach (string stTask in stTasks)
                            {
                                // go through existing tasks
                                for (int i = 0; i < alltaskobjects.Length && i < 32/*never more than 32 tasks*/; i++)
                                {
                                    // ID equal ?
                                    if (alltaskobjects[i].Name == stTask)
                                    {
                                        // yes, set bit
                                        tasks = tasks | 0x00000001u << i;
                                        break;
                                    }
                                }
                            }

                        }
                    }

                    // now we have the instance path evaluated correctly to area/offsets if given, set the data
                    IDataNodeWriter breakpointSettings = complexNodeWriter.AddDataTag(0x13, ContentAlignment.Align40);
                    // The field order and widths here (int, ushort, ushort, int, int, uint) form
                    // the layout of tag 0x13.
                    breakpointSettings.Write(nHitCount);
                    breakpointSettings.Write((ushort)hitCountCondition);
                    breakpointSettings.Write(resultArea);
                    breakpointSettings.Write(iInstancePtrOffset);
                    breakpointSettings.Write(iInstancePtrBPOffset);
                    breakpointSettings.Write(tasks);
                }
                catch
                {
                    //done nothing, because PLC doesn't need this information
                }

            }

            // ------------------------------------
            // set the condition itself
            if (condition != null)
            {
                // The condition is compiled to byte code in the POU's online scope for code
                // breakpoints, and in the global scope for data breakpoints. This matches how
                // SetDataBreakpoint typified it.
                ILanguageModelBuilder4 builder4 = APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder() as ILanguageModelBuilder4;
                ICompileContext20 ctx20 = APEnvironment.LanguageModelMgr.GetCompileContext(ApplicationGuid) as ICompileContext20;

                IScope scope; IExpressionTypifier6 typifier;

                if (!bDataBreakpoint)
                {
                    scope = ctx20.CreateOnlineExpressionScope(cpou.SignatureId);
                    typifier = APEnvironment.LanguageModelMgr.CreateTypifier(ApplicationGuid, scope, true, true) as IExpressionTypifier6;
                }
                else
                {
                    scope = ctx20.CreateGlobalIScope();
                    typifier = APEnvironment.LanguageModelMgr.CreateTypifier(ApplicationGuid, -1, true, true) as IExpressionTypifier6;
                }

                string stMsg;
                byte[] conditionByteCode = ByteCode.CreateConditionByteCode(MonH.DetermineTargetProps(this.OnlineDevice), ApplicationGuid,
                                            builder4.CreateExpressionStatement(condition),
                                            scope, typifier, out stMsg);

                // Byte code is only sent when compilation produced bytes and no message. Any
                // message aborts the whole service before anything is sent to the device.
                if (conditionByteCode != null && string.IsNullOrEmpty(stMsg))
                {
                    IDataNodeWriter conditionNode = complexNodeWriter.AddDataTag(0x15, ContentAlignment.Align40);
                    conditionNode.Write(conditionByteCode);
                    // The condition tag is padded with zero bytes to its alignment.
                    conditionNode.AlignWithFillByte(0);
                }
                else
                {
                    throw new OnlineManagerException(stMsg);
                }


            }

            // ---------------------------------
            // set the execution point, if wanted
            if (bExecutionpoint)
            {
                // The empty tag 0x17 marks the breakpoint as an execution point. The CRC of all
                // execution points of the application goes with it in tag 0x19.
                complexNodeWriter.AddDataTag(0x17, ContentAlignment.Align40);
                uint crc = APEnvironment.BPMgr.GetExecutionpointsCRC(ApplicationGuid);
                complexNodeWriter.AddDataTag(0x19, ContentAlignment.Align40).Write(crc);

                // next addition to the code to execute, if any or log message statements
                if (!(String.IsNullOrEmpty(stCodeToExecute) && String.IsNullOrEmpty(stLogMessageFormat)))
                {
                    ICompileContext context = APEnvironment.LanguageModelMgr.GetCompileContext(ApplicationGuid);

                    IEnumerable<IMessage> messages = null; IStatement parseTree; IScope scope;
                    IExpressionTypifier6 typifier;
                    
                    if (!bDataBreakpoint)
                    {
                        typifier = APEnvironment.LanguageModelMgr.CreateTypifier(ApplicationGuid,cpou.SignatureId, true, true) as IExpressionTypifier6;
                        // Code and log statements for a code breakpoint resolve names in the POU's
                        // own signature.
                        ISignature signature = context.GetSignatureById(cpou.SignatureId);
                        scope = context.CreateIScope(signature.Id);
                        InterpretedBreakpointCode code = new InterpretedBreakpointCode(context, typifier, scope);
                        parseTree = code.GetParseTree(stCodeToExecute, stLogMessageFormat);
                        typifier.TypifyAndCheckStatement(parseTree, ref messages);
                    }
                    else
                    {
                        typifier = APEnvironment.LanguageModelMgr.CreateTypifier(ApplicationGuid, -1, true, true) as IExpressionTypifier6;
                        scope = context.CreateGlobalIScope();
                        InterpretedBreakpointCode code = new InterpretedBreakpointCode(context, typifier, scope);
                        parseTree = code.GetParseTree(stCodeToExecute, stLogMessageFormat);
                        // enclose by implicit assignments to speed up reading access
                        ILanguageModelBuilder4 b = APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder() as ILanguageModelBuilder4;
                        IStatement implicitOn = b.CreatePragmaStatement2(null, "implicit on");
                        IStatement implicitOff = b.CreatePragmaStatement2(null, "implicit off");
                        ISequenceStatement newseq = b.CreateSequenceStatement(null);
                        // implicits
                        newseq.AddStatement(implicitOn);
                        // actual statement
                        newseq.AddStatement(parseTree);
                        // implcit off
                        newseq.AddStatement(implicitOff);
                        // type restatement with everything
                        typifier.TypifyAndCheckStatement(newseq, ref messages);
                    }


                    // The first compile message aborts the call, with the localized prefix
                    // followed by the message text.
                    foreach (IMessage msg in messages)
                    {
                        string stFormat = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CodeToExecCompileErrors");
                        stFormat += System.Environment.NewLine + msg.Text;
                        throw new OnlineManagerException(stFormat);
                    }


                    // generate byte code
                    string stMsg;

                    // Byte code is generated from parseTree and the scope chosen above.
                    byte[] codeBytes = ByteCode.CreateAnyByteCode(MonH.DetermineTargetProps(this.OnlineDevice), ApplicationGuid, parseTree, scope, typifier, out stMsg);
                    if (codeBytes != null && string.IsNullOrEmpty(stMsg))
                    {
                        IDataNodeWriter conditionNode = complexNodeWriter.AddDataTag(0x16, ContentAlignment.Align40);
                        conditionNode.Write(codeBytes);
                        conditionNode.AlignWithFillByte(0);
                    }
                    else
                    {
                        throw new OnlineManagerException(stMsg);
                    }

                }



            }


            // The reply is checked only for the result tag. Any failure code is raised as an
            // exception after the device has processed the request.
            this.HandleServiceReply(_device.ExecuteService((IServiceWriter)serviceWriter));


        }


        #endregion

        /// <summary>
        /// Only tag 65407 carries a result here, read as an unsigned code. A reply without that tag
        /// is treated as success.
        /// </summary>
        private void HandleServiceReply(IServiceReader reader)
        {
            foreach (IServiceTagReader serviceTagReader in reader)
            {
                if (serviceTagReader.TagId == 65407)
                {
                    ERROR result = (ERROR)serviceTagReader.ReadUShort();
                    if (result != ERROR._SUCCESS)
                    {
                        OnlineUtility.ThrowResultException(result);
                    }
                }
            }
        }

        /// <summary>
        /// Stops the execution of the application program.
        /// </summary>
        public void Stop()
        {
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().Name);

            if (!IsLoggedIn)
            {
                throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
            }
            // Stop accepts a result from either tag 117 or tag 65407. Both are read as unsigned
            // codes.
            ITaggedServiceWriter serviceWriter = this._device.CreateService(0x2L, 17);
            IComplexNodeWriter cn = serviceWriter.AddComplexTag(129);
            cn.AddDataTag(17, ContentAlignment.Align40).Write(_dwSessionId);
            foreach (IServiceTagReader serviceTagReader in this._device.ExecuteService((IServiceWriter)serviceWriter))
            {
                if (serviceTagReader.TagId == 117 || serviceTagReader.TagId == 65407)
                {
                    ERROR result = (ERROR)serviceTagReader.ReadUShort();
                    if (result != ERROR._SUCCESS)
                    {
                        OnlineUtility.ThrowResultException(result);
                    }
                }
            }
        }

        /// <summary>
        /// Processes a single cycle in the application program if it is currently stopped.
        /// </summary>
        public void SingleCycle()
        {
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().Name);

            if (!IsLoggedIn)
            {
                throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
            }
            // SingleCycle uses the shared reply handler, so only tag 65407 is checked.
            ITaggedServiceWriter serviceWriter = this._device.CreateService(0x2L, 34);
            IComplexNodeWriter cn = serviceWriter.AddComplexTag(129);
            cn.AddDataTag(17, ContentAlignment.Align40).Write(_dwSessionId);
            this.HandleServiceReply(_device.ExecuteService((IServiceWriter)serviceWriter));
        }

        /// <summary>
        /// Resets the application on a device.
        /// </summary>
        /// <param name="option">The option how to reset.</param>
        public void Reset(ResetOption option)
        {
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().Name);

            // Subscribers are notified before recycled tags are cleaned up and before the device
            // is contacted. They see the application still in its state before the reset.
            if (BeforeApplicationReset != null)
            {
                OnlineResetEventArgs ea = new OnlineResetEventArgs(ApplicationGuid, option);
                BeforeApplicationReset(this, ea);
            }
            // Recycled data tags are released before the reset so that none are kept from before
            // it.
            this.CleanUpRecycledTags();
            IOnlineDevice device = this.GetDevice();
            ITaggedServiceWriter serviceWriter = device.CreateService(0x2L, 18);
            IComplexNodeWriter cn = serviceWriter.AddComplexTag(129);
            // The reset option is sent as a 16-bit value with its own alignment, ahead of the
            // session id.
            cn.AddDataTag(16, ContentAlignment.Align42).Write((short)option);
            cn.AddDataTag(17, ContentAlignment.Align40).Write((uint)ApplicationSessionId);
            foreach (IServiceTagReader serviceTagReader in device.ExecuteService((IServiceWriter)serviceWriter))
            {
                // Tag 117 gives an unsigned result that is checked against success. Tag 65407
                // below is read as signed and passed straight to the exception helper.
                if (serviceTagReader.TagId == 117)
                {
                    ERROR result = (ERROR)serviceTagReader.ReadUShort();
                    if (result != ERROR._SUCCESS)
                    {
                        OnlineUtility.ThrowResultException(result);
                    }
                }
                else if (serviceTagReader.TagId == 65407)
                {
                    //somewhere the result is requested with ReadShort - strange stuff, because short and ushort is not the same here
                    ERROR result = (ERROR)serviceTagReader.ReadShort();
                    OnlineUtility.ThrowResultException(result);
                }
            }

            // Everything below runs only when no result tag raised an exception.
            if (AfterApplicationReset != null)
            {
                OnlineResetEventArgs ea = new OnlineResetEventArgs(ApplicationGuid, option);
                AfterApplicationReset(this, ea);
            }
            // After a reset no value counts as forced or prepared, and flow values must be defined
            // again if any flow expressions are being watched.
            ResetForceList();
            _bFlowValuesDefined = false;
            _bFlowValuesRedefine = _flowHelper.WatchList.Length > 0;

            // Only ResetOriginal drops the code and data guids and the session id. After that,
            // session-based services send 0 until a new login.
            if (option == ResetOption.ResetOriginal)
            {
                _guidCode = Guid.Empty;
                _guidData = Guid.Empty;
                _dwSessionId = 0;
            }
        }

        #region Events
        public event BeforeApplicationLoginEventHandler BeforeApplicationLogin;

        public event AfterApplicationLoginEventHandler AfterApplicationLogin;

        public event BeforeApplicationLogoutEventHandler BeforeApplicationLogout;

        public event AfterApplicationLogoutEventHandler AfterApplicationLogout;

        public event ApplicationStateChangedEventHandler ApplicationStateChanged;

        public event OperatingStateChangedEventHandler OperatingStateChanged;

        public event CurrentPositionChangedEventHandler CurrentPositionChanged;

        public event BeforeApplicationDownloadEventHandler BeforeApplicationDownload;

        public event DuringApplicationDownloadEventHandler DuringApplicationDownload;

        public event AfterApplicationDownloadEventHandler AfterApplicationDownload;

        public event AfterApplicationDownload2EventHandler AfterApplicationDownload2;

        public event OnForcingVariablesEventHandler OnForcingVariables;

        public event OnWritingVariablesEventHandler OnWritingVariables;

        public event BeforeOfflineBootApplicationEventHandler BeforeOfflineBootapplication;

        public event AfterOfflineBootApplicationEventHandler AfterOfflineBootapplication;

        public event AfterApplicationResetEventHandler AfterApplicationReset;

        public event BeforeMonitoringCycleStartingEventHandler BeforeMonitoringCycleStarting;

        public event AfterMonitoringCycleFinishedEventHandler AfterMonitoringCycleFinished;

        #endregion

        #region IOnlineApplication

        public event BeforeApplicationResetEventHandler BeforeApplicationReset;
        #endregion

        #region IOnlineApplication14

        /// <summary>
        /// This method returns true only if the reply contains tag 0. Local forced and prepared
        /// values are cleared only in that case. A reply with neither tag 0 nor 65407 returns false
        /// and leaves local state untouched.
        /// </summary>
        public bool ReleaseForceValues()
        {
            if (!IsLoggedIn)
            {
                throw new InvalidOperationException("Not logged in");
            }
            ITaggedServiceWriter serviceWriter = this._device.CreateService(0x2L, 32);
            IComplexNodeWriter cn = serviceWriter.AddComplexTag(129);
            cn.AddDataTag(17, ContentAlignment.Align40).Write((uint)ApplicationSessionId);
            IServiceReader reader = this._device.ExecuteService((IServiceWriter)serviceWriter);
            bool bFireEvent = false;
            foreach (IServiceTagReader serviceTagReader in reader)
            {
                if (serviceTagReader.TagId == 0)
                {
                    //release all forced and prepared values
                    ReleaseForceValues_HandleReply(bFireEvent);
                    return true;
                }
                else if (serviceTagReader.TagId == 65407)
                {
                    // The helper is called without comparing the result to success.
                    ERROR result = (ERROR)serviceTagReader.ReadUShort();
                    OnlineUtility.ThrowResultException(result);
                }
            }
            return false;
        }

        /// <summary>
        /// The forcing event fires only if at least one expression in either list was forced or had
        /// a prepared value. Both lists and both force lists are cleared either way.
        /// </summary>
        private void ReleaseForceValues_HandleReply(bool bFireEvent)
        {
            foreach (IMonitoringExpression monexp in _monitoringHelper.WatchList.AllExpressions)
            {
                if (monexp.Forced || monexp.PreparedValue != null) bFireEvent = true;
                monexp.Forced = false;
                monexp.PreparedValue = null;
            }
            foreach (IMonitoringExpression monexp in _flowHelper.WatchList.AllExpressions)
            {
                if (monexp.Forced || monexp.PreparedValue != null) bFireEvent = true;
                monexp.Forced = false;
                monexp.PreparedValue = null;
            }
            ResetForceList();

            // To rebuild the(Force Editor and watch editor before the standard method to fill the grids was used.)
            if (bFireEvent && OnForcingVariables != null) OnForcingVariables(this, new OnlineEventArgs2(ApplicationGuid, OnlineEventCause.ForcesReleased, null));
        }
        #endregion

        #region IOnlineApplication18

        /// <summary>
        /// Add a monitoring expression 
        /// </summary>
        /// <param name="monexp">new monitoring expression</param>
        public void AddMonitoringExpression(IMonitoringExpression monexp)
        {
            _monitoringHelper.AddMonitoringExpression(monexp);
        }

        /// <summary>
        /// Remove a monitoring expression from the monitoring list
        /// </summary>
        /// <param name="monexp">monitoring expression, which should be removed</param>
        public void RemoveMonitoringExpression(IMonitoringExpression monexp)
        {
            _monitoringHelper.RemoveMonitoringExpression(monexp);
        }

        /// <summary>
        /// Uses the information from the watch list and downloads (when necessary) the new watch list
        /// </summary>
        /// <returns>Number of watch list which are downloaded</returns>
        private bool UpdateWatchList()
        {
            return _monitoringHelper.UpdateWatchList();
        }

        /// <summary>
        /// Set all prepared and forced values to 'false' und 'null'.
        /// </summary>
        private void ResetForceList()
        {
            // Both the monitoring and the flow force lists are reset together so they stay
            // consistent.
            _monitoringHelper.ForceList.Reset();
            _flowHelper.ForceList.Reset();
        }
        #endregion

        #region IOnlineApplication21
        /// <summary>
        /// Add a execution point expression 
        /// </summary>
        /// <param name="monexp">new monitoring expression</param>
        public void AddFlowExpression(IMonitoringExpression monexp)
        {
            _flowHelper.AddMonitoringExpression(monexp);
        }

        #endregion
    }
}
