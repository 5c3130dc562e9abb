namespace ApplicationInterfaces.Services
{
    using System.Collections.Generic;

    /// <summary>
    /// Outcome of a pairing attempt. InnerErrors has no initialiser, so it stays null until
    /// assigned.
    /// </summary>
    public class PairingResult
    {
        public PairResult Result { get; set; }

        public int DeviceId { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Outgoing, to have the possibility to return also inner errors, exceptions etc
        /// </summary>
        public List<string> InnerErrors { get; set; }
    }
}
