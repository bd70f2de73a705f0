using System;

namespace Landeria.CommonLib.App.Cryptography
{
    /// <summary>
    /// What a registration code holds.
    /// </summary>
    public class RSAData
    {
        public string ProductCode { get; set; }
        public string ModuleCode { get; set; }
        public DateTime ExpireDate { get; set; }
    }
}
