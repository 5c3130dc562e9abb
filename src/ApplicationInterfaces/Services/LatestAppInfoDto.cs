/*
 * Update check answer: the latest version, whether an upgrade exists, and whether it is mandatory.
 */
namespace ApplicationInterfaces.Services
{
    using System;

    public class LatestAppInfoDto
    {
        public Version Version { get; set; }

        public bool MustUpgrade { get; set; }

        public bool HasUpgrade { get; set; }
    }
}
