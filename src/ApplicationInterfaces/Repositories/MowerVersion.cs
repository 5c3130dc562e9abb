/*
 * Holds a Major.Minor.Build version as three ints, parses it from a dotted string, prints it back
 * in the same form and tests whether a given version is higher.
 */
namespace ApplicationInterfaces.Repositories
{
    using System;

    public class MowerVersion
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }

        public MowerVersion()
        {
        }

        public MowerVersion(string version)
        {
            string[] numbers = version.Split('.');

            if (numbers.Length == 3)
            {
                this.Major = Convert.ToInt32(numbers[0]);
                this.Minor = Convert.ToInt32(numbers[1]);
                this.Build = Convert.ToInt32(numbers[2]);
            }
            else
            {
                throw new ArgumentException("version should be integers combined as Major.Minor.Build");
            }
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", this.Major, this.Minor, this.Build);
        }

        /// <summary>
        /// True only when the given version is strictly greater, compared field by field: against
        /// 1.2.3, (1,3,0) gives true, (1,2,3) false and (0,9,9) false.
        /// </summary>
        public bool IsMowerVersionHigher(int major, int minor, int build)
        {
            if (major != this.Major)
            {
                return major > this.Major;
            }

            if (minor != this.Minor)
            {
                return minor > this.Minor;
            }

            if (build > this.Build)
            {
                return true;
            }

            return false;
        }
    }
}
