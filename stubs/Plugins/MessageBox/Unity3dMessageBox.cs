// Stands in for the native message box plug-in (Unity3dMessageBox.Unity3dMessageBox). The game only
// names it in a using alias (GarrisonUnit.cs) and calls none of its members.
namespace Unity3dMessageBox
{
    public class Unity3dMessageBox
    {
    }
}
