/*
 * Compares two company names and returns whether they count as the same company.
 */
namespace PELTELOR.ElreVia.LibManEditor
{
    internal interface ICompanyCheck
    {
        bool IsSameCompany(string stCompanyNameCurr, string stCompanyNameCandidate);
    }
}
