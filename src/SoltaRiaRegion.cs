using System.Text.RegularExpressions;

namespace BellaRex
{
    public partial class SoltaRiaRegion
    {
        /// <summary>
        /// Group 1 is the number in front of an extension ("(212) 555-0100 x25" gives
        /// "(212) 555-0100"); group 2 is a bare PBX extension ("x25" or "X 25" gives "25").
        /// </summary>
        public static readonly Regex PBX_REGEX = new Regex(@"^\s*(?:([^xX]*\d)\s*[xX]\s*\d+|[xX]\s*(\d+))\s*$");
    }
}
