/*
 * Defines the message category that groups task configuration messages, exposed as one shared
 * instance with no icon.
 */
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>The message view page of the task configuration's messages.</summary>
	[TypeGuid("{45655A66-13BC-4EE2-B647-85C4CCEE8A28}")]
	public class TaskConfigMessageCategory : IMessageCategory
	{
		public static readonly TaskConfigMessageCategory Instance = new TaskConfigMessageCategory();

		public string Text
		{
			// Looked up on every access, so the text follows the resource manager's current
			// strings.
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TaskConfigObjectName"); }
		}

		public Icon Icon
		{
			get { return null; }
		}
	}
}
