namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// How a monitored task member is shown: as state flags or as a number.
	/// </summary>
	internal enum VarType
	{
		VT_STATE,
		VT_NUMBER
	}
}
