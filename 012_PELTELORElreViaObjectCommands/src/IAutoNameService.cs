namespace PELTELOR.ElreVia.ObjectCommands {

    /// <summary>
    /// Proposes the name of a new object of the type it serves (base name plus a free number).
    /// </summary>
    public interface IAutoNameService {

        string GetName(int nProjectHandle, System.Guid parentObjectGuid, string stBaseName);
    }
}
