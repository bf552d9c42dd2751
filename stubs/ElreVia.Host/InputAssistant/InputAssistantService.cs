// Stand-in for the IDE's input assistant: a dialog listing what the categories offer in the
// application of the object (POUs of the asked kinds, variables of the asked type classes of the
// programs and variable lists), from the stand-in compiler's signatures. Without a window (batch,
// tests) BatchChoice picks from the items; no BatchChoice cancels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.InputAssistant
{
    [TypeGuid("{3c9e2d71-8b4a-4f06-a1d5-7e2b90c4f615}")]
    public class InputAssistantService : IInputAssistantService
    {
        /// <summary>Answers the assistant in batch: gets the offered items, returns the chosen one or null.</summary>
        public static Func<string[], string> BatchChoice { get; set; }

        /// <summary>
        /// This stub never reads the four format arguments or formatter, and in batch it returns
        /// whatever BatchChoice gives, even a name that is not among the offered items.
        /// </summary>
        public string Invoke(IInputAssistantCategory[] categories, object formatRaw, object formatHex, object formatIEC, object formatUserDefined, object formatter,
            int nProjectHandle, Guid objectGuid, IWin32Window owner)
        {
            string[] items = GetItems(categories, nProjectHandle, objectGuid);
            if (!Core.MessageService.Interactive)
            {
                string choice = BatchChoice?.Invoke(items);
                Console.WriteLine("Input assistant: " + string.Join(", ", items) + " -> " + (choice ?? "(cancelled)"));
                return choice;
            }
            using (var form = new Form { Text = "Input Assistant", Width = 360, Height = 400, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(items);
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                list.DoubleClick += (s, e) => form.DialogResult = DialogResult.OK;
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog(owner) == DialogResult.OK ? list.SelectedItem as string : null;
            }
        }

        /// <summary>What the categories offer for the object, sorted by name.</summary>
        public static string[] GetItems(IInputAssistantCategory[] categories, int nProjectHandle, Guid objectGuid)
        {
            var model = Core.ComponentModel.ComponentModel.Singleton;
            var objectManager = (IObjectManager)model.Resolve(typeof(IObjectManager), true, true);
            var languageModel = (ILanguageModelManager)model.Resolve(typeof(ILanguageModelManager), true, true);
            if (objectManager == null || languageModel == null)
                return new string[0];
            Guid application = Guid.Empty;
            for (Guid guid = objectGuid; guid != Guid.Empty && objectManager.ExistsObject(nProjectHandle, guid);)
            {
                IMetaObjectStub stub = objectManager.GetMetaObjectStub(nProjectHandle, guid);
                if (stub.ObjectType != null && stub.ObjectType.GetInterfaces().Any(i => i.Name == "IApplicationObject"))
                {
                    application = guid;
                    break;
                }
                guid = stub.ParentObjectGuid;
            }
            IPreCompileContext pcc = languageModel.GetPrecompileContext(application);
            ISignature[] signatures = (pcc as ICompileContextCommon)?.AllSignatures ?? new ISignature[0];
            var items = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IInputAssistantCategory category in categories ?? new IInputAssistantCategory[0])
            {
                // GetItems never reads the flags set through SetFlag, so CategoryFlagInstancesOnly
                // and CategoryFlagInsertWithArguments change nothing in the list this stub offers.
                if (category is IPOUsInputAssistantCategory pous)
                {
                    foreach (ISignature sig in signatures)
                    {
                        // The signature callback always gets null as the parent signature and the
                        // offered signature itself as the current one.
                        if ((pous.POUTypes == null || pous.POUTypes.Contains(sig.POUType)) && (pous.CallbackSignature == null || pous.CallbackSignature(pcc, sig, null, sig)))
                            items.Add(sig.OrgName ?? sig.Name);
                    }
                }
                else if (category is IVariablesInputAssistantCategory variables)
                {
                    foreach (ISignature sig in signatures.Where(s => s.POUType == Operator.Program || s.POUType == Operator.GVL))
                    {
                        foreach (IVariable variable in sig.All ?? new IVariable[0])
                        {
                            if (variables.typeClasses != null && (variable.Type == null || !variables.typeClasses.Contains(variable.Type.Class)))
                                continue;
                            // The variable callback gets the same program or list signature as its
                            // signature, top-level and current arguments.
                            if (variables.CallbackVariable != null && !variables.CallbackVariable(pcc, sig, variable, sig, sig))
                                continue;
                            string stName = variable.OrgName ?? variable.Name;
                            items.Add(sig.POUType == Operator.Program ? (sig.OrgName ?? sig.Name) + "." + stName : stName);
                        }
                    }
                }
            }
            return items.ToArray();
        }
    }
}
