/*
 * Holds a single flag telling whether the license is a demo.
 */
namespace ClientCBTMobile.Models
{
    public class LicenseModel
    {
        public bool IsDemo { get; set; }
    }
}
