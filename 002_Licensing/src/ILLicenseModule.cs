using System.Windows.Forms;

internal class ILLicenseModule
{
    public ILLicenseModule()
    {
    }
}
